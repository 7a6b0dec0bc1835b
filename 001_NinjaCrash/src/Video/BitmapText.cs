using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Video
{
    public sealed class BitmapText : Renderable
    {
        private readonly BitmapTextTemplate _template;

        internal BitmapText(Scene scene, BitmapTextTemplate template, SceneDepth depth)
            : base(scene, template, depth)
        {
            _template = template;
            Text = template.String;
        }

        public string Text { get; set; }

        public override Vector2 Size
        {
            get { return Scene.Font.MeasureString(Text); }
        }

        internal override void Draw(SpriteBatch spriteBatch)
        {
            bool flipHorizontally;
            SpriteEffects effects = DrawEffects(out flipHorizontally);
            spriteBatch.DrawString(Scene.Font, Text, DrawPosition(flipHorizontally), DrawColor, DrawRotation,
                _template.Origin, DrawScale, effects, 0f);
        }
    }
}
