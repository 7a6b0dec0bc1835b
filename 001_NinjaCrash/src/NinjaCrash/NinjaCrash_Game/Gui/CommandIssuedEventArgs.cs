using System;
using NinjaCrash.Settings;

namespace NinjaCrash.Game.Gui
{
    public sealed partial class CommandIssuedEventArgs : EventArgs
    {
        public CommandIssuedEventArgs(int screenItemId) { _screenItemId = screenItemId; }
        public int ScreenItemId { get { return _screenItemId; } }
    }
}
