/*
 * A text renderable that draws with the default sprite font from the scene's content and measures
 * its size from its current text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Video
{
    public sealed class BitmapText : Renderable
    {
        internal BitmapText(Scene scene, BitmapTextTemplate template, SceneDepth depth)
            : base(scene, template, depth)
        {
            Origin = template.Origin;
            Text = template.String;
        }

        public string Text { get; set; }

        /// <summary>
        /// Loaded on every access; the ContentManager caches assets, so repeats return the already
        /// loaded font.
        /// </summary>
        internal SpriteFont Font => Scene.Content.Load<SpriteFont>("fonts\\default");

        public override Vector2 Size => Font.MeasureString(Text);
    }
}
