// Stand-in for XNA GamerServices' Guide: local sign-in, trial mode (never paid here), a marketplace doing nothing.
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Input;

[assembly: InternalsVisibleTo("NinjaCrash_Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode => true;

        public static bool SimulateTrialMode { get; set; }

        public static bool IsVisible => false;

        // Each pane signs in the first connected pad with no gamer.
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four && paneCount > 0; i++)
                if (Gamer.SignedInGamers[i] == null && GamePad.GetState(i).IsConnected)
                {
                    SignedInGamer.SignIn(i);
                    paneCount--;
                }
        }

        public static void ShowMarketplace(PlayerIndex player) { }
    }

    public sealed class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
