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

        // Each pane signs in a pad with no gamer that is pressing a button; with no pad connected yet, player one's pad
        // (the keyboard is always there).
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            bool connected = false;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                GamePadState state = GamePad.GetState(i);
                connected |= state.IsConnected;
                if (paneCount > 0 && Gamer.SignedInGamers[i] == null && state.Buttons != new GamePadButtons())
                {
                    SignedInGamer.SignIn(i);
                    paneCount--;
                }
            }
            if (!connected && Gamer.SignedInGamers[PlayerIndex.One] == null)
                SignedInGamer.SignIn(PlayerIndex.One);
        }

        public static void ShowMarketplace(PlayerIndex player) { }
    }

    public sealed class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        // The Guide button of a pad with no gamer signs that pad in, as the console's Guide does.
        public override void Update(GameTime gameTime)
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                if (Gamer.SignedInGamers[i] == null && GamePad.GetState(i).Buttons.BigButton == ButtonState.Pressed)
                    SignedInGamer.SignIn(i);
            base.Update(gameTime);
        }
    }
}
