/*
 * A thrown blade that first circles its owner, then flies off, and after striking something solid
 * becomes an inert pickup. While Launching, PreWorldStepUpdate steers the body toward a point on a
 * growing orbit. After the set number of turns, or if the owner dies, the blade is Released and
 * keeps its last velocity. The collision handler hurts ninjas and lanterns while the blade is
 * lethal, lets an inert blade be picked up, and on a Released blade's first solid hit swaps in the
 * inert fixture set. Collected blades ignore collisions and are never removed for being outside
 * the world.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework.Audio;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Physics;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities.Projectiles {
    internal sealed partial class Whirlriken : AbstractProjectile, IProjectile, IGameEntity {
        public const string ParametersAssetName = "parameters\\whirlriken";
        private int _direction;
        private float _time;
        private bool _initialized;

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _body.Dispose();
            _sprite.Dispose();
            _soundEffect.Dispose();
            _initialized = false;
        }

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        ProjectileType IProjectile.Type {
            get {
                return ProjectileType.Whirlriken;
            }
        }

        public Ninja Owner {
            get {
                return _owner;
            }
        }

        public Vector2 Position {
            get {
                return _body.Position;
            }
        }

        private abstract class LethalState : IState {
        }

        private sealed class LaunchingState : LethalState {
        }

        private sealed class OrbitingState : LethalState {
        }

        private sealed class ReleasedState : LethalState {
        }

        private sealed class InertState : IState {
        }

        private sealed class CollectedState : IState {
        }

        private interface IState {
        }

        private WhirlrikenParameters _parameters;
        private SpriteInstance _sprite;
        private SoundEffectInstance _soundEffect;
        private IState _state = new LaunchingState();

        public Whirlriken(GameContext context, Ninja owner)
            : base(context, owner) {
            // Multiplies the orbit angle, so it sets which way the blade turns.
            _direction = owner.FacingSign;
        }

        public void Collect() => _state = new CollectedState();

        public bool IsCollected => _state is CollectedState;

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _parameters = Load<WhirlrikenParameters>(ParametersAssetName);
            CreateBody(_parameters.Physics.LethalFixture, _owner.Position);
            // The lethal body ignores gravity, so a released blade flies in a straight line.
            _body.IgnoreGravity = true;
            _sprite = _context.Scene.Add(_parameters.Sprite, SceneDepth.Effects);
            // A looped lethal sound, stopped on the solid hit and disposed along with the entity.
            _soundEffect = _context.Audio.Play(_parameters.SoundEffects.Lethal, true);
            _initialized = true;
        }

        private void CreateBody(FixtureSetTemplate fixtures, Vector2 position) {
            _body = BodyFactory.CreateBody(_context.World, position, this);
            _body.BodyType = BodyType.Dynamic;
            fixtures.CreateFixtures(_body, this);
            _body.OnCollision += body_OnCollision;
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            var orbit = _parameters.Orbit;
            // Example: a speed of 2π rad/s gives one full turn per second.
            float angle = orbit.Speed * (_time += elapsedSeconds);
            // Leaving the orbit is checked before steering, so the frame that releases the blade
            // applies no more steering.
            if (_state is LaunchingState && (angle >= orbit.Revolutions * MathHelper.TwoPi || _owner.IsDead))
                _state = new ReleasedState();
            if (_state is not LaunchingState) {
                // Released and inert blades are only watched for leaving the world.
                if (_state is not CollectedState && IsOutsideWorld(_body.Position))
                    _context.GameEntities.Remove(this);
                return;
            }
            // The radius grows from zero to orbit.Distance over the first quarter turn. At an
            // angle of π/4 it is half the distance.
            Vector2 target = _owner.Position + orbit.Distance * Math.Min(1f, angle / MathHelper.PiOver2)
                * new Vector2((float)Math.Cos(angle * _direction), (float)Math.Sin(angle * _direction));
            // If the blade is more than twice the orbit distance from its target, it jumps
            // straight there. Otherwise it gets the velocity that reaches the target in one step;
            // this is skipped when no time has passed, to avoid dividing by zero.
            if (Vector2.Distance(target, _body.Position) > 2 * orbit.Distance)
                _body.Position = target;
            else if (elapsedSeconds > 0)
                _body.LinearVelocity = (target - _body.Position) / elapsedSeconds;
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) => _sprite.Position = _body.Position * GameConstants.PixelsPerMeter;

        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact) {
            object other = GetUserData(fixtureB);
            var ninja = other as Ninja;
            var lantern = other as AbstractLantern;
            bool inert = _state is InertState;
            // A collected blade passes through everything.
            if (_state is CollectedState)
                return false;
            // Any ninja can pick up an inert blade. A lethal blade hurts only ninjas that CanHurt
            // allows.
            if (ninja != null && inert)
                TryPickUp(ninja, PowerupType.Whirlriken);
            else if (ninja != null && CanHurt(ninja, false))
                ninja.TakeProjectileHit(this);
            else if (lantern != null && !inert && CanHurt(lantern.Owner, false))
                lantern.TryDestroy(_owner, this);
            // Falling into the sea removes the blade in any state.
            if (other is Ocean)
                _context.GameEntities.Remove(this);
            // Returning false means no contact response. Ninjas, lanterns, sensors, the ocean and
            // projectiles are always passed through, and a lethal blade passes through hazards
            // too.
            if (ninja != null || lantern != null || fixtureB.IsSensor || other is Ocean || other is IProjectile || (other is IHazard && !inert))
                return false;
            // While launching, the blade flies through solids (false). An inert blade collides
            // with them (true).
            if (_state is not ReleasedState)
                return inert;
            _context.Audio.Play(_parameters.SoundEffects.ImpactMisc);
            _soundEffect.Stop();
            // Freezes the sprite's animation.
            _sprite.PlaybackRate = 0;
            Vector2 position = _body.Position;
            _body.Dispose();
            // The new body keeps the same position, but unlike the lethal body it is not set to
            // ignore gravity.
            CreateBody(_parameters.Physics.InertFixture, position);
            _state = new InertState();
            return false;
        }
    }
}
