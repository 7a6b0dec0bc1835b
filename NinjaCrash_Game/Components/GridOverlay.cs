/*
 * Draws a faint debug grid of white lines over the virtual screen, one line every PixelsPerMeter
 * pixels. Initialize builds all the line vertices once, together with a BasicEffect whose
 * projection works in virtual pixels. Draw sends the vertices as a line list each frame, so
 * Initialize must run before the first Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

        int IDrawable.DrawOrder {
            get {
                return 0;
            }
        }

        bool IDrawable.Visible {
            get {
                return true;
            }
        }

        /// <summary>
        /// The draw order and visibility never change, so these events keep no subscribers.
        /// </summary>
        event EventHandler<EventArgs> IDrawable.DrawOrderChanged { add { } remove { } }

        event EventHandler<EventArgs> IDrawable.VisibleChanged { add { } remove { } }

        // One line every meter, in virtual-screen pixels.
        public void Initialize() {
            // Top is 0 and bottom is VirtualHeight, so y grows downward as it does in screen
            // space.
            _effect = new BasicEffect(_game.GraphicsDevice) { VertexColorEnabled = true,
                Projection = Matrix.CreateOrthographicOffCenter(0f, Scene.VirtualWidth, Scene.VirtualHeight, 0f, 0f, 1f) };
            List<Vector3> points = new List<Vector3>();
            // Each step adds a vertical line at x = d. Horizontal lines share this loop, so a line
            // at y = d is made only while d is within both the width and the height.
            for (float d = 0f; d <= Scene.VirtualWidth; d += GameConstants.PixelsPerMeter) {
                points.AddRange(new[] { new Vector3(d, 0f, 0f), new Vector3(d, Scene.VirtualHeight, 0f) });
                if (d <= Scene.VirtualHeight) {
                    points.AddRange(new[] { new Vector3(0f, d, 0f), new Vector3(Scene.VirtualWidth, d, 0f) });
                }
            }
            // The 0.35 alpha, with the AlphaBlend state that Draw sets, leaves the scene visible
            // under the lines.
            _vertices = points.Select(p => new VertexPositionColor(p, Color.White * 0.35f)).ToArray();
        }

        public void Draw(GameTime gameTime) {
            _effect.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            _effect.CurrentTechnique.Passes[0].Apply();
            // LineList draws one line for each pair of vertices, hence Length / 2 primitives.
            _effect.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, _vertices, 0, _vertices.Length / 2);
        }
    }
}
