// Stand-in for XNA GamerServices (Xbox LIVE sign-in): gamers signed in on this machine as local profiles.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection _signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return _signedInGamers; }
        }

        public string Gamertag { get; internal set; }
    }

    public sealed class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Gamertag = "Player " + ((int)playerIndex + 1);
        }

        public PlayerIndex PlayerIndex { get; private set; }

        internal static void SignIn(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = new SignedInGamer(playerIndex);
            SignedInGamers.Add(gamer);
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(gamer));
        }

        // Nothing here signs a profile out by itself (XNA keeps a gamer signed in when the pad goes): a test may.
        internal static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInGamers[playerIndex];
            SignedInGamers.Remove(gamer);
            if (SignedOut != null)
                SignedOut(null, new SignedOutEventArgs(gamer));
        }
    }

    public sealed class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public sealed class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public sealed class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        private readonly List<SignedInGamer> _gamers = new List<SignedInGamer>();

        public int Count
        {
            get { return _gamers.Count; }
        }

        public SignedInGamer this[int index]
        {
            get { return _gamers[index]; }
        }

        public SignedInGamer this[PlayerIndex playerIndex]
        {
            get { return _gamers.Find(g => g.PlayerIndex == playerIndex); }
        }

        internal void Add(SignedInGamer gamer)
        {
            _gamers.Add(gamer);
            _gamers.Sort((a, b) => a.PlayerIndex.CompareTo(b.PlayerIndex));
        }

        internal void Remove(SignedInGamer gamer)
        {
            _gamers.Remove(gamer);
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            return _gamers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
