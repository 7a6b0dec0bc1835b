// Stand-in for XNA GamerServices' Guide (the Xbox system overlay): sign-in of local profiles, trial mode
// (always unpaid here) and the marketplace (an offer that changes nothing).
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Input;

[assembly: InternalsVisibleTo("NinjaCrash_Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool _isTrialMode = true;

        // Never paid for here; only a test may change this.
        public static bool IsTrialMode => _isTrialMode || SimulateTrialMode;

        public static bool SimulateTrialMode { get; set; }

        internal static void SetTrialMode(bool isTrialMode) { _isTrialMode = isTrialMode; }

        public static bool IsVisible => false;

        // Each pane signs in the lowest-numbered connected pad that has no gamer yet.
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four && paneCount > 0; i++)
            {
                if (Gamer.SignedInGamers[i] == null && GamePad.GetState(i).IsConnected)
                {
                    SignedInGamer.SignIn(i);
                    paneCount--;
                }
            }
        }

        public static void ShowMarketplace(PlayerIndex player) { }
    }

    public sealed class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
