/*
 * Runs the campaign boss as a state machine on a FloatingPlatform, with five states: Waiting,
 * Panicking, ThrowingFireballs, BuildingLanterns (entered only through the public BuildLanterns)
 * and AerialFighting. PreWorldStepUpdate counts down _stateTimeLeft and _throwTimeLeft and
 * switches states through the SetState_ methods. Position ties the sprite to the platform's body,
 * so he rides its motion. In the aerial phase his sprite is hidden and a withdrawn Undead Ninja,
 * driven by an AIPlayer and followed by a HolyCheese, takes over; IsDefeated turns true once that
 * ninja is dead and the cheese is at the centre.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities {
    // Campaign only: waits, panics and throws fireballs on his platform, then fights in the air as a ninja.
    internal sealed partial class Cheddarmancer : IGameEntity {
        private static readonly Random _random = new Random();

        private readonly GameContext _context;
        private readonly CheddarmancerTemplate _template;
        private FloatingPlatform _platform;
        private Ninja _ninja;
        private float _runSpeed;
        private bool _endShooting;

        private bool _initialized;
        private bool _active;
        private CheddarmancerParameters _parameters;
        private SpriteInstance _sprite;
        private State _state;
        /// <summary>
        /// _x runs along the platform, and _heightOnPlatform is his offset from the platform body's
        /// y.
        /// </summary>
        private float _x, _heightOnPlatform, _stateTimeLeft, _throwTimeLeft, _dropTimeLeft;
        private AIPlayer _player;
        private HolyCheese _cheese;

        public Cheddarmancer(GameContext context, CheddarmancerTemplate template) {
            _context = context;
            _template = template;
        }

        public bool IsDisposed {
            get {
                return !_initialized;
            }
        }

        public bool IsFighting {
            get {
                return _state is BuildingLanternsState || _state is AerialFightingState;
            }
        }

        public bool IsDefeated {
            get {
                // _cheese exists only from the aerial phase on, so before that the check is false
                // without looking at the ninja.
                return _cheese != null && _ninja.IsDead && _cheese.IsAtCentre;
            }
        }

        private int SpriteDirection { get; set; }

        private T ForDifficulty<T>(T[] difficulties) {
            // Difficulty levels past the end of the array use its last entry. For example, level 2
            // with two entries picks index 1.
            return difficulties[Math.Min(_context.CampaignDifficultyLevel, difficulties.Length - 1)];
        }

        private Vector2 Position {
            get {
                // The y follows the body, so the platform's sway and its final drop move him with
                // it.
                return new Vector2(_x, _platform.Body.Position.Y + _heightOnPlatform);
            }
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _initialized = true;
            // Outside the campaign he counts as initialized but stays inert: nothing is loaded,
            // and every update returns early.
            _active = _context.GameType == GameType.Campaign;
            if (!_active)
                return;
            _parameters = _context.Content.Load<CheddarmancerParameters>("gameparameters#parameters\\cheddarmancer");
            var ninjaParameters = _context.Content.Load<NinjaParameters>("gameparameters#" + Ninja.ParametersAssetName);
            _platform = gameEntityManager.GetEntities<FloatingPlatform>().ElementAt(_template.Platform.Index);
            _x = _template.Platform.StartX;
            // Measured once. For example, an altitude of 4 with the body at 5 gives −1.
            _heightOnPlatform = _template.Platform.Altitude - _platform.Body.Position.Y;
            SpriteDirection = 1;
            _sprite = _context.Scene.Add(_parameters.Sprite, SceneDepth.Ninjas);
            var volume = ninjaParameters.CollisionVolume;
            // The lantern count comes from the ninja's collision mass (width × height × density)
            // and the maximum number of attached lanterns.
            int lanternCount = AIPlayer.GetUsefulLanternCount(_context, volume.Width * volume.Height * volume.Density, ninjaParameters.AttachedLanterns.MaxAttached);
            // Uses the last character in the character list.
            _ninja = new Ninja(_context, ninjaParameters.Characters.Length - 1, (int)Team.Undead, lanternCount, Position);
            gameEntityManager.Add(_ninja);
            // He stays withdrawn until SetState_AerialFighting respawns him, so FindTarget and
            // TenguSpirit.IsEnemy skip him until then.
            _ninja.Withdraw();
            _state = new WaitingState();
            Play(_parameters.Waiting.Animation, true);
            _stateTimeLeft = _parameters.Waiting.Duration;
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            if (!_active)
                return;
            // Paces between StartX and EndX. On crossing an end he is clamped back and turns
            // round; for example, with StartX 2, an _x of 1.9 becomes 2 and the speed flips sign.
            if (_state is PanickingState) {
                _x += _runSpeed * elapsedSeconds;
                if (_x < _template.Platform.StartX || _x > _template.Platform.EndX) {
                    _x = MathHelper.Clamp(_x, _template.Platform.StartX, _template.Platform.EndX);
                    _runSpeed = -_runSpeed;
                }
                SpriteDirection = Math.Sign(_runSpeed);
                // When the panic timer runs out he tries a throw. A failed attempt rolls a new
                // panic duration.
                if ((_stateTimeLeft -= elapsedSeconds) <= 0f)
                    PanickingState_TryThrowFireball();
            } else if (_state is ThrowingFireballsState) {
                // Once _endShooting is set there are no more throws, and the state waits for the
                // last throw animation to finish.
                if (!_endShooting) {
                    _throwTimeLeft -= elapsedSeconds;
                    if ((_stateTimeLeft -= elapsedSeconds) <= 0f)
                        _endShooting = true;
                    else if (_throwTimeLeft <= 0f) {
                        // A throw resets the delay and returns, so that frame skips the
                        // end-of-shooting check.
                        _throwTimeLeft = ForDifficulty(_parameters.ThrowingFireballs.Difficulties).DelayBetweenThrows;
                        ThrowingFireballsState_TryThrowFireball();
                        return;
                    }
                }
                ThrowingFireballsState_PreWorldStepUpdate(elapsedSeconds);
            } else if (_state is AerialFightingState)
                AerialFightingState_PreWorldStepUpdate(elapsedSeconds);
            else if ((_stateTimeLeft -= elapsedSeconds) <= 0f) {
                // Only the Waiting and BuildingLanterns states reach this timer branch. Waiting
                // leads to panic, and BuildingLanterns leads to the aerial fight.
                if (_state is WaitingState)
                    SetState_Panicking();
                else
                    SetState_AerialFighting();
            }
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            // After the platform entity is removed in the aerial phase, the sprite (already
            // hidden) is no longer moved.
            if (!_active || _platform.IsDisposed)
                return;
            // Converts world meters to scene pixels.
            _sprite.Position = Position * GameConstants.PixelsPerMeter;
            _sprite.FlipHorizontally = SpriteDirection < 0;
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            _sprite?.Dispose();
            _player?.Dispose();
            _initialized = false;
        }

        private void Play(string animation, bool loop) {
            _sprite.Play(new StringId(animation), loop);
        }

        private void SetState_Panicking() {
            _state = new PanickingState();
            Play(_parameters.Panicking.Animation, true);
            // He keeps the facing of his last throw, so −1 makes him run left first.
            _runSpeed = _parameters.Panicking.RunSpeed * SpriteDirection;
            PanickingState_Panic();
        }

        private void PanickingState_Panic() {
            var difficulty = ForDifficulty(_parameters.Panicking.Difficulties);
            _stateTimeLeft = _random.NextFloat(difficulty.MinDuration, difficulty.MaxDuration);
        }

        private void PanickingState_TryThrowFireball() {
            // A successful throw starts a shooting spell. A failed one keeps him panicking for
            // another random spell.
            if (TryThrowFireball()) {
                SetState_ThrowingFireballs();
                return;
            }

            PanickingState_Panic();
        }

        private void SetState_ThrowingFireballs() {
            var difficulty = ForDifficulty(_parameters.ThrowingFireballs.Difficulties);
            _state = new ThrowingFireballsState();
            _endShooting = false;
            _stateTimeLeft = _random.NextFloat(difficulty.MinDuration, difficulty.MaxDuration);
            _throwTimeLeft = difficulty.DelayBetweenThrows;
        }

        private void ThrowingFireballsState_PreWorldStepUpdate(float elapsedSeconds) {
            // The state ends only when shooting is over and the last throw animation has played
            // out.
            if (_endShooting && _sprite.IsAnimationFinished())
                SetState_Panicking();
        }

        private void ThrowingFireballsState_TryThrowFireball() {
            // Losing the target, or the throw angle, mid-volley sends him straight back to
            // panicking.
            if (!TryThrowFireball())
                SetState_Panicking();
        }

        private Ninja FindTarget(Vector2 from) {
            // Picks the nearest living, non-withdrawn enemy of his ninja by straight-line
            // distance, ignoring world wrap, or null if there is none.
            return _context.GameEntities.GetEntities<Ninja>().Where(ninja => !ninja.IsDead && !ninja.IsWithdrawn && _ninja.IsEnemy(ninja))
                .OrderBy(ninja => Vector2.Distance(from, ninja.Position)).FirstOrDefault();
        }

        private void Throw(Vector2 from, Vector2 direction) {
            _context.Audio.Play(_parameters.ThrowingFireballs.SoundEffect);
            // The fireball spawns SpawnDistance ahead along the direction, so it starts clear of
            // the thrower. It belongs to his ninja.
            _context.GameEntities.Add(new Fireball(_context, _ninja, from + direction * _parameters.ThrowingFireballs.SpawnDistance, direction));
        }

        private bool TryThrowFireball() {
            var throwing = _parameters.ThrowingFireballs;
            Ninja target = FindTarget(Position);
            if (target == null)
                return false;
            Vector2 offset = target.Position - Position;
            // y grows downward, so −offset.Y is the height above him, and taking |offset.X| folds
            // left and right into one angle. Example: a target 3 m to the right and 3 m above
            // gives an offset of (3, −3) and an elevation of π/4.
            float elevation = (float)Math.Atan2(-offset.Y, Math.Abs(offset.X));
            // Targets too low, including any below him, get no throw.
            if (elevation < throwing.MinThrowAngle)
                return false;
            SpriteDirection = offset.X < 0f ? -1 : 1;
            // Throws at or above EndDiagonalAngle use the vertical animation; the others use the
            // diagonal one.
            Play(elevation >= throwing.EndDiagonalAngle ? throwing.VerticalThrowAnimation : throwing.DiagonalThrowAnimation, false);
            float angle = elevation + _random.NextFloat(-throwing.MaxAngleDeviation, throwing.MaxAngleDeviation);
            // The x part is mirrored by SpriteDirection and the y part negated, so the fireball
            // heads upward.
            Throw(Position, new Vector2((float)Math.Cos(angle) * SpriteDirection, -(float)Math.Sin(angle)));
            return true;
        }

        public void BuildLanterns() {
            var building = _parameters.BuildingLanterns;
            _state = new BuildingLanternsState();
            Play(building.Animation, true);
            _stateTimeLeft = building.BuildDuration;
            // The platform sways while he builds; SetState_AerialFighting turns the sway off.
            _platform.OscillationFrequency = building.PlatformOscillation.Frequency;
            _platform.OscillationMaxDeviation = building.PlatformOscillation.MaximumDeviation;
            _platform.Oscillate = true;
        }

        private void SetState_AerialFighting() {
            var aerial = _parameters.AerialFighting;
            _state = new AerialFightingState();
            // From here on his sprite is hidden and the ninja stands in for him.
            _sprite.Visible = false;
            _platform.Oscillate = false;
            // The platform's drop timer comes from the BuildingLanterns parameters.
            _dropTimeLeft = _parameters.BuildingLanterns.DropDuration;
            _ninja.Respawn(new Vector2(_random.NextFloat(aerial.MinSpawnPositionX, aerial.MaxSpawnPositionX), aerial.SpawnAltitude));
            // This AIPlayer is updated from AerialFightingState_PreWorldStepUpdate and disposed in
            // Dispose.
            _player = new AIPlayer(_context, _ninja, 1f);
            _cheese = new HolyCheese(_context, _ninja.Position) { Target = _ninja };
            _context.GameEntities.Add(_cheese);
            // A TenguSpirit is added only on difficulty levels whose entry asks for one.
            if (ForDifficulty(aerial.Difficulties).TenguSpirit)
                _context.GameEntities.Add(new TenguSpirit(_context, _ninja));
            _throwTimeLeft = aerial.DelayBeforeFirstFireball;
        }

        private void AerialFightingState_PreWorldStepUpdate(float elapsedSeconds) {
            if (_dropTimeLeft > 0f) {
                // Positive y is down, so the platform sinks at DropSpeed until the timer ends and
                // the platform is removed.
                _platform.Body.Position += new Vector2(0f, _parameters.BuildingLanterns.DropSpeed * elapsedSeconds);
                if ((_dropTimeLeft -= elapsedSeconds) <= 0f)
                    _context.GameEntities.Remove(_platform);
            }
            // While his ninja is dead or gone, neither the AI nor the fireballs run, though the
            // platform keeps dropping.
            if (_ninja.IsDead || _ninja.IsDisposed)
                return;
            _player.PreWorldStepUpdate(elapsedSeconds);
            if ((_throwTimeLeft -= elapsedSeconds) > 0f)
                return;
            var difficulty = ForDifficulty(_parameters.AerialFighting.Difficulties);
            // A new random delay is drawn before looking for a target, so a frame with no target
            // still waits a full delay.
            _throwTimeLeft = _random.NextFloat(difficulty.MinDelayBetweenFireballs, difficulty.MaxDelayBetweenFireballs);
            Ninja target = FindTarget(_ninja.Position);
            // Unlike FindTarget's distance, this offset is wrap-aware, so the fireball takes the
            // short way across the world edge.
            Vector2 direction = target == null ? Vector2.Zero : NavigationGraph.GetWrappedOffset(_ninja.Position, target.Position, _context.LevelTemplate.VerticalWorldWrap);
            // A zero offset cannot be normalized, so no fireball is thrown in that case.
            if (direction != Vector2.Zero)
                Throw(_ninja.Position, Vector2.Normalize(direction));
        }

        private abstract class State {
        }

        private sealed class WaitingState : State {
        }

        private sealed class PanickingState : State {
        }

        private sealed class BuildingLanternsState : State {
        }

        private sealed class ThrowingFireballsState : State {
        }

        private class AerialFightingState : State {
        }
    }
}
