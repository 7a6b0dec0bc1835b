using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Business;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Game.Components;
using NinjaCrash.Sound;
using NinjaCrash.Video.Graphics;
using NinjaCrash.Settings;

namespace NinjaCrash.Game
{
    public sealed partial class NCGame : Microsoft.Xna.Framework.Game
    {
        private void EnsureUserIsSignedIn() { ShowSignIn(true); }
    }
}
