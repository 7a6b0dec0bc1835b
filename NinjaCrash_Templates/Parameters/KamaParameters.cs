// XNA
using Microsoft.Xna.Framework;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Physics;

namespace NinjaCrash.Templates.Parameters
{
    /// <summary>
    /// Kama tuning loaded from content: physics with initial speeds, two kill thresholds, a
    /// renderable, a deadly-effect sprite, and launch and impact sounds.
    /// </summary>
    public sealed class KamaParameters
    {
        public PhysicsParameters Physics;
        public float MinAgeToKillOwner;
        public float MinAngularSpeedToKillAny;
        public Video.IRenderableTemplate Renderable;
        public Video.SpriteInstanceTemplate DeadlyEffect;
        public SoundEffectsParameters SoundEffects;

        public struct SoundEffectsParameters
        {
            public SoundEffectTemplate Launch;
            public SoundEffectTemplate ImpactMisc;
        }

        /// <summary>
        /// Body shape plus the initial linear and angular speeds.
        /// </summary>
        public struct PhysicsParameters
        {
            public BodyTemplate Body;
            public float InitialLinearSpeed;
            public float InitialAngularSpeed;
        }
    }
}
