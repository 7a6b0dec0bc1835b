/*
 * One input source per player index, created once and looked up by index. Update must run once per
 * frame: it moves the current pad state to previous and polls with no built-in dead zone, so edge
 * checks compare this frame with the last. A direction counts as pressed on the d-pad edge or when
 * the left stick first crosses the dead-zone threshold that way.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace NinjaCrash.Game
{
    public sealed partial class GamePadInputSource
    {
        /// <summary>
        /// The same threshold is used for stick magnitude and for directional crossings.
        /// </summary>
        private const float LeftThumbstickDeadZone = 0.33333334f;
        private static readonly GamePadInputSource[] _inputSources;

        private GamePadInputSource(PlayerIndex playerIndex)
        {
            _playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }

        public GamePadState CurrentState
        {
            get { return _currentState; }
        }

        public bool IsConnected
        {
            get { return _currentState.IsConnected; }
        }

        private readonly PlayerIndex _playerIndex;
        private GamePadState _currentState;
        private GamePadState _previousState;

        static GamePadInputSource()
        {
            // Player indexes 0 to PlayerCount - 1, in order.
            _inputSources = Enumerable.Range(0, GameConstants.PlayerCount).Select(i => new GamePadInputSource((PlayerIndex) i)).ToArray();
        }

        public static IList<GamePadInputSource> All => _inputSources;

        public static GamePadInputSource FromPlayerIndex(PlayerIndex playerIndex) => _inputSources[(int) playerIndex];

        /// <summary>
        /// Below the dead zone the stick reads zero; above it the raw value is returned unscaled.
        /// </summary>
        public Vector2 LeftThumbstick => _currentState.ThumbSticks.Left.Length() < LeftThumbstickDeadZone ? Vector2.Zero : _currentState.ThumbSticks.Left;
        public bool IsUpPressed => IsPressed(Buttons.DPadUp, Vector2.UnitY);
        public bool IsDownPressed => IsPressed(Buttons.DPadDown, -Vector2.UnitY);
        public bool IsLeftPressed => IsPressed(Buttons.DPadLeft, -Vector2.UnitX);
        public bool IsRightPressed => IsPressed(Buttons.DPadRight, Vector2.UnitX);

        public void Update()
        {
            _previousState = _currentState;
            // No library dead zone, so LeftThumbstick and IsPressed apply their own.
            _currentState = GamePad.GetState(_playerIndex, GamePadDeadZone.None);
        }

        /// <summary>
        /// True only on the frame the button goes down.
        /// </summary>
        public bool IsButtonPressed(Buttons button) => _currentState.IsButtonDown(button) && _previousState.IsButtonUp(button);

        // The d-pad button, or the left stick crossing the dead zone that way, this frame.
        private bool IsPressed(Buttons button, Vector2 direction)
        {
            // && binds tighter than ||, so the stick counts only when it is past the threshold now
            // and was at or below it last frame. Example: 0.2 last frame, 0.5 now gives pressed.
            return IsButtonPressed(button) || Vector2.Dot(_currentState.ThumbSticks.Left, direction) > LeftThumbstickDeadZone
                && Vector2.Dot(_previousState.ThumbSticks.Left, direction) <= LeftThumbstickDeadZone;
        }
    }
}
