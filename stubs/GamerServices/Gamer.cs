// Stand-in for XNA GamerServices' gamers: local profiles.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        public string Gamertag { get; internal set; }
    }

    public sealed class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex { get; private set; }

        internal static void SignIn(PlayerIndex playerIndex)
        {
            // Gamertags here are fixed names, such as "Player 1" for PlayerIndex.One, not profile
            // names as in XNA.
            SignedInGamer gamer = new SignedInGamer { PlayerIndex = playerIndex, Gamertag = "Player " + ((int)playerIndex + 1) };
            SignedInGamers.Add(gamer);
            SignedInGamers.Sort((a, b) => a.PlayerIndex.CompareTo(b.PlayerIndex));
            SignedIn?.Invoke(null, new SignedInEventArgs(gamer));
        }

        internal static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInGamers[playerIndex];
            SignedInGamers.Remove(gamer);
            SignedOut?.Invoke(null, new SignedOutEventArgs(gamer));
        }
    }

    public sealed record SignedInEventArgs(SignedInGamer Gamer);

    public sealed record SignedOutEventArgs(SignedInGamer Gamer);

    /// <summary>
    /// This is a List, so any caller can change it, whereas XNA's collection is read-only.
    /// </summary>
    public sealed class SignedInGamerCollection : List<SignedInGamer>
    {
        public SignedInGamer this[PlayerIndex playerIndex] => Find(g => g.PlayerIndex == playerIndex);
    }
}
