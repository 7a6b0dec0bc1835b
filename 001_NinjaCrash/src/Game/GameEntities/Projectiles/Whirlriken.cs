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

        void IGameEntity.Dispose(GameEntityManager gameObjectManager) {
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

        private abstract class LethalState : Whirlriken.IState {
            public abstract void PreWorldStepUpdate(Whirlriken whirlriken, float elapsedSeconds);

            public bool OnCollision(Whirlriken whirlriken, object other, Fixture fixture) {
                return whirlriken.LethalState_OnCollision(other, fixture);
            }
        }

        private sealed class LaunchingState : Whirlriken.LethalState {
            public override void PreWorldStepUpdate(Whirlriken whirlriken, float elapsedSeconds) {
                whirlriken.Orbit(elapsedSeconds);
            }
        }

        private sealed class OrbitingState : Whirlriken.LethalState {
            public override void PreWorldStepUpdate(Whirlriken whirlriken, float elapsedSeconds) {
                whirlriken.Orbit(elapsedSeconds);
            }
        }

        private sealed class ReleasedState : Whirlriken.LethalState {
            public override void PreWorldStepUpdate(Whirlriken whirlriken, float elapsedSeconds) {
                whirlriken.RemoveIfOutsideWorld();
            }
        }

        private sealed class InertState : Whirlriken.IState {
            public void PreWorldStepUpdate(Whirlriken whirlriken, float elapsedSeconds) {
                whirlriken.RemoveIfOutsideWorld();
            }

            public bool OnCollision(Whirlriken whirlriken, object other, Fixture fixture) {
                return whirlriken.InertState_OnCollision(other, fixture);
            }
        }

        private sealed class CollectedState : Whirlriken.IState {
            public void PreWorldStepUpdate(Whirlriken whirlriken, float elapsedSeconds) {
            }

            public bool OnCollision(Whirlriken whirlriken, object other, Fixture fixture) {
                return false;
            }
        }

        private interface IState {
            void PreWorldStepUpdate(Whirlriken whirlriken, float elapsedSeconds);

            bool OnCollision(Whirlriken whirlriken, object other, Fixture fixture);
        }

        private static readonly IState State_Launching = new LaunchingState();
        private static readonly IState State_Orbiting = new OrbitingState();
        private static readonly IState State_Released = new ReleasedState();
        private static readonly IState State_Inert = new InertState();
        private static readonly IState State_Collected = new CollectedState();

        private WhirlrikenParameters _parameters;
        private Body _body;
        private SpriteInstance _sprite;
        private SoundEffectInstance _soundEffect;
        private IState _state;
        private bool _collected;

        public Whirlriken(GameContext context, Ninja owner)
            : base(context, owner) {
            _direction = owner.CurrentFacingDirection == FacingDirection.Left ? -1 : 1;
        }

        public void Collect() {
            _collected = true;
            _state = State_Collected;
        }

        public bool IsCollected {
            get {
                return _collected;
            }
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _parameters = _context.Content.Load<WhirlrikenParameters>("gameparameters#" + ParametersAssetName);
            CreateBody(_parameters.Physics.LethalFixture, _owner.Position, Vector2.Zero);
            _body.IgnoreGravity = true;
            _sprite = _context.Scene.Add(_parameters.Sprite, SceneDepth.Effects);
            _soundEffect = _context.Audio.CreateInstance(_parameters.SoundEffects.Lethal, true);
            _soundEffect.Play();
            _state = State_Launching;
            _initialized = true;
        }

        private void CreateBody(FixtureSetTemplate fixtures, Vector2 position, Vector2 velocity) {
            _body = BodyFactory.CreateBody(_context.World, position, this);
            _body.BodyType = BodyType.Dynamic;
            fixtures.CreateFixtures(_body, this);
            _body.LinearVelocity = velocity;
            _body.OnCollision += body_OnCollision;
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            _state.PreWorldStepUpdate(this, elapsedSeconds);
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            _sprite.Position = _body.Position * GameConstants.PixelsPerMeter;
        }

        private void Orbit(float elapsedSeconds) {
            var orbit = _parameters.Orbit;
            _time += elapsedSeconds;
            float angle = orbit.Speed * _time;
            float radius = orbit.Distance * Math.Min(1f, angle / MathHelper.PiOver2);
            if (angle >= MathHelper.PiOver2)
                _state = State_Orbiting;
            if (angle >= orbit.Revolutions * MathHelper.TwoPi || _owner.IsDead) {
                _state = State_Released;
                return;
            }
            Vector2 target = _owner.Position + radius * new Vector2((float)Math.Cos(angle * _direction), (float)Math.Sin(angle * _direction));
            if (Vector2.Distance(target, _body.Position) > 2 * orbit.Distance)
                _body.Position = target;
            else if (elapsedSeconds > 0)
                _body.LinearVelocity = (target - _body.Position) / elapsedSeconds;
        }

        private void RemoveIfOutsideWorld() {
            if (IsOutsideWorld(_body.Position))
                _context.GameEntities.Remove(this);
        }

        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact) {
            return _state.OnCollision(this, GetUserData(fixtureB), fixtureB);
        }

        private bool LethalState_OnCollision(object other, Fixture fixture) {
            var ninja = other as Ninja;
            if (ninja != null) {
                if (CanHurt(ninja, false))
                    ninja.TakeProjectileHit(this);
                return false;
            }
            var lantern = other as AbstractLantern;
            if (lantern != null) {
                if (CanHurt(lantern.Owner, false))
                    lantern.TryDestroy(_owner, this);
                return false;
            }
            if (other is Ocean)
                _context.GameEntities.Remove(this);
            if (_state != State_Released || fixture.IsSensor || other is Ocean || other is IProjectile || other is IHazard)
                return false;

            _context.Audio.Play(_parameters.SoundEffects.ImpactMisc);
            _soundEffect.Stop();
            _sprite.PlaybackRate = 0;
            Vector2 position = _body.Position;
            _body.Dispose();
            CreateBody(_parameters.Physics.InertFixture, position, Vector2.Zero);
            _state = State_Inert;
            return false;
        }

        private bool InertState_OnCollision(object other, Fixture fixture) {
            var ninja = other as Ninja;
            if (ninja != null) {
                TryPickUp(ninja, PowerupType.Whirlriken);
                return false;
            }
            if (other is Ocean)
                _context.GameEntities.Remove(this);
            return !(fixture.IsSensor || other is Ocean || other is IProjectile || other is AbstractLantern);
        }
    }
}
