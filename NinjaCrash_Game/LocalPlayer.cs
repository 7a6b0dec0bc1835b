/*
 * Player driven by a gamepad. Before each physics step it maps the left stick and A, X, Y and B to
 * movement, aim, jump, attack, powerup and lantern release. After the step it sets controller
 * vibration, combining a timed pulse from ninja events (arm flaps, hard impacts, shields, attacks,
 * deaths) with a steady level from the ninja's state. Each motor takes the larger of the two
 * speeds.
 */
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
            // Subscribes once for each new ninja instance given to this player.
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
            // The stick's Y is negated to match the world's downward Y.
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
            // A timed pulse runs until its duration has counted down.
            _vibrationTimeRemaining -= elapsedSeconds;
            Vector2 speeds = _vibrationTimeRemaining > 0 ? _timedSpeeds : Vector2.Zero;
            if (ninja != null && !ninja.IsDisposed)
            {
                var state = ninja.State;
                // Zero vibration when no state applies.
                Vibration.BasicVibrationParameters basic = default;
                // The order sets priority: burning, then pricked, flying with lanterns, falling
                // (flying without lanterns), kite-chuting, then building.
                if (ninja.Burning)
                    basic = _vibration.Burning;
                else if (ninja.Pricked)
                    basic = _vibration.Pricked;
                else if (state == NinjaState.Flying && ninja.LanternCount > 0)
                    basic = _vibration.Flying;
                else if (state == NinjaState.Flying)
                    basic = _vibration.Falling;
                else if (state == NinjaState.KiteChuting)
                    basic = _vibration.KiteChuting;
                else if (state == NinjaState.BuildingLantern)
                    basic = _vibration.BuildingLantern;
                // Motor by motor, the stronger of pulse and state wins.
                speeds = Vector2.Max(speeds, new Vector2(basic.LowFrequencyMotorSpeed, basic.HighFrequencyMotorSpeed));
            }
            SetMotorSpeeds(speeds);
        }

        public void StopVibration()
        {
            _vibrationTimeRemaining = 0;
            SetMotorSpeeds(Vector2.Zero);
        }

        /// <summary>
        /// Disposing silences the controller.
        /// </summary>
        protected override void Dispose(bool disposing) => StopVibration();

        private void Vibrate(Vibration.TimedVibrationParameters vibration)
        {
            _timedSpeeds = new Vector2(vibration.LowFrequencyMotorSpeed, vibration.HighFrequencyMotorSpeed);
            _vibrationTimeRemaining = vibration.Duration;
        }

        private void SetMotorSpeeds(Vector2 speeds)
        {
            // The pad is called only when the speeds change.
            if (speeds != _motorSpeeds)
                GamePad.SetVibration(_input.PlayerIndex, speeds.X, speeds.Y);
            _motorSpeeds = speeds;
        }

        private void ninja_Killed(Ninja ninja, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e)
        {
            var cause = e.Cause;
            // Picks the pulse by cause of death, then ocean splashes; any other hazard uses the
            // hard-impact pulse.
            if (cause == CauseOfDeath.Crash)
                Vibrate(_vibration.Crashed);
            else if (cause == CauseOfDeath.Attack)
                Vibrate(_vibration.Kicked);
            else if (cause == CauseOfDeath.Projectile)
                Vibrate(_vibration.HitByProjectile);
            else if (cause == CauseOfDeath.TenguSpirit)
                Vibrate(_vibration.HitByTenguSpirit);
            else if (e.HazardType == HazardType.Ocean)
                Vibrate(_vibration.Splash);
            else
                Vibrate(_vibration.HardImpact);
        }

        #region Nested Types

        private sealed class ControllerVibration
        {
        }
        #endregion
    }
}
