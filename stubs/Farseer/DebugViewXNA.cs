// Stand-in for the Farseer Physics library (FarseerPhysics.DebugView.DebugViewXNA), written from this game's callers.
// Draws the outline of every fixture as lines, coloured by body type (grey when disabled or asleep).
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FarseerPhysics.DebugView
{
    public class DebugViewXNA
    {
        private const int CircleSegments = 24;
        private readonly World _world;
        private readonly List<VertexPositionColor> _lines = new List<VertexPositionColor>();
        private GraphicsDevice _device;
        private BasicEffect _effect;

        public DebugViewXNA(World world)
        {
            _world = world;
        }

        public void LoadContent(GraphicsDevice device, ContentManager content)
        {
            _device = device;
            _effect = new BasicEffect(device);
            _effect.VertexColorEnabled = true;
        }

        public void RenderDebugData(ref Matrix projection, ref Matrix view)
        {
            _lines.Clear();
            foreach (Body body in _world.BodyList)
            {
                Color color = !body.Enabled ? new Color(0.5f, 0.5f, 0.3f)
                    : body.BodyType == BodyType.Static ? new Color(0.5f, 0.9f, 0.5f)
                    : body.BodyType == BodyType.Kinematic ? new Color(0.5f, 0.5f, 0.9f)
                    : body.Awake ? new Color(0.9f, 0.7f, 0.7f) : new Color(0.6f, 0.6f, 0.6f);
                foreach (Fixture fixture in body.FixtureList)
                {
                    if (fixture.Shape.ShapeType == ShapeType.Circle)
                    {
                        for (int i = 0; i < CircleSegments; i++)
                            AddLine(CirclePoint(fixture, body.Rotation, i), CirclePoint(fixture, body.Rotation, i + 1), color);
                        AddLine(fixture.Center, CirclePoint(fixture, body.Rotation, 0), color);
                    }
                    foreach (Poly poly in fixture.Polys)
                    {
                        int edges = poly.V.Length == 2 ? 1 : poly.V.Length;
                        for (int i = 0; i < edges; i++)
                            AddLine(poly.V[i], poly.V[(i + 1) % poly.V.Length], color);
                    }
                }
            }
            if (_lines.Count == 0)
                return;
            _effect.Projection = projection;
            _effect.View = view;
            _effect.World = Matrix.Identity;
            _device.BlendState = BlendState.AlphaBlend;
            _device.DepthStencilState = DepthStencilState.None;
            _device.RasterizerState = RasterizerState.CullNone;
            foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                _device.DrawUserPrimitives(PrimitiveType.LineList, _lines.ToArray(), 0, _lines.Count / 2);
            }
        }

        private static Vector2 CirclePoint(Fixture fixture, float rotation, int index)
        {
            float angle = rotation + MathHelper.TwoPi * index / CircleSegments;
            return fixture.Center + fixture.Radius * new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        private void AddLine(Vector2 a, Vector2 b, Color color)
        {
            _lines.Add(new VertexPositionColor(new Vector3(a, 0f), color));
            _lines.Add(new VertexPositionColor(new Vector3(b, 0f), color));
        }
    }
}
