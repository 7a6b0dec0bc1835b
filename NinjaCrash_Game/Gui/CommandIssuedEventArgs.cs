/*
 * Event data naming the screen item whose command was issued.
 */
using System;

namespace NinjaCrash.Game.Gui
{
    public sealed partial class CommandIssuedEventArgs : EventArgs
    {
        private readonly int _screenItemId;

        public CommandIssuedEventArgs(int screenItemId) { _screenItemId = screenItemId; }
        public int ScreenItemId { get { return _screenItemId; } }
    }
}
