using System;
using Microsoft.Xna.Framework;
using NinjaCrash.Game;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.GameEntities {
    // The boss of his level (campaign only; elsewhere he does nothing). On his platform he waits, panics (running to
    // and fro) and throws fireballs at the ninjas he can aim at; when the campaign match tells him his army is beaten he
    // builds lanterns while his platform shakes, the platform drops away and he takes to the air as a ninja with the
    // holy cheese in tow, throwing fireballs (and, on some difficulties, with a tengu spirit). Once his ninja dies and
    // the cheese is back at the centre, he is defeated.
    internal sealed partial class Cheddarmancer : IGameEntity {
        private const string ParametersAssetName = "parameters\\cheddarmancer";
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
        private float _x;
        private float _heightOnPlatform;
        private float _stateTimeLeft;
        private float _throwTimeLeft;
        private float _dropTimeLeft;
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

        // True once he has begun building lanterns: from then on the fight is in the air.
        public bool IsFighting {
            get {
                return _state is BuildingLanternsState || _state is AerialFightingState;
            }
        }

        public bool IsDefeated {
            get {
                return _cheese != null && _ninja.IsDead && _cheese.IsAtCentre;
            }
        }

        private int SpriteDirection { get; set; }

        private int Difficulty {
            get {
                return _context.CampaignDifficultyLevel;
            }
        }

        private static T ForDifficulty<T>(T[] difficulties, int difficulty) {
            return difficulties[Math.Min(difficulty, difficulties.Length - 1)];
        }

        private Vector2 Position {
            get {
                return new Vector2(_x, _platform.Body.Position.Y + _heightOnPlatform);
            }
        }

        void IGameEntity.Initialize(GameEntityManager gameEntityManager) {
            _initialized = true;
            _active = _context.GameType == GameType.Campaign;
            if (!_active)
                return;
            _parameters = _context.Content.Load<CheddarmancerParameters>("gameparameters#" + ParametersAssetName);
            NinjaParameters ninjaParameters = _context.Content.Load<NinjaParameters>("gameparameters#" + Ninja.ParametersAssetName);
            int index = 0;
            foreach (FloatingPlatform platform in gameEntityManager.GetEntities<FloatingPlatform>()) {
                if (index++ == _template.Platform.Index)
                    _platform = platform;
            }
            _x = _template.Platform.StartX;
            _heightOnPlatform = _template.Platform.Altitude - _platform.Body.Position.Y;
            SpriteDirection = 1;
            _sprite = _context.Scene.Add(_parameters.Sprite, SceneDepth.Ninjas);
            NinjaParameters.CollisionVolumeParameters volume = ninjaParameters.CollisionVolume;
            int lanternCount = AIPlayer.GetUsefulLanternCount(_context, volume.Width * volume.Height * volume.Density, ninjaParameters.AttachedLanterns.MaxAttached);
            _ninja = new Ninja(_context, ninjaParameters.Characters.Length - 1, (int)Team.Undead, lanternCount, Position);
            gameEntityManager.Add(_ninja);
            _ninja.Withdraw();
            SetState_Waiting();
        }

        void IGameEntity.PreWorldStepUpdate(float elapsedSeconds) {
            if (_active)
                _state.PreWorldStepUpdate(this, elapsedSeconds);
        }

        void IGameEntity.PostWorldStepUpdate(float elapsedSeconds) {
            if (_active && _player != null)
                _player.PostWorldStepUpdate(elapsedSeconds);
        }

        void IGameEntity.PreSceneDrawUpdate(float elapsedSeconds) {
            if (!_active || _platform.IsDisposed)
                return;
            _sprite.Position = Position * GameConstants.PixelsPerMeter;
            _sprite.FlipHorizontally = SpriteDirection < 0;
        }

        void IGameEntity.Dispose(GameEntityManager gameEntityManager) {
            if (_active) {
                _sprite.Dispose();
                if (_player != null)
                    _player.Dispose();
            }
            _initialized = false;
        }

        private void Play(string animation, bool loop) {
            _sprite.Play(new StringId(animation), loop);
        }

        private void SetState_Waiting() {
            _state = new WaitingState();
            Play(_parameters.Waiting.Animation, true);
            _stateTimeLeft = _parameters.Waiting.Duration;
        }

        private void WaitingState_PreWorldStepUpdate(float elapsedSeconds) {
            _stateTimeLeft -= elapsedSeconds;
            if (_stateTimeLeft <= 0f)
                SetState_Panicking();
        }

        private void SetState_Panicking() {
            _state = new PanickingState();
            Play(_parameters.Panicking.Animation, true);
            _runSpeed = _parameters.Panicking.RunSpeed * SpriteDirection;
            PanickingState_Panic();
        }

        // Keeps running for another while before he looks for someone to throw at.
        private void PanickingState_Panic() {
            CheddarmancerParameters.PanickingParameters.DifficultyParameters difficulty = ForDifficulty(_parameters.Panicking.Difficulties, Difficulty);
            _stateTimeLeft = _random.NextFloat(difficulty.MinDuration, difficulty.MaxDuration);
        }

        private void PanickingState_PreWorldStepUpdate(float elapsedSeconds) {
            _x += _runSpeed * elapsedSeconds;
            if ((_x <= _template.Platform.StartX && _runSpeed < 0f) || (_x >= _template.Platform.EndX && _runSpeed > 0f)) {
                _x = MathHelper.Clamp(_x, _template.Platform.StartX, _template.Platform.EndX);
                _runSpeed = -_runSpeed;
            }
            SpriteDirection = Math.Sign(_runSpeed);
            _stateTimeLeft -= elapsedSeconds;
            if (_stateTimeLeft <= 0f)
                PanickingState_TryThrowFireball();
        }

        private void PanickingState_TryThrowFireball() {
            if (TryThrowFireball()) {
                SetState_ThrowingFireballs();
                return;
            }

            PanickingState_Panic();
        }

        private void SetState_ThrowingFireballs() {
            CheddarmancerParameters.ThrowingFireballsParameters.DifficultyParameters difficulty = ForDifficulty(_parameters.ThrowingFireballs.Difficulties, Difficulty);
            _state = new ThrowingFireballsState();
            _endShooting = false;
            _stateTimeLeft = _random.NextFloat(difficulty.MinDuration, difficulty.MaxDuration);
            _throwTimeLeft = difficulty.DelayBetweenThrows;
        }

        private void ThrowingFireballsState_Update(float elapsedSeconds) {
            if (!_endShooting) {
                _stateTimeLeft -= elapsedSeconds;
                _throwTimeLeft -= elapsedSeconds;
                if (_stateTimeLeft <= 0f) {
                    _endShooting = true;
                } else if (_throwTimeLeft <= 0f) {
                    _throwTimeLeft = ForDifficulty(_parameters.ThrowingFireballs.Difficulties, Difficulty).DelayBetweenThrows;
                    ThrowingFireballsState_TryThrowFireball();
                    return;
                }
            }
            ThrowingFireballsState_PreWorldStepUpdate(elapsedSeconds);
        }

        private void ThrowingFireballsState_PreWorldStepUpdate(float elapsedSeconds) {
            if (_endShooting && _sprite.IsAnimationFinished())
                SetState_Panicking();
        }

        private void ThrowingFireballsState_TryThrowFireball() {
            if (!TryThrowFireball())
                SetState_Panicking();
        }

        private Ninja FindTarget(Vector2 from) {
            Ninja nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (Ninja ninja in _context.GameEntities.GetEntities<Ninja>()) {
                if (ninja.IsDead || ninja.IsWithdrawn || !_ninja.IsEnemy(ninja))
                    continue;
                float distance = Vector2.Distance(from, ninja.Position);
                if (distance < nearestDistance) {
                    nearest = ninja;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }

        // Throws at the nearest enemy if it is high enough above him (MinThrowAngle up from the horizontal), a little
        // off by up to MaxAngleDeviation; a steep throw uses the vertical animation, a lower one the diagonal.
        private bool TryThrowFireball() {
            CheddarmancerParameters.ThrowingFireballsParameters throwing = _parameters.ThrowingFireballs;
            Vector2 position = Position;
            Ninja target = FindTarget(position);
            if (target == null)
                return false;
            Vector2 offset = target.Position - position;
            float elevation = (float)Math.Atan2(-offset.Y, Math.Abs(offset.X));
            if (elevation < throwing.MinThrowAngle)
                return false;
            int side = offset.X < 0f ? -1 : 1;
            SpriteDirection = side;
            Play(elevation >= throwing.EndDiagonalAngle ? throwing.VerticalThrowAnimation : throwing.DiagonalThrowAnimation, false);
            _context.Audio.Play(throwing.SoundEffect);
            float angle = elevation + _random.NextFloat(-throwing.MaxAngleDeviation, throwing.MaxAngleDeviation);
            Vector2 direction = new Vector2((float)Math.Cos(angle) * side, -(float)Math.Sin(angle));
            _context.GameEntities.Add(new Fireball(_context, _ninja, position + direction * throwing.SpawnDistance, direction));
            return true;
        }

        // Called by the campaign match once his army is beaten.
        public void BuildLanterns() {
            CheddarmancerParameters.BuildingLanternsParameters building = _parameters.BuildingLanterns;
            _state = new BuildingLanternsState();
            Play(building.Animation, true);
            _stateTimeLeft = building.BuildDuration;
            _platform.OscillationFrequency = building.PlatformOscillation.Frequency;
            _platform.OscillationMaxDeviation = building.PlatformOscillation.MaximumDeviation;
            _platform.Oscillate = true;
        }

        private void BuildingLanternsState_PreWorldStepUpdate(float elapsedSeconds) {
            _stateTimeLeft -= elapsedSeconds;
            if (_stateTimeLeft <= 0f)
                SetState_AerialFighting();
        }

        // His platform drops away, and he appears in the air as a ninja with the cheese in tow.
        private void SetState_AerialFighting() {
            CheddarmancerParameters.AerialFightingParameters aerial = _parameters.AerialFighting;
            _state = new AerialFightingState();
            _sprite.Visible = false;
            _platform.Oscillate = false;
            _dropTimeLeft = _parameters.BuildingLanterns.DropDuration;
            _ninja.Respawn(new Vector2(_random.NextFloat(aerial.MinSpawnPositionX, aerial.MaxSpawnPositionX), aerial.SpawnAltitude));
            _player = new AIPlayer(_context, _ninja, 1f);
            _cheese = new HolyCheese(_context, _ninja.Position);
            _cheese.Target = _ninja;
            _context.GameEntities.Add(_cheese);
            if (ForDifficulty(aerial.Difficulties, Difficulty).TenguSpirit)
                _context.GameEntities.Add(new TenguSpirit(_context, _ninja));
            _throwTimeLeft = aerial.DelayBeforeFirstFireball;
        }

        private void AerialFightingState_PreWorldStepUpdate(float elapsedSeconds) {
            if (_dropTimeLeft > 0f) {
                _dropTimeLeft -= elapsedSeconds;
                _platform.Body.Position += new Vector2(0f, _parameters.BuildingLanterns.DropSpeed * elapsedSeconds);
                if (_dropTimeLeft <= 0f)
                    _context.GameEntities.Remove(_platform);
            }
            if (_ninja.IsDead || _ninja.IsDisposed)
                return;
            _player.PreWorldStepUpdate(elapsedSeconds);
            _throwTimeLeft -= elapsedSeconds;
            if (_throwTimeLeft > 0f)
                return;
            CheddarmancerParameters.AerialFightingParameters.DifficultyParameters difficulty = ForDifficulty(_parameters.AerialFighting.Difficulties, Difficulty);
            _throwTimeLeft = _random.NextFloat(difficulty.MinDelayBetweenFireballs, difficulty.MaxDelayBetweenFireballs);
            Ninja target = FindTarget(_ninja.Position);
            if (target == null)
                return;
            Vector2 direction = NavigationGraph.GetWrappedOffset(_ninja.Position, target.Position, _context.LevelTemplate.VerticalWorldWrap);
            if (direction == Vector2.Zero)
                return;
            direction.Normalize();
            _context.Audio.Play(_parameters.ThrowingFireballs.SoundEffect);
            _context.GameEntities.Add(new Fireball(_context, _ninja, _ninja.Position + direction * _parameters.ThrowingFireballs.SpawnDistance, direction));
        }

        private abstract class State {
            public abstract void PreWorldStepUpdate(Cheddarmancer cheddarmancer, float elapsedSeconds);
        }

        private sealed class WaitingState : Cheddarmancer.State {
            public override void PreWorldStepUpdate(Cheddarmancer cheddarmancer, float elapsedSeconds) {
                cheddarmancer.WaitingState_PreWorldStepUpdate(elapsedSeconds);
            }
        }

        private sealed class PanickingState : Cheddarmancer.State {
            public override void PreWorldStepUpdate(Cheddarmancer cheddarmancer, float elapsedSeconds) {
                cheddarmancer.PanickingState_PreWorldStepUpdate(elapsedSeconds);
            }
        }

        private sealed class BuildingLanternsState : Cheddarmancer.State {
            public override void PreWorldStepUpdate(Cheddarmancer cheddarmancer, float elapsedSeconds) {
                cheddarmancer.BuildingLanternsState_PreWorldStepUpdate(elapsedSeconds);
            }
        }

        private sealed class ThrowingFireballsState : Cheddarmancer.State {
            public override void PreWorldStepUpdate(Cheddarmancer cheddarmancer, float elapsedSeconds) {
                cheddarmancer.ThrowingFireballsState_Update(elapsedSeconds);
            }
        }

        private class AerialFightingState : Cheddarmancer.State {
            public override void PreWorldStepUpdate(Cheddarmancer cheddarmancer, float elapsedSeconds) {
                cheddarmancer.AerialFightingState_PreWorldStepUpdate(elapsedSeconds);
            }
        }
    }
}
