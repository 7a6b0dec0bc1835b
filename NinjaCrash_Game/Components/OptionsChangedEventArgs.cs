/*
 * Carries the pad and the new music and effects levels from the options screen; NCGame applies
 * them to Audio and saves them.
 */
using Microsoft.Xna.Framework;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class OptionsChangedEventArgs : PlayerEventArgs
    {
        private readonly int _musicLevel;
        private readonly int _effectsLevel;

        public OptionsChangedEventArgs(PlayerIndex playerIndex, int musicLevel, int effectsLevel)
            : base(playerIndex)
        {
            _musicLevel = musicLevel;
            _effectsLevel = effectsLevel;
        }

        public int MusicLevel { get { return _musicLevel; } }
        public int EffectsLevel { get { return _effectsLevel; } }
    }
}
