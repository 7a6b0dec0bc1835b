/*
 * Particle storage and emitter shapes for the particle system. Particles holds parallel arrays
 * that all share one capacity. Each emitter produces a start position and velocity. The ring picks
 * one random angle and places the particle along it at a random radius and speed. The line segment
 * picks a point between two ends. The box picks a point between two corners. The last two draw
 * velocity between a minimum and a maximum vector.
 */
using NinjaCrash.Templates;
using NinjaCrash.Templates.GameEntities;
using Microsoft.Xna.Framework;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class ParticleSystem : IGameEntity
    {
        private partial struct Particles
        {
            /// <summary>
            /// Every array is created at the same length, so any one gives the capacity.
            /// </summary>
            public int Capacity { get { return Positions.Length; } }

            public Vector2[] Positions, Velocities;
            public float[] Ages;
            public Renderable[] Renderables;
            /// <summary>
            /// Both start at zero in the constructor.
            /// </summary>
            public int First, Count;

            public Particles(int capacity)
            {
                Positions = new Vector2[capacity];
                Velocities = new Vector2[capacity];
                Ages = new float[capacity];
                Renderables = new Renderable[capacity];
                First = 0;
                Count = 0;
            }
        }

        private sealed class RingEmitter : AbstractEmitter<ParticleSystemTemplate.RingEmitterTemplate>
        {
            public RingEmitter(ParticleSystemTemplate.RingEmitterTemplate template) : base(template) { }

            public override void Emit(out Vector2 position, out Vector2 velocity)
            {
                // One direction serves both position and velocity, so ring particles move straight
                // out from the centre.
                Vector2 direction = _random.NextFloat(_template.StartAngle, _template.EndAngle).ToUnitVector();
                position = direction * _random.NextFloat(_template.InnerRadius, _template.OuterRadius);
                velocity = direction * _random.NextFloat(_template.MinSpeed, _template.MaxSpeed);
            }
        }

        private sealed class LineSegmentEmitter : AbstractEmitter<ParticleSystemTemplate.LineSegmentEmitterTemplate>
        {
            public LineSegmentEmitter(ParticleSystemTemplate.LineSegmentEmitterTemplate template) : base(template) { }

            public override void Emit(out Vector2 position, out Vector2 velocity)
            {
                // A uniform fraction along the segment.
                position = Vector2.Lerp(_template.Point1, _template.Point2, _random.NextSingle());
                velocity = NextVector(_template.MinVelocity, _template.MaxVelocity);
            }
        }

        private sealed class BoxEmitter : AbstractEmitter<ParticleSystemTemplate.BoxEmitterTemplate>
        {
            public BoxEmitter(ParticleSystemTemplate.BoxEmitterTemplate template) : base(template) { }

            public override void Emit(out Vector2 position, out Vector2 velocity)
            {
                // A point in the box spanned by the two corners.
                position = NextVector(_template.Point1, _template.Point2);
                velocity = NextVector(_template.MinVelocity, _template.MaxVelocity);
            }
        }
    }
}
