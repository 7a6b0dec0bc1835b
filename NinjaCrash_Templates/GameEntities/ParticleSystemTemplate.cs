/*
 * Describes a particle system as content: a position, one emitter chosen from three shapes, and
 * the settings shared by the particles it spawns. Each emitter class reports its shape through
 * IEmitterTemplate.Type, so code holding only the interface can branch on an enum. The template is
 * itself a game entity, resolved by name like the other entity templates, and floating platforms
 * embed it in their ParticleSystems array.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.GameEntities
{
    public sealed class ParticleSystemTemplate : IGameEntityTemplate
    {
        public enum EmitterType
        {
            LineSegment,
            Ring,
            Box,
        }

        /// <summary>
        /// Each implementation returns a fixed EmitterType matching its own class, so adding an
        /// emitter needs both a new class and a new enum value.
        /// </summary>
        public interface IEmitterTemplate
        {
            EmitterType Type { get; }
        }

        public sealed class LineSegmentEmitterTemplate : IEmitterTemplate
        {
            public Vector2 Point1;
            public Vector2 Point2;
            public Vector2 MinVelocity;
            public Vector2 MaxVelocity;

            EmitterType IEmitterTemplate.Type
            {
                get { return EmitterType.LineSegment; }
            }
        }

        /// <summary>
        /// The two angles bound an arc and the two radii bound a band. Speeds here are scalars,
        /// where the line and box emitters use velocity vectors.
        /// </summary>
        public sealed class RingEmitterTemplate : IEmitterTemplate
        {
            public float StartAngle;
            public float EndAngle;
            public float InnerRadius;
            public float OuterRadius;
            public float MinSpeed;
            public float MaxSpeed;

            EmitterType IEmitterTemplate.Type
            {
                get { return EmitterType.Ring; }
            }
        }

        /// <summary>
        /// Carries the same fields as the line segment emitter; only the reported Type tells the
        /// two apart.
        /// </summary>
        public sealed class BoxEmitterTemplate : IEmitterTemplate
        {
            public Vector2 Point1;
            public Vector2 Point2;
            public Vector2 MinVelocity;
            public Vector2 MaxVelocity;

            EmitterType IEmitterTemplate.Type
            {
                get { return EmitterType.Box; }
            }
        }

        public struct ParticlesTemplate
        {
            public float SpawnRate;
            public float LifeTime;
            /// <summary>
            /// May be omitted from the data, leaving 0; Acceleration below likewise stays
            /// Vector2.Zero when absent, while Renderables must be present.
            /// </summary>
            [ContentSerializer(Optional=true)]
            public float FadeDuration;
            [ContentSerializer(Optional = true)]
            public Vector2 Acceleration;
            public SceneDepth SceneDepth;
            [ContentSerializer(AllowNull = false)]
            public IRenderableTemplate[] Renderables;
        }

        /// <summary>
        /// Optional; when the element is absent the serializer leaves the initializer's
        /// Vector2.Zero in place.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 Position = Vector2.Zero;
        /// <summary>
        /// Required and non-null, so data without an emitter fails to load.
        /// </summary>
        [ContentSerializer(AllowNull=false)]
        public IEmitterTemplate Emitter;
        public ParticlesTemplate Particles;

        #region IGameEntityTemplate Members

        /// <summary>
        /// Like the other entity templates, this throws when the named type cannot be loaded.
        /// </summary>
        Type IGameEntityTemplate.GameEntityType
        {
            get
            {
                return Type.GetType("NinjaCrash.Game.GameEntities.ParticleSystem, NinjaCrash_Game", true, false);
            }
        }

        #endregion
    }
}
