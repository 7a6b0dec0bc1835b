/*
 * A summoned spirit that follows its owner, sometimes chases a nearby enemy, slashes it on
 * contact, and then fades away. PreWorldStepUpdate dispatches on the state object. Spawning plays
 * the appear animation. FollowingOwner and Chasing steer the body through Steer, with a velocity
 * aimed at a predicted target. Attacking waits for the slash animation, and Fading lowers the
 * opacity before removing the entity. The collision and separation handlers keep _touchedNinjas
 * current, and Chasing reads it to decide when the enemy is reached. Distances use
 * NavigationGraph's wrapped offset, so the spirit takes the short way across world edges.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Set when a chase starts, and checked with IsEnemy on every chase frame.
        /// </summary>
        private Ninja _chaseEnemy;
        private float _fadeTimeElapsed;

        private static readonly Random _random = new Random();
        private readonly Vector2 _spawnPosition;
        /// <summary>
        /// The ninjas overlapping the body right now, with no duplicates.
        /// </summary>
        private readonly List<Ninja> _touchedNinjas = new List<Ninja>();
        private TenguSpiritParameters _parameters;
        private FarseerPhysics.Dynamics.Body _body;
        private SpriteInstance _sprite;
        private State _state;
        /// <summary>
        /// _lifetime counts down only while the spirit is following or chasing.
        /// </summary>
        private float _lifetime, _chaseTimeLeft;

        private bool _initialized;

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
            _body.OnCollision += (fixture, other, contact) => {
                if (other.Body.UserData is Ninja ninja && !_touchedNinjas.Contains(ninja))
                    _touchedNinjas.Add(ninja);
                return true;
            };
            // Separating from a non-ninja removes null, which matches nothing in the list.
            _body.OnSeparation += (fixture, other) => _touchedNinjas.Remove(other.Body.UserData as Ninja);
            _sprite = _context.Scene.Add(_parameters.Sprite, SceneDepth.Ninjas);
            // Drawn once, at spawn.
            _lifetime = _random.NextFloat(_parameters.MinLifetime, _parameters.MaxLifetime);
            _initialized = true;
            _state = new SpawningState();
            // Played once; when it ends, the spirit moves to FollowingOwner.
            _sprite.Play(Animations.Appear, false);
            // After the sound, a zero-time PreSceneDrawUpdate places the sprite at the body before
            // the first draw.
            _context.Audio.Play(_parameters.Spawning.SoundEffect);
            ((IGameEntity)this).PreSceneDrawUpdate(0f);
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            // Spawning, Attacking and Fading are checked first. Lifetime, the owner's death and
            // the owner's disposal therefore end only the Following and Chasing states.
            if (_state is SpawningState)
                SpawningState_PreWorldStepUpdate(elapsedSeconds);
            else if (_state is AttackingState)
                AttackingState_PreWorldStepUpdate(elapsedSeconds);
            else if (_state is FadingState) {
                _fadeTimeElapsed += elapsedSeconds;
                // Example: a 0.5 s fade at 0.2 s gives an opacity of 0.6. The entity is removed
                // once the opacity reaches 0.
                float opacity = 1f - _fadeTimeElapsed / _parameters.Fading.Duration;
                _sprite.Color = new Vector4(1f, 1f, 1f, MathHelper.Clamp(opacity, 0f, 1f));
                if (opacity <= 0f)
                    _context.GameEntities.Remove(this);
            } else if ((_lifetime -= elapsedSeconds) <= 0f || _owner.IsDisposed || _owner.IsDead)
                BeginFading();
            else if (_state is FollowingOwnerState)
                FollowingOwnerState_PreWorldStepUpdate(elapsedSeconds);
            else
                ChasingState_PreWorldStepUpdate(elapsedSeconds);
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            _sprite.Position = _body.Position * GameConstants.PixelsPerMeter;
            // Below 0.1 m/s sideways the facing is kept, so the sprite does not flip back and
            // forth while nearly still.
            if (Math.Abs(_body.LinearVelocity.X) > 0.1f)
                _sprite.FlipHorizontally = _body.LinearVelocity.X < 0f;
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _body.Dispose();
            _sprite.Dispose();
            _initialized = false;
        }

        private bool IsEnemy(Ninja ninja) {
            // Dead, disposed or withdrawn ninjas are never targets.
            return !ninja.IsDead && !ninja.IsDisposed && !ninja.IsWithdrawn && _owner.IsEnemy(ninja);
        }

        private Vector2 GetOffset(Vector2 to) {
            return NavigationGraph.GetWrappedOffset(_body.Position, to, _context.LevelTemplate.VerticalWorldWrap);
        }

        private void SpawningState_PreWorldStepUpdate(float elapsedSeconds) {
            if (_sprite.IsAnimationFinished())
                FollowOwner();
        }

        private void FollowOwner() {
            _state = new FollowingOwnerState();
            _sprite.Play(Animations.Hover, true);
        }

        private void FollowingOwnerState_PreWorldStepUpdate(float elapsedSeconds) {
            var following = _parameters.FollowingOwner;
            // Pass 0 watches the area around the spirit and pass 1 the area around the owner, each
            // with its own radius and chase odds.
            for (int i = 0; i < 2; i++) {
                var watch = i == 0 ? following.PersonalWatch : following.OwnerWatch;
                Vector2 centre = i == 0 ? _body.Position : _owner.Position;
                foreach (Ninja ninja in _context.GameEntities.GetEntities<Ninja>()) {
                    // The chance per second is scaled by the frame time. For example, 0.6 per
                    // second at 1/60 s is 0.01 per frame for each enemy in range, and the first
                    // success starts the chase.
                    if (IsEnemy(ninja) && NavigationGraph.GetWrappedOffset(centre, ninja.Position, _context.LevelTemplate.VerticalWorldWrap).Length() <= watch.Radius
                        && _random.NextDouble() < watch.ChaseProbabilityPerSecond * elapsedSeconds) {
                        _chaseEnemy = ninja;
                        _chaseTimeLeft = _random.NextFloat(watch.MinimumChaseDuration, watch.MaximumChaseDuration);
                        _state = new ChasingState();
                        _sprite.Play(Animations.Move, true);
                        _context.Audio.Play(_parameters.Chasing.SoundEffect);
                        return;
                    }
                }
            }
            // Aims at the owner's predicted position.
            Vector2 offset = GetOffset(Predict(_owner, following.MaximumPredictionTime, following.MaximumSpeed));
            float distance = offset.Length();
            Vector2 velocity = Vector2.Zero;
            // Inside MinimumDistanceFromOwner the desired velocity is zero, so Steer brakes.
            if (distance > following.MinimumDistanceFromOwner) {
                // Speed rises linearly beyond the minimum distance. For example, a minimum of 1, a
                // ramp of 2, a maximum speed of 4 and a distance of 2 give 4 × 0.5 = 2.
                float speed = following.MaximumSpeed * Math.Min(1f, (distance - following.MinimumDistanceFromOwner) / following.MinimumDistanceForMaxSpeed);
                // Speed is also capped at distance × InverseTimeToTarget, which slows the approach
                // near the target.
                velocity = offset / distance * Math.Min(speed, distance * following.InverseTimeToTarget);
            }
            Steer(velocity, following.MaximumAcceleration, elapsedSeconds);
        }

        private void ChasingState_PreWorldStepUpdate(float elapsedSeconds) {
            var chasing = _parameters.Chasing;
            // A chase ends when its timer runs out, or when the enemy dies, is disposed or is
            // withdrawn.
            if ((_chaseTimeLeft -= elapsedSeconds) <= 0f || !IsEnemy(_chaseEnemy))
                FollowOwner();
            else if (_touchedNinjas.Contains(_chaseEnemy)) {
                // Contact is read from _touchedNinjas, which the collision handler fills during
                // the world step.
                _state = new AttackingState();
                _body.LinearVelocity = Vector2.Zero;
                _sprite.FlipHorizontally = _chaseEnemy.Position.X < _body.Position.X;
                _sprite.Play(Animations.Slash, false);
                _context.Audio.Play(_parameters.Attacking.SoundEffect);
                // The spirit stops and faces the enemy before calling TakeTenguAttack.
                _chaseEnemy.TakeTenguAttack(this);
            } else {
                Vector2 offset = GetOffset(Predict(_chaseEnemy, chasing.MaximumPredictionTime, chasing.MaximumSpeed));
                // Heads toward the predicted point at full chase speed. A zero offset gives a zero
                // desired velocity.
                Steer(offset == Vector2.Zero ? offset : Vector2.Normalize(offset) * chasing.MaximumSpeed, chasing.MaximumAcceleration, elapsedSeconds);
            }
        }

        private void AttackingState_PreWorldStepUpdate(float elapsedSeconds) {
            if (_sprite.IsAnimationFinished())
                BeginFading();
        }

        private void BeginFading() {
            _state = new FadingState();
            _body.LinearVelocity = Vector2.Zero;
        }

        private Vector2 Predict(Ninja ninja, float maxPredictionTime, float speed) {
            // Leads the target by its velocity times the time needed to cover the wrapped distance
            // at the given speed, up to the cap. For example, a distance of 6 at speed 3 is 2 s,
            // unless the cap is smaller.
            return ninja.Position + ninja.Velocity * Math.Min(maxPredictionTime, GetOffset(ninja.Position).Length() / speed);
        }

        private void Steer(Vector2 desiredVelocity, float maxAcceleration, float elapsedSeconds) {
            var navigation = _parameters.PlatformNavigation;
            Vector2 velocity = _body.LinearVelocity;
            // Avoidance needs a heading, so it is skipped below 0.1 m/s (0.01 squared).
            if (velocity.LengthSquared() > 0.01f) {
                float heading = (float)Math.Atan2(velocity.Y, velocity.X);
                Vector2 avoidance = Vector2.Zero;
                for (int i = -1; i <= 1; ++i) {
                    // Casts three rays: one straight ahead at LookAheadDistance, and one on each
                    // side at ±LookAheadFanAngle with LookAheadFanLength.
                    float angle = heading + i * navigation.LookAheadFanAngle, length = i == 0 ? navigation.LookAheadDistance : navigation.LookAheadFanLength;
                    // Each hit pushes along the surface normal, harder the nearer the hit is. For
                    // example, a hit at fraction 0.25 on a 2 m ray adds KeepAwayDistance + 1.5.
                    if (NavigationGraph.CastRay(_context.World, _body.Position, _body.Position + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * length, out float fraction, out Vector2 normal) != null)
                        avoidance += normal * (navigation.KeepAwayDistance + length * (1f - fraction));
                }
                // Avoidance is scaled by the desired speed, with a minimum of 1, so it stays
                // comparable to the steering goal.
                desiredVelocity += avoidance / navigation.KeepAwayDistance * Math.Max(desiredVelocity.Length(), 1f);
            }
            Vector2 change = desiredVelocity - velocity;
            float maxChange = maxAcceleration * elapsedSeconds;
            // The velocity changes by at most maxAcceleration × elapsed time. For example, 10 m/s²
            // at 0.02 s allows 0.2 m/s per frame.
            _body.LinearVelocity = velocity + (change.Length() > maxChange ? Vector2.Normalize(change) * maxChange : change);
        }

        public Vector2 Velocity {
            get {
                return _body.LinearVelocity;
            }
            set {
                _body.LinearVelocity = value;
            }
        }

        /// <summary>
        /// World wrapping leaves the spirit untouched when it passes the south border.
        /// </summary>
        void IWorldWrappingGameEntity.NotifySouthOfBorder(bool verticalWrapEnabled) {
        }

        private static partial class Animations {
            public static readonly StringId Appear, Hover, Move, Slash;

            static Animations() {
                Appear = new StringId("appear");
                Hover = new StringId("hover");
                Move = new StringId("move");
                Slash = new StringId("slash");
            }
        }

        private interface IState {
        }

        private abstract class State : IState {
        }

        private sealed class SpawningState : State {
        }

        private sealed class FollowingOwnerState : State {
        }

        private sealed class AttackingState : State {
        }

        private sealed class FadingState : State {
        }

        private sealed class ChasingState : State {
        }
    }
}
