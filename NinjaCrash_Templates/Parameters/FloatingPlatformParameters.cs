/*
 * Holds shared settings for floating platforms: a required jump-dust sprite and the spike sparkle
 * and shine effects. Each effect stores a Duration whose setter also precomputes two coefficients,
 * so assigning Duration, whether from content or code, keeps the pair consistent.
 */
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
    public sealed class FloatingPlatformParameters
    {
        public struct SpikesParameters
        {
            public struct SparkleEffectParameters
            {
                float _duration;
                float _durationCoeffcientA;
                float _durationCoeffcientB;

                /// <summary>
                /// Setting Duration d gives A = -4/d² and B = 4/d, so A·t² + B·t is 0 at t = 0 and
                /// at t = d and reaches 1 at t = d/2. For example, d = 2 gives A = -1 and B = 2,
                /// and t = 1 yields 1. A Duration of 0 makes both coefficients infinite, and a
                /// struct never assigned through the setter keeps all three values at 0.
                /// </summary>
                public float Duration
                {
                    get { return _duration; }
                    set
                    {
                        _duration = value;
                        _durationCoeffcientA = -4f / (value * value);
                        _durationCoeffcientB = 4f / value;
                    }
                }

                /// <summary>
                /// Read-only, so only the Duration setter changes it.
                /// </summary>
                public float DurationCoefficientA
                {
                    get { return _durationCoeffcientA; }
                }

                public float DurationCoefficientB
                {
                    get { return _durationCoeffcientB; }
                }

                [ContentSerializer(AllowNull = false)]
                public IRenderableTemplate[] RenderablePool;
            }

            /// <summary>
            /// Uses the same Duration-derived coefficients as the sparkle effect, without a
            /// renderable pool.
            /// </summary>
            public struct ShineEffectParameters
            {
                float _duration;
                float _durationCoeffcientA;
                float _durationCoeffcientB;

                public float Duration
                {
                    get { return _duration; }
                    set
                    {
                        _duration = value;
                        _durationCoeffcientA = -4f / (value * value);
                        _durationCoeffcientB = 4f / value;
                    }
                }

                public float DurationCoefficientA
                {
                    get { return _durationCoeffcientA; }
                }

                public float DurationCoefficientB
                {
                    get { return _durationCoeffcientB; }
                }
            }

            public SparkleEffectParameters SparkleEffect;
            public ShineEffectParameters ShineEffect;
        }

        [ContentSerializer(AllowNull = false)]
        public SpriteInstanceTemplate JumpDustEffect;
        public SpikesParameters Spikes;
    }
}
