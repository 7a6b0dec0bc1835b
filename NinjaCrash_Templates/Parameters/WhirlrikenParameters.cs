/*
 * Whirlriken settings loaded from content: lethal and inert fixture sets for physics, a sprite,
 * sounds for lethal and miscellaneous impacts, and orbit distance, speed and revolution count. The
 * two fixture sets are separate values, so the lethal and inert shapes can differ.
 */
using NinjaCrash.Templates.Physics;

namespace NinjaCrash.Templates.Parameters
{
    public sealed class WhirlrikenParameters
    {
        public PhysicsParameters Physics;
        public Video.SpriteInstanceTemplate Sprite;
        public SoundEffectsParameters SoundEffects;
        public OrbitParameters Orbit;

        public struct SoundEffectsParameters
        {
            public SoundEffectTemplate Lethal;
            public SoundEffectTemplate ImpactMisc;
        }

        public struct PhysicsParameters
        {
            public FixtureSetTemplate LethalFixture;
            public FixtureSetTemplate InertFixture;
        }

        public struct OrbitParameters
        {
            public float Distance;
            public float Speed;
            public float Revolutions;
        }
    }
}
