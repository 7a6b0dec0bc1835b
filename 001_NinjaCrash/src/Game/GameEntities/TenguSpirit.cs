using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities {
    internal sealed partial class TenguSpirit : IWorldWrappingGameEntity, IGameEntity {
        private const string ParametersAssetName = "parameters\\tenguspirit";
        private readonly GameContext _context;
        private readonly Ninja _owner;
        private Ninja _chaseEnemy;
        private float _fadeTimeElapsed;

        private static readonly Random _random = new Random();
        private static readonly IState State_Spawning = new SpawningState();
        private static readonly IState State_FollowingOwner = new FollowingOwnerState();
        private static readonly IState State_Chasing = new ChasingState();
        private static readonly IState State_Attacking = new AttackingState();
        private static readonly IState State_Fading = new FadingState();

        private readonly Vector2 _spawnPosition;
        private readonly List<Ninja> _touchedNinjas = new List<Ninja>();
        private TenguSpiritParameters _parameters;
        private Body _body;
        private SpriteInstance _sprite;
        private IState _state;
        private float _lifetime;
        private float _chaseTimeLeft;

        private bool _initialized;

        // The spirit appears at the owner's side, follows it, chases the enemies it or its owner comes near,
        // slashes the first it catches and fades away; it also fades when its lifetime ends or its owner dies.
        public TenguSpirit(GameContext context, Ninja owner)
            : this(context, owner, owner.Position) {
        }

        public TenguSpirit(GameContext context, Ninja owner, Vector2 position) {
            _context = context;
            _owner = owner;
            _spawnPosition = position;
        }

        public bool IsDisposed {
            get {
                return !_initialized;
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
            set {
                _body.Position = value;
            }
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _parameters = _context.Content.Load<TenguSpiritParameters>("gameparameters#" + ParametersAssetName);
            _body = _parameters.Body.CreateBody(_context.World, _spawnPosition, this);
            _body.IgnoreGravity = true;
            _body.IsSensor = true;
            _body.OnCollision += body_OnCollision;
            _body.OnSeparation += body_OnSeparation;
            _sprite = _context.Scene.Add(_parameters.Sprite, SceneDepth.Ninjas);
            _lifetime = _random.NextFloat(_parameters.MinLifetime, _parameters.MaxLifetime);
            _initialized = true;
            _state = State_Spawning;
            _sprite.Play(Animations.Appear, false);
            _context.Audio.Play(_parameters.Spawning.SoundEffect);
            UpdateSprite();
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            _state.PreWorldStepUpdate(this, elapsedSeconds);
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            UpdateSprite();
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _body.Dispose();
            _sprite.Dispose();
            _initialized = false;
        }

        private void UpdateSprite() {
            _sprite.Position = _body.Position * GameConstants.PixelsPerMeter;
            if (Math.Abs(_body.LinearVelocity.X) > 0.1f) {
                _sprite.FlipHorizontally = _body.LinearVelocity.X < 0f;
            }
        }

        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact) {
            Ninja ninja = fixtureB.Body.UserData as Ninja;
            if (ninja != null && !_touchedNinjas.Contains(ninja)) {
                _touchedNinjas.Add(ninja);
            }
            return true;
        }

        private void body_OnSeparation(Fixture fixtureA, Fixture fixtureB) {
            Ninja ninja = fixtureB.Body.UserData as Ninja;
            if (ninja != null) {
                _touchedNinjas.Remove(ninja);
            }
        }

        private bool IsEnemy(Ninja ninja) {
            return !ninja.IsDead && !ninja.IsDisposed && !ninja.IsWithdrawn && _owner.IsEnemy(ninja);
        }

        // Ends the spirit's life when its time is up or its owner is gone; true if it began to fade.
        private bool CheckLifetime(float elapsedSeconds) {
            _lifetime -= elapsedSeconds;
            if (_lifetime <= 0f || _owner.IsDisposed || _owner.IsDead) {
                BeginFading();
                return true;
            }
            return false;
        }

        private void SpawningState_PreWorldStepUpdate(float elapsedSeconds) {
            if (_sprite.IsAnimationFinished())
                FollowOwner();
        }

        private void FollowOwner() {
            _state = State_FollowingOwner;
            _chaseEnemy = null;
            _sprite.Play(Animations.Hover, true);
        }

        private void FollowingOwnerState_PreWorldStepUpdate(float elapsedSeconds) {
            if (CheckLifetime(elapsedSeconds)) {
                return;
            }
            TenguSpiritParameters.FollowingOwnerParameters following = _parameters.FollowingOwner;
            if (!TryBeginChase(_body.Position, following.PersonalWatch, elapsedSeconds)) {
                TryBeginChase(_owner.Position, following.OwnerWatch, elapsedSeconds);
            }
            if (_state != State_FollowingOwner) {
                return;
            }

            Vector2 target = Predict(_owner, following.MaximumPredictionTime, following.MaximumSpeed);
            Vector2 offset = NavigationGraph.GetWrappedOffset(_body.Position, target, _context.LevelTemplate.VerticalWorldWrap);
            float distance = offset.Length();
            Vector2 desiredVelocity = Vector2.Zero;
            if (distance > following.MinimumDistanceFromOwner) {
                float speed = following.MaximumSpeed * Math.Min(1f, (distance - following.MinimumDistanceFromOwner) / following.MinimumDistanceForMaxSpeed);
                desiredVelocity = offset / distance * Math.Min(speed, distance * following.InverseTimeToTarget);
            }
            Steer(desiredVelocity, following.MaximumAcceleration, elapsedSeconds);
        }

        // Watches the enemies within the radius of a point: each second a chase begins with the given probability.
        private bool TryBeginChase(Vector2 centre, TenguSpiritParameters.FollowingOwnerParameters.ProximityWatchParameters watch, float elapsedSeconds) {
            foreach (Ninja ninja in _context.GameEntities.GetEntities<Ninja>()) {
                if (IsEnemy(ninja)
                    && NavigationGraph.GetWrappedOffset(centre, ninja.Position, _context.LevelTemplate.VerticalWorldWrap).Length() <= watch.Radius
                    && _random.NextDouble() < watch.ChaseProbabilityPerSecond * elapsedSeconds) {
                    _chaseEnemy = ninja;
                    _chaseTimeLeft = _random.NextFloat(watch.MinimumChaseDuration, watch.MaximumChaseDuration);
                    _state = State_Chasing;
                    _sprite.Play(Animations.Move, true);
                    _context.Audio.Play(_parameters.Chasing.SoundEffect);
                    return true;
                }
            }
            return false;
        }

        private void ChasingState_PreWorldStepUpdate(float elapsedSeconds) {
            if (CheckLifetime(elapsedSeconds)) {
                return;
            }
            _chaseTimeLeft -= elapsedSeconds;
            if (_chaseTimeLeft <= 0f || !IsEnemy(_chaseEnemy)) {
                FollowOwner();
                return;
            }
            if (_touchedNinjas.Contains(_chaseEnemy)) {
                Attack();
                return;
            }
            TenguSpiritParameters.ChasingParameters chasing = _parameters.Chasing;
            Vector2 target = Predict(_chaseEnemy, chasing.MaximumPredictionTime, chasing.MaximumSpeed);
            Vector2 offset = NavigationGraph.GetWrappedOffset(_body.Position, target, _context.LevelTemplate.VerticalWorldWrap);
            Vector2 desiredVelocity = offset == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(offset) * chasing.MaximumSpeed;
            Steer(desiredVelocity, chasing.MaximumAcceleration, elapsedSeconds);
        }

        private void Attack() {
            _state = State_Attacking;
            _body.LinearVelocity = Vector2.Zero;
            _sprite.FlipHorizontally = _chaseEnemy.Position.X < _body.Position.X;
            _sprite.Play(Animations.Slash, false);
            _context.Audio.Play(_parameters.Attacking.SoundEffect);
            _chaseEnemy.TakeTenguAttack(this);
        }

        private void AttackingState_PreWorldStepUpdate(float elapsedSeconds) {
            if (_sprite.IsAnimationFinished())
                BeginFading();
        }

        private void BeginFading() {
            _state = State_Fading;
            _fadeTimeElapsed = 0f;
            _body.LinearVelocity = Vector2.Zero;
        }

        private void FadingState_PreWorldStepUpdate(float elapsedSeconds) {
            _fadeTimeElapsed += elapsedSeconds;
            float opacity = 1f - _fadeTimeElapsed / _parameters.Fading.Duration;
            _sprite.Color = new Vector4(1f, 1f, 1f, MathHelper.Clamp(opacity, 0f, 1f));
            if (opacity <= 0f) {
                _context.GameEntities.Remove(this);
            }
        }

        // Where the ninja will be by the time the spirit gets there, looking no further ahead than maxPredictionTime.
        private Vector2 Predict(Ninja ninja, float maxPredictionTime, float speed) {
            float distance = NavigationGraph.GetWrappedOffset(_body.Position, ninja.Position, _context.LevelTemplate.VerticalWorldWrap).Length();
            float time = Math.Min(maxPredictionTime, speed > 0f ? distance / speed : 0f);
            return ninja.Position + ninja.Velocity * time;
        }

        // Changes the velocity towards the desired one, no faster than maxAcceleration, turning away from the
        // platforms that the look-ahead rays find near.
        private void Steer(Vector2 desiredVelocity, float maxAcceleration, float elapsedSeconds) {
            TenguSpiritParameters.PlatformNavigationParameters navigation = _parameters.PlatformNavigation;
            Vector2 velocity = _body.LinearVelocity;
            if (velocity.LengthSquared() > 0.01f) {
                float heading = (float)Math.Atan2(velocity.Y, velocity.X);
                Vector2 avoidance = Vector2.Zero;
                float[] angles = { 0f, -navigation.LookAheadFanAngle, navigation.LookAheadFanAngle };
                float[] lengths = { navigation.LookAheadDistance, navigation.LookAheadFanLength, navigation.LookAheadFanLength };
                for (int i = 0; i < angles.Length; ++i) {
                    Vector2 direction = new Vector2((float)Math.Cos(heading + angles[i]), (float)Math.Sin(heading + angles[i]));
                    float fraction;
                    Vector2 normal;
                    if (NavigationGraph.CastRay(_context.World, _body.Position, _body.Position + direction * lengths[i], out fraction, out normal) != null) {
                        avoidance += normal * (navigation.KeepAwayDistance + lengths[i] * (1f - fraction));
                    }
                }
                if (avoidance != Vector2.Zero) {
                    desiredVelocity += avoidance / navigation.KeepAwayDistance * Math.Max(desiredVelocity.Length(), 1f);
                }
            }
            Vector2 change = desiredVelocity - velocity;
            float maxChange = maxAcceleration * elapsedSeconds;
            if (change.Length() > maxChange) {
                change = Vector2.Normalize(change) * maxChange;
            }
            _body.LinearVelocity = velocity + change;
        }

        public Vector2 Velocity {
            get {
                return _body.LinearVelocity;
            }
            set {
                _body.LinearVelocity = value;
            }
        }

        void IWorldWrappingGameEntity.NotifySouthOfBorder(bool verticalWrapEnabled) {
        }

        private static partial class Animations {
            public static readonly StringId Appear;
            public static readonly StringId Hover;
            public static readonly StringId Move;
            public static readonly StringId Slash;

            static Animations() {
                Appear = new StringId("appear");
                Hover = new StringId("hover");
                Move = new StringId("move");
                Slash = new StringId("slash");
            }
        }

        private interface IState {
            void PreWorldStepUpdate(TenguSpirit tengu, float elapsedSeconds);
        }

        private abstract class State : TenguSpirit.IState {
            public abstract void PreWorldStepUpdate(TenguSpirit tengu, float elapsedSeconds);
        }

        private sealed class SpawningState : TenguSpirit.State {
            public override void PreWorldStepUpdate(TenguSpirit tengu, float elapsedSeconds) {
                tengu.SpawningState_PreWorldStepUpdate(elapsedSeconds);
            }
        }

        private sealed class FollowingOwnerState : TenguSpirit.State {
            public override void PreWorldStepUpdate(TenguSpirit tengu, float elapsedSeconds) {
                tengu.FollowingOwnerState_PreWorldStepUpdate(elapsedSeconds);
            }
        }

        private sealed class AttackingState : TenguSpirit.State {
            public override void PreWorldStepUpdate(TenguSpirit tengu, float elapsedSeconds) {
                tengu.AttackingState_PreWorldStepUpdate(elapsedSeconds);
            }
        }

        private sealed class FadingState : TenguSpirit.State {
            public override void PreWorldStepUpdate(TenguSpirit tengu, float elapsedSeconds) {
                tengu.FadingState_PreWorldStepUpdate(elapsedSeconds);
            }
        }

        private sealed class ChasingState : TenguSpirit.State {
            public override void PreWorldStepUpdate(TenguSpirit tengu, float elapsedSeconds) {
                tengu.ChasingState_PreWorldStepUpdate(elapsedSeconds);
            }
        }
    }
}
