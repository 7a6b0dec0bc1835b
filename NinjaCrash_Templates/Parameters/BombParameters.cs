/*
 * Bundles the physics body, renderable and sound effect used for a bomb, loaded from content as
 * three plain fields.
 */
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
    public sealed class BombParameters
    {
        public BodyTemplate Body;
        public IRenderableTemplate Renderable;
        public SoundEffectTemplate SoundEffect;
    }
}
