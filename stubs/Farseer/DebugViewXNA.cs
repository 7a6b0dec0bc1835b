// Stand-in for Farseer Physics' DebugViewXNA: outlines every fixture.
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FarseerPhysics.DebugView;

public class DebugViewXNA : IDisposable
{
    private readonly World _world;
    private BasicEffect _effect;

    public DebugViewXNA(World world) => _world = world;

    public void LoadContent(GraphicsDevice device, ContentManager content) => _effect = new BasicEffect(device) { VertexColorEnabled = true };

    public void Dispose() => _effect.Dispose();

    /// <summary>
    /// Only fixture outlines are drawn, circles as 24-sided polygons in three fixed colours; the
    /// Farseer debug view also fills shapes and, by its flags, draws joints, contacts and more.
    /// </summary>
    public void RenderDebugData(ref Matrix projection, ref Matrix view)
    {
        List<VertexPositionColor> lines = new List<VertexPositionColor>();
        foreach (Body body in _world.BodyList)
        {
            Color color = !body.Enabled ? Color.Gray : body.BodyType == BodyType.Dynamic ? Color.Pink : Color.LightGreen;
            foreach (Fixture fixture in body.FixtureList)
            {
                Vector2[] v = fixture.Vertices ?? new Vector2[24];
                if (fixture.Vertices == null)
                    for (int i = 0; i < v.Length; i++)
                        v[i] = fixture.Center + fixture.Radius * new Vector2(MathF.Cos(i * MathHelper.TwoPi / v.Length), MathF.Sin(i * MathHelper.TwoPi / v.Length));
                for (int i = 0; i < v.Length; i++)
                    lines.AddRange(new[] { v[i], v[(i + 1) % v.Length] }.Select(p => new VertexPositionColor(new Vector3(p, 0f), color)));
            }
        }
        if (lines.Count == 0)
            return;
        _effect.Projection = projection;
        _effect.View = view;
        _effect.CurrentTechnique.Passes[0].Apply();
        _effect.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, lines.ToArray(), 0, lines.Count / 2);
    }
}
