// Stand-in for XNA GamerServices' Guide (the Xbox system overlay): sign-in of local profiles, trial mode
// (always unpaid here), the marketplace (an offer that changes nothing) and message boxes (answered at once).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

[assembly: InternalsVisibleTo("NinjaCrash_Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public static class Guide
    {
        private static bool _isTrialMode = true;

        // No billing service here: the game is never paid for. Only a test may change this.
        public static bool IsTrialMode
        {
            get { return _isTrialMode || SimulateTrialMode; }
        }

        // As in XNA, asks for trial mode even where the game would be paid for (here it always is a trial).
        public static bool SimulateTrialMode { get; set; }

        internal static void SetTrialMode(bool isTrialMode)
        {
            _isTrialMode = isTrialMode;
        }

        // Nothing is ever drawn over the game.
        public static bool IsVisible
        {
            get { return false; }
        }

        // There are no online profiles, so onlineOnly changes nothing: each pane signs in the local profile of the
        // lowest-numbered connected pad that has no signed-in gamer yet.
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

        // The offer to buy is shown and declined: the game stays a trial.
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(focusButton, callback, state);
        }

        // The message box is answered at once with its focused (default) button.
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((CompletedAsyncResult)result).Result;
        }
    }

    public sealed class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
