// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (sign-in and marketplace service),
// which MonoGame does not have. One local profile is signed in, never to Live, with no purchase
// rights; the game stays in trial mode unless a test's own call changes IsTrialMode.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode { get; set; } = true;

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public enum GamerPresenceMode
    {
        None
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class SignedInGamer
    {
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();
    }

    public class SignedInGamerCollection
    {
        private readonly SignedInGamer m_local = new SignedInGamer();

        public SignedInGamer this[PlayerIndex index]
        {
            get { return index == PlayerIndex.One ? m_local : null; }
        }
    }

    public static class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
