/*
 * Maps four profile slots to gamepad indices, with slot 0 taken by the first connected pad, and
 * answers player queries through that mapping: names, signed-in gamers and pad state. Initialize
 * must run first. It registers the gamer services component, builds the mapping and subscribes to
 * sign-in and sign-out events. Those events reload the save data for slot 0's pad once
 * m_bPlayerIndexSelected is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SoulEngine.Game;

namespace MadVolley
{
    // Profile manager
    public class CProfileManager
    {
        public static GamerServicesComponent m_GamerService;
        public static bool m_bPlayerIndexSelected;

        /// <summary>
        /// The index is the profile slot and the value is its pad; SetPlayerIndex can overwrite
        /// entries after Initialize.
        /// </summary>
        public static PlayerIndex[] m_aiProfile = new PlayerIndex[4];

        public static void Initialize()
        {
            m_bPlayerIndexSelected = false;

            m_GamerService = new GamerServicesComponent(CGame.GetInstance());
            CGame.GetInstance().Components.Add(m_GamerService);
     
            // Slot 0 takes the first connected pad, or pad 0 when none is connected; setting i to
            // 4 ends the search.
            int controlerIndex = 0;
            for (int i = 0; i < 4; i++)
            {
                if (IsPadConnectedFromPlayer((PlayerIndex)i))
                {
                    controlerIndex = i;
                    i = 4;
                }
            }

            m_aiProfile[0] = (PlayerIndex)controlerIndex;

            // Slots 1 to 3 receive the other pads in ascending order, skipping slot 0's pad. With
            // pad 2 connected first, the mapping becomes 2, 0, 1, 3.
            int played = 0;
            for (int i = 1; i < 4; i++)
            {
                if (played == controlerIndex)
                {
                    played++;
                }

                m_aiProfile[i] = (PlayerIndex)played;
                played++;
            }

            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        /// <summary>
        /// Both event handlers ignore gamers on any pad other than slot 0's, and ignore every event
        /// until a player index has been selected.
        /// </summary>
        static void SignedInGamer_SignedIn(object a_Sender, SignedInEventArgs a_Event)
        {
            if (m_bPlayerIndexSelected && a_Event.Gamer.PlayerIndex == m_aiProfile[0])
            {
                CSaveManager.GetInstance().LoadforPlayer(true);
            }
        }

        static void SignedInGamer_SignedOut(object a_Sender, SignedOutEventArgs a_Event)
        {
            if (m_bPlayerIndexSelected && a_Event.Gamer.PlayerIndex == m_aiProfile[0])
            {
                CSaveManager.GetInstance().LoadforPlayer(true);
            }
        }

        public static void SetPlayerIndex(int a_iIndex, PlayerIndex a_iPlayer)
        {
            m_aiProfile[a_iIndex] = a_iPlayer;
        }

        public static PlayerIndex GetPlayerIndex(int a_iIndex)
        {
            return m_aiProfile[a_iIndex];
        }

        /// <summary>
        /// Returns null when the slot's pad has no signed-in gamer.
        /// </summary>
        public static SignedInGamer GetSignedInPlayer(int a_iIndex)
        {
            PlayerIndex iPlayer = m_aiProfile[a_iIndex];

            int iPlayerIndex = GetPlayerSignedInIndex(iPlayer);

            if (iPlayerIndex != -1)
            {
                return SignedInGamer.SignedInGamers[iPlayerIndex];
            }

            return null;
        }

        /// <summary>
        /// Local slots use the signed-in gamertag, or a 1-based default such as Player 2 for slot
        /// 1; remote slots are named by the network manager.
        /// </summary>
        public static string GetPlayerName(int a_iIndex)
        {
            if (CGame.IsLocalGamer(a_iIndex))
            {
                PlayerIndex iPlayer = m_aiProfile[a_iIndex];

                int iPlayerIndex = GetPlayerSignedInIndex(iPlayer);

                if (iPlayerIndex != -1)
                {
                    return SignedInGamer.SignedInGamers[iPlayerIndex].Gamertag;
                }
                else
                {
                    return "Player " + (a_iIndex + 1).ToString();
                }

            }
            else
            {
                return CNetworkManager.GetInstance().GetPlayerName(a_iIndex);
            }

        }

        /// <summary>
        /// The presence table is indexed by the PresenceMode value, so that value must stay below
        /// the table's nine entries. Every signed-in gamer gets the same mode.
        /// </summary>
        public static void UpdatePresenceMode(PresenceMode a_Mode)
        {
            foreach (SignedInGamer iGamer in SignedInGamer.SignedInGamers)
            {
                iGamer.Presence.PresenceMode = PRESENCE_MODE[(int)a_Mode];
            }
        }

        /// <summary>
        /// Takes a profile slot and checks its mapped pad, whereas IsPadConnectedFromPlayer takes a
        /// pad index directly.
        /// </summary>
        public static bool IsPadConnected(int a_iPlayerIndex)
        {
            PlayerIndex iPlayer = m_aiProfile[a_iPlayerIndex];
            GamePadState state = GamePad.GetState(iPlayer);

            return state.IsConnected;
        }

        public static bool IsPadConnectedFromPlayer(PlayerIndex a_iPlayerIndex)
        {
            GamePadState state = GamePad.GetState(a_iPlayerIndex);

            return state.IsConnected;
        }

        /// <summary>
        /// Returns a position in SignedInGamers rather than a pad index, or -1 when no gamer is
        /// signed in on that pad; callers index SignedInGamers with it.
        /// </summary>
        public static int GetPlayerSignedInIndex(PlayerIndex a_ePlayerIndex)
        {
            for (int i = 0; i < SignedInGamer.SignedInGamers.Count; ++i)
            {
                if (SignedInGamer.SignedInGamers[i].PlayerIndex == a_ePlayerIndex)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Looks at the gamer on PlayerIndex.One directly rather than at slot 0's mapped pad, and
        /// reports whether that gamer may join online sessions.
        /// </summary>
        public static bool IsFirstPadGold()
        {
            if (SignedInGamer.SignedInGamers.Count <= 0)
                return false;

            if (SignedInGamer.SignedInGamers[PlayerIndex.One] == null)
                return false;

            return SignedInGamer.SignedInGamers[PlayerIndex.One].Privileges.AllowOnlineSessions;
        }

        protected static GamerPresenceMode[] PRESENCE_MODE = { (GamerPresenceMode)47,
                                                            (GamerPresenceMode)51,
                                                            (GamerPresenceMode)56,
                                                            (GamerPresenceMode)38,
                                                            (GamerPresenceMode)12,
                                                            (GamerPresenceMode)19,
                                                            (GamerPresenceMode)20,
                                                            (GamerPresenceMode)57,
                                                            (GamerPresenceMode)43 };
    }
}
