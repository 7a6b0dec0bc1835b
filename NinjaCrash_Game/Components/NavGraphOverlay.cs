/*
 * Debug overlay that draws the navigation graph's connections as yellow lines; Match adds it when
 * launch parameters ask. LoadContent builds the vertex list once, so later changes to the graph
 * are not shown.
 */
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

        protected override void LoadContent()
        {
            // Orthographic over the virtual screen, with Y pointing down as in the scene.
            _effect = new BasicEffect(GraphicsDevice) { VertexColorEnabled = true, Projection = Matrix.CreateOrthographicOffCenter(0f, Scene.VirtualWidth, Scene.VirtualHeight, 0f, 0f, 1f) };
            var vertices = new List<VertexPositionColor>();
            // Connections whose ends lie further apart than their stored distance are left out.
            // Each drawn connection adds its two end nodes, converted from metres to pixels.
            for (int i = 0; i < _navGraph.NodeCount; ++i)
                foreach (var connection in _navGraph.GetNode(i).Connections)
                    if (Vector2.Distance(connection.From.Position, connection.To.Position) <= connection.Distance + 0.01f)
                        foreach (var node in new[] { connection.From, connection.To })
                            vertices.Add(new VertexPositionColor(new Vector3(node.Position * GameConstants.PixelsPerMeter, 0f), _color));
            _vertices = vertices.ToArray();
        }

        protected override void UnloadContent() { _effect.Dispose(); }

        public override void Draw(GameTime gameTime)
        {
            if (_vertices.Length == 0)
                return;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            _effect.CurrentTechnique.Passes[0].Apply();
            // Each pair of vertices is one line.
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, _vertices, 0, _vertices.Length / 2);
        }
    }
}
