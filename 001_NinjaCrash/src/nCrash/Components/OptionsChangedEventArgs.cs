using Microsoft.Xna.Framework;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class OptionsChangedEventArgs : PlayerEventArgs
    {
        public int MusicLevel { get { return _musicLevel; } }
        public int EffectsLevel { get { return _effectsLevel; } }
    }
}
