/*
 * Event data base holding a pad index. The constructor is protected, so only subclasses such as
 * OptionsChangedEventArgs create it.
 */
using System;
using Microsoft.Xna.Framework;

namespace NinjaCrash.Game.Components
{
    internal partial class PlayerEventArgs : EventArgs
    {
        private readonly PlayerIndex _playerIndex;

        protected PlayerEventArgs(PlayerIndex playerIndex) { _playerIndex = playerIndex; }
        public PlayerIndex PlayerIndex { get { return _playerIndex; } }
    }
}
