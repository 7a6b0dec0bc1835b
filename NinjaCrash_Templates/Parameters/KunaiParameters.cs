/*
 * Kunai settings loaded from content: body, renderable, speed, a minimum age before it can kill
 * its owner, and a solid-impact sound wrapped in its own struct.
 */
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
    public sealed class KunaiParameters
    {
        public BodyTemplate Body;
        public IRenderableTemplate Renderable;
        public ImpactSolidParameters ImpactSolid;
        public float MinAgeToKillOwner;
        public float Speed;

        public struct ImpactSolidParameters
        {
            public SoundEffectTemplate SoundEffect;
        }
    }
}
