/*
 * A still-image renderable whose size is its source region's, or the base 64×64 when no region is
 * set.
 */
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Video
{
    public sealed class StaticImage : Renderable
    {
        private readonly Rectangle? _region;

        internal StaticImage(Scene scene, StaticImageTemplate template, SceneDepth depth)
            : base(scene, template, depth)
        {
            Origin = template.Origin;
            _region = template.Region;
        }

        public override Vector2 Size => _region.HasValue ? new Vector2(_region.Value.Width, _region.Value.Height) : base.Size;
    }
}
