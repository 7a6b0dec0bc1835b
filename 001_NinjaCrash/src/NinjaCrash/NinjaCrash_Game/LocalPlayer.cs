using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game
{
    internal sealed class LocalPlayer : Player
    {
        public override Ninja Ninja { get { return base.Ninja; } }

        public const string ParametersAssetName = "gameparameters#parameters\\localplayer";
        private readonly PlayerIndex _playerIndex;
        private readonly GamePadInputSource _input;
        private readonly ControllerVibration _vibration;
        private Ninja _subscribedNinja;

        public LocalPlayer(GameContext context, PlayerIndex playerIndex)
            : base(context)
        {
            _playerIndex = playerIndex;
            _input = GamePadInputSource.FromPlayerIndex(playerIndex);
            _vibration = new ControllerVibration(playerIndex, context.Content.Load<LocalPlayerParameters>(ParametersAssetName).ControllerVibration);
        }

        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }

        public override void PreWorldStepUpdate(float elapsedSeconds)
        {
            var ninja = Ninja;
            if (ninja != _subscribedNinja)
                Subscribe(ninja);
            if (ninja == null)
                return;

            Vector2 stick = _input.LeftThumbstick;
            ninja.Move(stick.X);
            ninja.AimDirection = new Vector2(stick.X, -stick.Y);
            if (_input.IsButtonPressed(Buttons.A))
                ninja.Jump();
            if (_input.IsButtonPressed(Buttons.X))
                ninja.Attack();
            if (_input.IsButtonPressed(Buttons.Y))
                ninja.UsePowerup();
            if (_input.IsButtonPressed(Buttons.B))
                ninja.ReleaseLanterns();
        }

        public override void PostWorldStepUpdate(float elapsedSeconds)
        {
            _vibration.Update(Ninja, elapsedSeconds);
        }

        public void StopVibration()
        {
            _vibration.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            Subscribe(null);
            _vibration.Stop();
        }

        private void Subscribe(Ninja ninja)
        {
            if (_subscribedNinja != null)
            {
                _subscribedNinja.FlappedArms -= ninja_FlappedArms;
                _subscribedNinja.HardImpact -= ninja_HardImpact;
                _subscribedNinja.Killed -= ninja_Killed;
                _subscribedNinja.DefensivePowerupUsed -= ninja_DefensivePowerupUsed;
                _subscribedNinja.StateChanged -= ninja_StateChanged;
            }
            _subscribedNinja = ninja;
            if (ninja != null)
            {
                ninja.ShowPrompts = true;
                ninja.FlappedArms += ninja_FlappedArms;
                ninja.HardImpact += ninja_HardImpact;
                ninja.Killed += ninja_Killed;
                ninja.DefensivePowerupUsed += ninja_DefensivePowerupUsed;
                ninja.StateChanged += ninja_StateChanged;
            }
        }

        private void ninja_FlappedArms(Ninja ninja, bool emergency)
        {
            _vibration.Start(emergency ? _vibration.Parameters.FlappedArmsInEmergency : _vibration.Parameters.FlappedArms);
        }

        private void ninja_HardImpact(Ninja ninja)
        {
            _vibration.Start(_vibration.Parameters.HardImpact);
        }

        private void ninja_DefensivePowerupUsed(Ninja ninja, PowerupType powerup, Ninja triggeredBy)
        {
            if (powerup == PowerupType.SpiritShield)
                _vibration.Start(_vibration.Parameters.SpiritShieldUsed);
        }

        private void ninja_StateChanged(Ninja ninja, NinjaState oldState, NinjaState newState)
        {
            if (newState == NinjaState.Attacking)
                _vibration.Start(_vibration.Parameters.Attack);
        }

        private void ninja_Killed(Ninja ninja, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e)
        {
            var parameters = _vibration.Parameters;
            switch (e.Cause)
            {
                case CauseOfDeath.Crash:
                    _vibration.Start(parameters.Crashed);
                    break;
                case CauseOfDeath.Attack:
                    _vibration.Start(parameters.Kicked);
                    break;
                case CauseOfDeath.Projectile:
                    _vibration.Start(parameters.HitByProjectile);
                    break;
                case CauseOfDeath.TenguSpirit:
                    _vibration.Start(parameters.HitByTenguSpirit);
                    break;
                default:
                    _vibration.Start(e.HazardType == HazardType.Ocean ? parameters.Splash : parameters.HardImpact);
                    break;
            }
        }

        #region Nested Types

        private sealed class ControllerVibration
        {
            private readonly PlayerIndex _playerIndex;
            private readonly LocalPlayerParameters.ControllerVibrationParameters _parameters;
            private LocalPlayerParameters.ControllerVibrationParameters.TimedVibrationParameters _timed;
            private float _timeRemaining;
            private Vector2 _motorSpeeds;

            public ControllerVibration(PlayerIndex playerIndex, LocalPlayerParameters.ControllerVibrationParameters parameters)
            {
                _playerIndex = playerIndex;
                _parameters = parameters;
            }

            public LocalPlayerParameters.ControllerVibrationParameters Parameters
            {
                get { return _parameters; }
            }

            public void Start(LocalPlayerParameters.ControllerVibrationParameters.TimedVibrationParameters vibration)
            {
                _timed = vibration;
                _timeRemaining = vibration.Duration;
            }

            public void Update(Ninja ninja, float elapsedSeconds)
            {
                _timeRemaining -= elapsedSeconds;
                Vector2 speeds = _timeRemaining > 0
                    ? new Vector2(_timed.LowFrequencyMotorSpeed, _timed.HighFrequencyMotorSpeed)
                    : Vector2.Zero;
                if (ninja != null && !ninja.IsDisposed)
                {
                    var basic = GetBasicVibration(ninja);
                    speeds = Vector2.Max(speeds, new Vector2(basic.LowFrequencyMotorSpeed, basic.HighFrequencyMotorSpeed));
                }
                SetMotorSpeeds(speeds);
            }

            public void Stop()
            {
                _timeRemaining = 0;
                SetMotorSpeeds(Vector2.Zero);
            }

            private LocalPlayerParameters.ControllerVibrationParameters.BasicVibrationParameters GetBasicVibration(Ninja ninja)
            {
                if (ninja.Burning)
                    return _parameters.Burning;
                if (ninja.Pricked)
                    return _parameters.Pricked;
                switch (ninja.State)
                {
                    case NinjaState.Flying:
                        return ninja.LanternCount > 0 ? _parameters.Flying : _parameters.Falling;
                    case NinjaState.KiteChuting:
                        return _parameters.KiteChuting;
                    case NinjaState.BuildingLantern:
                        return _parameters.BuildingLantern;
                }
                return new LocalPlayerParameters.ControllerVibrationParameters.BasicVibrationParameters();
            }

            private void SetMotorSpeeds(Vector2 speeds)
            {
                if (speeds == _motorSpeeds)
                    return;
                _motorSpeeds = speeds;
                GamePad.SetVibration(_playerIndex, speeds.X, speeds.Y);
            }
        }
        #endregion
    }
}
