using Microsoft.Xna.Framework.Audio;
using NinjaCrash.Game;
using NinjaCrash.Video;

namespace NinjaCrash.Game {
    public sealed class Audio {
        private const float InverseTen = 0f;
        private bool _paused;
    }
}
