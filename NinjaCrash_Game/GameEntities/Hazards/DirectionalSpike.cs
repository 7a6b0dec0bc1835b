/*
 * A one-sided spike, added as a circle fixture to another body, that raises PiercedSomething when
 * a solid body's centre lies on its pointed side. The constructor fixes the spike's normal and two
 * offsets along it: the base at the fixture centre, and the tip one radius further out.
 * TipPosition and CreateImpactEffect use those offsets to place impact effects. Every IGameEntity
 * member throws, so the spike must not be given to GameEntityManager, whose Add calls Initialize.
 */
using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using NinjaCrash.Game.GameEntities.Effects;
using NinjaCrash.Templates.Parameters;

namespace NinjaCrash.Game.GameEntities.Hazards {
    internal sealed partial class DirectionalSpike : ISpike, IHazard, IGameEntity {
        private const string ParametersAssetName = "parameters\\directionalspike";
        private readonly GameContext _context;
        private readonly float _baseOffset;
        private readonly float _tipOffset;

        public Vector2 Normal {
            get {
                return _normal;
            }
        }

        HazardType IHazard.Type {
            get {
                return HazardType.Spikes;
            }
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            throw new NotSupportedException();
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
            throw new NotSupportedException();
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            throw new NotSupportedException();
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            throw new NotSupportedException();
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            throw new NotSupportedException();
        }

        bool IGameEntity.IsDisposed {
            get {
                throw new NotSupportedException();
            }
        }

        private readonly DirectionalSpikeParameters _parameters;
        private readonly Body _body;
        private readonly Vector2 _localPosition;
        private Vector2 _normal;

        public event NinjaCrash.EventHandler<ISpike, EventArgs> PiercedSomething;

        public DirectionalSpike(GameContext context, Body body, Vector2 localPosition, float angle) {
            _context = context;
            _parameters = context.Content.Load<DirectionalSpikeParameters>("gameparameters#" + ParametersAssetName);
            _body = body;
            _localPosition = localPosition;
            _normal = angle.ToUnitVector();
            // The projection of the fixture centre onto the normal. A body counts as pierced when
            // its centre projects further than this.
            _baseOffset = Vector2.Dot(_normal, localPosition);
            _tipOffset = _baseOffset + _parameters.CollisionVolumeRadius;
            FixtureFactory.AttachCircle(_parameters.CollisionVolumeRadius, 0f, body, localPosition, this).OnCollision += (fixtureA, fixtureB, contact) => {
                // The other body's centre is moved into this body's local frame, so the test turns
                // with the host body. Example: with normal (0, −1) and local position (1, 0), the
                // base offset is 0. A body at local (1, −0.5) projects to 0.5 and is pierced,
                // while one at (1, 0.5) projects to −0.5 and is not.
                if (!fixtureB.IsSensor && Vector2.Dot(_normal, _body.GetLocalPoint(fixtureB.Body.Position)) > _baseOffset)
                    PiercedSomething?.Invoke(this, EventArgs.Empty);
                // Returning true keeps the normal contact response.
                return true;
            };
        }

        /// <summary>
        /// This is the local position plus normal × radius. For example, radius 0.2, normal (0, −1)
        /// and local position (1, 0) give a local tip at (1, −0.2), which is then converted to
        /// world coordinates.
        /// </summary>
        public Vector2 TipPosition => _body.GetWorldPoint(_localPosition + _normal * (_tipOffset - _baseOffset));

        public void CreateImpactEffect() {
            _context.GameEntities.Add(new StationaryEffect(_context, _parameters.SpikeImpactEffect, SceneDepth.Effects, TipPosition));
        }
    }
}
