using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Video
{
    public sealed class StaticImage : Renderable
    {
        private static readonly Vector2 DefaultSize = new Vector2(64f, 64f);

        private readonly StaticImageTemplate _template;

        internal StaticImage(Scene scene, StaticImageTemplate template, SceneDepth depth)
            : base(scene, template, depth)
        {
            _template = template;
        }

        public override Vector2 Size
        {
            get
            {
                if (_template.Region.HasValue)
                    return new Vector2(_template.Region.Value.Width, _template.Region.Value.Height);
                return DefaultSize;
            }
        }

        internal override void Draw(SpriteBatch spriteBatch)
        {
            DrawPlaceholder(spriteBatch, Size, _template.Origin);
        }
    }
}
