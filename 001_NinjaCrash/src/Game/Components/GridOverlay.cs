using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components {
    public sealed class GridOverlay : IGameComponent, IDrawable {
        private readonly Microsoft.Xna.Framework.Game _game;
        private BasicEffect _effect;
        private VertexPositionColor[] _vertices;

        public GridOverlay(Microsoft.Xna.Framework.Game game) {
            _game = game;
        }

        int Microsoft.Xna.Framework.IDrawable.DrawOrder {
            get {
                return 0;
            }
        }

        bool Microsoft.Xna.Framework.IDrawable.Visible {
            get {
                return true;
            }
        }

        event EventHandler<EventArgs> IDrawable.DrawOrderChanged {
            add { }
            remove { }
        }

        event EventHandler<EventArgs> IDrawable.VisibleChanged {
            add { }
            remove { }
        }

        // One line every meter, in virtual-screen pixels.
        public void Initialize() {
            _effect = new BasicEffect(_game.GraphicsDevice);
            _effect.VertexColorEnabled = true;
            _effect.Projection = Matrix.CreateOrthographicOffCenter(0f, Scene.VirtualWidth, Scene.VirtualHeight, 0f, 0f, 1f);
            Color color = Color.White * 0.35f;
            int columns = (int)(Scene.VirtualWidth / GameConstants.PixelsPerMeter);
            int rows = (int)(Scene.VirtualHeight / GameConstants.PixelsPerMeter);
            _vertices = new VertexPositionColor[2 * (columns + rows + 2)];
            int v = 0;
            for (int x = 0; x <= columns; ++x) {
                _vertices[v++] = new VertexPositionColor(new Vector3(x * GameConstants.PixelsPerMeter, 0f, 0f), color);
                _vertices[v++] = new VertexPositionColor(new Vector3(x * GameConstants.PixelsPerMeter, Scene.VirtualHeight, 0f), color);
            }
            for (int y = 0; y <= rows; ++y) {
                _vertices[v++] = new VertexPositionColor(new Vector3(0f, y * GameConstants.PixelsPerMeter, 0f), color);
                _vertices[v++] = new VertexPositionColor(new Vector3(Scene.VirtualWidth, y * GameConstants.PixelsPerMeter, 0f), color);
            }
        }

        public void Draw(GameTime gameTime) {
            GraphicsDevice device = _game.GraphicsDevice;
            device.BlendState = BlendState.AlphaBlend;
            device.DepthStencilState = DepthStencilState.None;
            device.RasterizerState = RasterizerState.CullNone;
            foreach (EffectPass pass in _effect.CurrentTechnique.Passes) {
                pass.Apply();
                device.DrawUserPrimitives(PrimitiveType.LineList, _vertices, 0, _vertices.Length / 2);
            }
        }
    }
}
