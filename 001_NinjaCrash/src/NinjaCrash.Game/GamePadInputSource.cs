using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace NinjaCrash.Game
{
    public sealed partial class GamePadInputSource
    {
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
            _inputSources = new GamePadInputSource[4];
            for (int i = 0; i < _inputSources.Length; i++)
            {
                _inputSources[i] = new GamePadInputSource((PlayerIndex) i);
            }
        }

        public static IList<GamePadInputSource> All
        {
            get { return _inputSources; }
        }

        public static GamePadInputSource FromPlayerIndex(PlayerIndex playerIndex)
        {
            return _inputSources[(int) playerIndex];
        }

        public GamePadState PreviousState
        {
            get { return _previousState; }
        }

        public Vector2 LeftThumbstick
        {
            get { return ApplyDeadZone(_currentState.ThumbSticks.Left); }
        }

        public bool IsUpPressed
        {
            get { return IsButtonPressed(Buttons.DPadUp) || StickCrossed(s => s.Y); }
        }

        public bool IsDownPressed
        {
            get { return IsButtonPressed(Buttons.DPadDown) || StickCrossed(s => -s.Y); }
        }

        public bool IsLeftPressed
        {
            get { return IsButtonPressed(Buttons.DPadLeft) || StickCrossed(s => -s.X); }
        }

        public bool IsRightPressed
        {
            get { return IsButtonPressed(Buttons.DPadRight) || StickCrossed(s => s.X); }
        }

        public void Update()
        {
            _previousState = _currentState;
            _currentState = GamePad.GetState(_playerIndex, GamePadDeadZone.None);
        }

        public bool IsButtonDown(Buttons button)
        {
            return _currentState.IsButtonDown(button);
        }

        public bool IsButtonPressed(Buttons button)
        {
            return _currentState.IsButtonDown(button) && _previousState.IsButtonUp(button);
        }

        public bool IsButtonReleased(Buttons button)
        {
            return _currentState.IsButtonUp(button) && _previousState.IsButtonDown(button);
        }

        private static Vector2 ApplyDeadZone(Vector2 stick)
        {
            return stick.Length() < LeftThumbstickDeadZone ? Vector2.Zero : stick;
        }

        private bool StickCrossed(Func<Vector2, float> component)
        {
            return component(_currentState.ThumbSticks.Left) > LeftThumbstickDeadZone
                && component(_previousState.ThumbSticks.Left) <= LeftThumbstickDeadZone;
        }
    }
}
