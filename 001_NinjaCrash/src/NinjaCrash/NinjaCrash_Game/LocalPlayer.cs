using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Helpers;
using NinjaCrash.Video;

namespace NinjaCrash.Game
{
    internal sealed class LocalPlayer : Player
    {
        public override Ninja Ninja { get { return base.Ninja; } }

        #region Nested Types

        private sealed class ControllerVibration
        {
        }
        #endregion
    }
}
