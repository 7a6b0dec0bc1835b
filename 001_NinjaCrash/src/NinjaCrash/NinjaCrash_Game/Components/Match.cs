using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace NinjaCrash.Game.Components
{
    internal abstract partial class Match : DrawableGameComponent
    {
        static Match() { _random = new Random(); }

        public PlayerIndex InitiatingPlayer { get { return _initiatingPlayer; } }
        public LevelId Level { get { return _context.LevelTemplate.Key; } }
        public string LevelTemplateAssetName { get { return _levelTemplateAssetName; } }
        public GameType GameType { get { return _context.GameType; } }
        public bool FriendlyFire { get { return _context.FriendlyFire; } }
        public World World { get { return _context.World; } }

        #region Nested Types

        public sealed partial class Contender
        {
            public void EndKillMultiplier() { KillMultiplierCount = 0; }
        }
        #endregion
    }
}
