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
    }
}
