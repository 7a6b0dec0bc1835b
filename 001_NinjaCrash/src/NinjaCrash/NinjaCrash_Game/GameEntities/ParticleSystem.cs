using NinjaCrash.Templates;
using NinjaCrash.Templates.GameEntities;

namespace NinjaCrash.Game.GameEntities
{
    internal sealed partial class ParticleSystem : IGameEntity
    {
        private partial struct Particles
        {
            public int Capacity { get { return Positions.Length; } }
        }

        private sealed class RingEmitter : AbstractEmitter<ParticleSystemTemplate.RingEmitterTemplate>
        {
            public RingEmitter(ParticleSystemTemplate.RingEmitterTemplate template) : base(template) { }
        }

        private sealed class LineSegmentEmitter : AbstractEmitter<ParticleSystemTemplate.LineSegmentEmitterTemplate>
        {
            public LineSegmentEmitter(ParticleSystemTemplate.LineSegmentEmitterTemplate template) : base(template) { }
        }
    }
}
