using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class NavGraphOverlay : DrawableGameComponent
    {
        private readonly NavigationGraph _navGraph;
        private readonly Color _color;
        private BasicEffect _effect;
        private VertexPositionColor[] _vertices;

        public NavGraphOverlay(Microsoft.Xna.Framework.Game game, NavigationGraph navGraph, Color color)
            : base(game)
        {
            _navGraph = navGraph;
            _color = color;
        }

        // One line per pair of joined nodes (those joined across a wrapping border are left out), in virtual-screen pixels.
        protected override void LoadContent()
        {
            _effect = new BasicEffect(GraphicsDevice);
            _effect.VertexColorEnabled = true;
            _effect.Projection = Matrix.CreateOrthographicOffCenter(0f, Scene.VirtualWidth, Scene.VirtualHeight, 0f, 0f, 1f);
            var vertices = new List<VertexPositionColor>();
            for (int i = 0; i < _navGraph.NodeCount; ++i)
            {
                NavigationGraph.Node node = _navGraph.GetNode(i);
                foreach (NavigationGraph.Connection connection in node.Connections)
                {
                    Vector2 from = connection.From.Position, to = connection.To.Position;
                    if (connection.To.Index < i || Vector2.Distance(from, to) > connection.Distance + 0.01f)
                        continue;
                    vertices.Add(new VertexPositionColor(new Vector3(from * GameConstants.PixelsPerMeter, 0f), _color));
                    vertices.Add(new VertexPositionColor(new Vector3(to * GameConstants.PixelsPerMeter, 0f), _color));
                }
            }
            _vertices = vertices.ToArray();
        }

        protected override void UnloadContent()
        {
            _effect.Dispose();
        }

        public override void Draw(GameTime gameTime)
        {
            if (_vertices.Length == 0)
                return;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, _vertices, 0, _vertices.Length / 2);
            }
        }
    }
}
