/*
 * Tracks the local player's signed-in gamer profile through one shared instance and wraps the
 * Guide calls for sign-in and purchase. Setting Index refreshes the cached gamer from that
 * controller slot, and every method re-reads the slot before using it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Zennetor
{
    public class PlayerInfo
    {
        protected PlayerIndex m_index;
        protected SignedInGamer m_gamer;

        public PlayerIndex Index
        {
            get
            {
                return m_index;
            }

            set
            {
                this.m_index = value;
                // Changing the controller slot immediately re-reads which gamer is signed in
                // there.
                CheckPlayer();
            }
        }

        public SignedInGamer SignedInGamer
        {
            get
            {
                return m_gamer;
            }
            set
            {
                m_gamer = value;
            }
        }
           
        private static readonly PlayerInfo instance = new PlayerInfo();
        public static PlayerInfo Instance
        {
            get { 
                return instance;
            }
        }

        static PlayerInfo() { }

        private PlayerInfo() { }

        public void BuyGame()
        {
            // The marketplace opens only for a gamer signed in to Live with purchase rights while
            // the game runs in trial mode; any exception is swallowed.
            if (SignIn())
            {
                try
                {
                    if (m_gamer.IsSignedInToLive && m_gamer.Privileges.AllowPurchaseContent)
                    {
                        if (Guide.IsTrialMode)
                        {
                            Guide.ShowMarketplace(m_index);
                        }
                    }
                }
                catch { }
            }
        }

        public bool IsSignedIn()
        {
            m_gamer = Gamer.SignedInGamers[m_index];
            if (m_gamer == null)
            {
                return false;
            }
            return true;
        }

        public bool SignIn()
        {
            // When no gamer is in the slot, the sign-in guide is shown with one pane and is not
            // limited to online profiles, then the slot is checked again. An exception or a
            // still-empty slot returns false.
            m_gamer = Gamer.SignedInGamers[m_index];

            try
            {
                if (m_gamer == null)
                {
                    Guide.ShowSignIn(1, false);
                    CheckPlayer();
                }
            }
            catch { return false; }

            if (m_gamer == null)
            {
                return false;
            }
            return true;
        }

        public void CheckPlayer()
        {
            // Presence is set only for a gamer signed in to Live; an empty slot leaves the cached
            // gamer null.
            m_gamer = Gamer.SignedInGamers[m_index];

            if (m_gamer != null)
            {
                if (m_gamer.IsSignedInToLive)
                {
                    m_gamer.Presence.PresenceMode = (GamerPresenceMode)12;
                }
            }
        }
    }
}
