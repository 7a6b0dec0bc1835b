/*
 * Describes a floating platform as loadable content: a position, a vertical oscillation, a physics
 * body, shape lists for approximation and hazard volumes, renderables, glows, floating debris,
 * spike sets, lanterns and embedded particle systems. The content serializer fills the public
 * fields from data. Members marked Optional may be absent and keep their default, while AllowNull
 * = false members must be present and non-null. GameEntityType maps the template to its runtime
 * entity class by name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Templates.Physics.Shapes;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.GameEntities
{
    public sealed class FloatingPlatformTemplate : IGameEntityTemplate
    {
        /// <summary>
        /// Shared by the platform and each debris item, so both describe their vertical motion with
        /// the same deviation and frequency pair.
        /// </summary>
        public struct OscillationTemplate
        {
            public float MaximumDeviation;
            public float Frequency;
        }

        public struct DebriTemplate
        {
            public OscillationTemplate VerticalOscillation;
            public IRenderableTemplate Renderable;
            public SceneDepth SceneDepth;
        }

        public struct GlowParameters
        {
            public float Frequency;
            public IRenderableTemplate Renderable;
        }

        public struct SpikeTemplate
        {
            public Vector2 Position;
            public float Angle;
        }

        /// <summary>
        /// A group of spikes sharing sparkle timing. SparklePeriod_MaxDeviation and
        /// ShineRenderables may be left out of the data, leaving 0 and null, but Spikes must be
        /// present and non-null.
        /// </summary>
        public struct SpikeSetTemplate
        {
            public float SparklePeriod;
            [ContentSerializer(Optional = true)]
            public float SparklePeriod_MaxDeviation;
            [ContentSerializer(Optional = true)]
            public IRenderableTemplate[] ShineRenderables;
            [ContentSerializer(AllowNull = false)]
            public SpikeTemplate[] Spikes;
        }

        public struct LanternsTemplate
        {
            public IRenderableTemplate[] Renderables;
            public Vector2[] Anchors;
        }

        public Vector2 Position;
        public OscillationTemplate VerticalOscillation;
        public BodyTemplate Body;
        /// <summary>
        /// Both volume lists may be omitted and then stay null; each entry can be any
        /// IShapeTemplate kind, such as edge, loop, polygon or rectangle.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public IShapeTemplate[] ApproximationVolumes;
        [ContentSerializer(Optional = true)]
        public IShapeTemplate[] HazardVolumes;
        public IRenderableTemplate[] Renderables;
        [ContentSerializer(Optional = true)]
        public GlowParameters[] Glows;
        public DebriTemplate[] FloatingDebri;
        [ContentSerializer(Optional = true)]
        public SpikeSetTemplate[] SpikeSets;
        [ContentSerializer(Optional = true)]
        public LanternsTemplate Lanterns;
        [ContentSerializer(Optional = true)]
        public ParticleSystemTemplate[] ParticleSystems;

        #region IGameEntityTemplate Members

        /// <summary>
        /// Explicit implementation, so it is reachable only through an IGameEntityTemplate
        /// reference. Type.GetType is case-sensitive here and throws if the named class or assembly
        /// cannot be loaded, so renaming either fails at run time rather than at compile time.
        /// </summary>
        Type IGameEntityTemplate.GameEntityType
        {
            get
            {
                return Type.GetType("NinjaCrash.Game.GameEntities.FloatingPlatform, NinjaCrash_Game", true, false);
            }
        }

        #endregion
    }
}
