using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;
using Vibration = NinjaCrash.Templates.Parameters.LocalPlayerParameters.ControllerVibrationParameters;

namespace NinjaCrash.Game
{
    internal sealed class LocalPlayer : Player
    {
        public override Ninja Ninja { get { return base.Ninja; } }

        private readonly GamePadInputSource _input;
        private readonly Vibration _vibration;
        private float _vibrationTimeRemaining;
        private Vector2 _timedSpeeds, _motorSpeeds;
        private Ninja _subscribedNinja;

        public LocalPlayer(GameContext context, PlayerIndex playerIndex)
            : base(context)
        {
            _input = GamePadInputSource.FromPlayerIndex(playerIndex);
            _vibration = context.Content.Load<LocalPlayerParameters>("gameparameters#parameters\\localplayer").ControllerVibration;
        }

        public override void PreWorldStepUpdate(float elapsedSeconds)
        {
            var ninja = Ninja;
            if (ninja == null)
                return;
            if (ninja != _subscribedNinja)
            {
                _subscribedNinja = ninja;
                ninja.ShowPrompts = true;
                ninja.FlappedArms += (_, emergency) => Vibrate(emergency ? _vibration.FlappedArmsInEmergency : _vibration.FlappedArms);
                ninja.HardImpact += _ => Vibrate(_vibration.HardImpact);
                ninja.DefensivePowerupUsed += (_, powerup, _) => { if (powerup == PowerupType.SpiritShield) Vibrate(_vibration.SpiritShieldUsed); };
                ninja.StateChanged += (_, _, to) => { if (to == NinjaState.Attacking) Vibrate(_vibration.Attack); };
                ninja.Killed += ninja_Killed;
            }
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
            var ninja = Ninja;
            _vibrationTimeRemaining -= elapsedSeconds;
            Vector2 speeds = _vibrationTimeRemaining > 0 ? _timedSpeeds : Vector2.Zero;
            if (ninja != null && !ninja.IsDisposed)
            {
                var state = ninja.State;
                var basic = ninja.Burning ? _vibration.Burning : ninja.Pricked ? _vibration.Pricked
                    : state == NinjaState.Flying ? (ninja.LanternCount > 0 ? _vibration.Flying : _vibration.Falling)
                    : state == NinjaState.KiteChuting ? _vibration.KiteChuting
                    : state == NinjaState.BuildingLantern ? _vibration.BuildingLantern : default;
                speeds = Vector2.Max(speeds, new Vector2(basic.LowFrequencyMotorSpeed, basic.HighFrequencyMotorSpeed));
            }
            SetMotorSpeeds(speeds);
        }

        public void StopVibration()
        {
            _vibrationTimeRemaining = 0;
            SetMotorSpeeds(Vector2.Zero);
        }

        protected override void Dispose(bool disposing) => StopVibration();

        private void Vibrate(Vibration.TimedVibrationParameters vibration)
        {
            _timedSpeeds = new Vector2(vibration.LowFrequencyMotorSpeed, vibration.HighFrequencyMotorSpeed);
            _vibrationTimeRemaining = vibration.Duration;
        }

        private void SetMotorSpeeds(Vector2 speeds)
        {
            if (speeds != _motorSpeeds)
                GamePad.SetVibration(_input.PlayerIndex, speeds.X, speeds.Y);
            _motorSpeeds = speeds;
        }

        private void ninja_Killed(Ninja ninja, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e)
        {
            var cause = e.Cause;
            Vibrate(cause == CauseOfDeath.Crash ? _vibration.Crashed : cause == CauseOfDeath.Attack ? _vibration.Kicked
                : cause == CauseOfDeath.Projectile ? _vibration.HitByProjectile : cause == CauseOfDeath.TenguSpirit ? _vibration.HitByTenguSpirit
                : e.HazardType == HazardType.Ocean ? _vibration.Splash : _vibration.HardImpact);
        }

        #region Nested Types

        private sealed class ControllerVibration
        {
        }
        #endregion
    }
}
