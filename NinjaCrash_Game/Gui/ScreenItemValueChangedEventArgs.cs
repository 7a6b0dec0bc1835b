/*
 * Event data for a screen item's value change: the item id plus its old and new values.
 */
using System;

namespace NinjaCrash.Game.Gui
{
    public sealed partial class ScreenItemValueChangedEventArgs : EventArgs
    {
        private readonly int _screenItemId;
        private readonly int _oldValue;
        private readonly int _newValue;

        public ScreenItemValueChangedEventArgs(int screenItemId, int oldValue, int newValue)
        {
            _screenItemId = screenItemId;
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public int ScreenItemId { get { return _screenItemId; } }
        public int OldValue { get { return _oldValue; } }
        public int NewValue { get { return _newValue; } }
    }
}
