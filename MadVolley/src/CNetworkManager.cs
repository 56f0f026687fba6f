/*
 * Runs online play for the game over an XNA NetworkSession, through one shared instance that the
 * rest of the game reaches with GetInstance. A session is created, joined by index from a search,
 * or joined from an accepted invite, and each frame Update drives UpdateNetworkSession. That
 * method has each client send its own hero, ball and event data to the host, while the host packs
 * menu, selection, parameter, match, stats or versus state into one packet for every remote gamer.
 * Incoming packets are decoded field by field in a fixed order, so every writer and its reader
 * must stay in step. Client slots, ball control, pause owner, stun values and a rolling clock
 * offset are shared across these paths.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

using SoulEngine.Core;
using SoulEngine.Tools;

namespace MadVolley
{
    /// <summary>
    /// Holds the whole online state in instance fields and is reached only through GetInstance.
    /// Per-player data lives in CGame.m_aClientState, whose slot numbers are the gamers' positions
    /// in m_NetworkSession.AllGamers.
    /// </summary>
    public class CNetworkManager
    {
        /// <summary>
        /// Built on the first GetInstance call and kept for the life of the program.
        /// </summary>
        private static CNetworkManager m_Instance = null;

        /// <summary>
        /// Null whenever no session is open. IsWorking tests it, Update does nothing while it is
        /// null, and every path that ends a session disposes it and sets it back to null.
        /// </summary>
        protected NetworkSession m_NetworkSession = null;

        /// <summary>
        /// The type byte a client writes right after its timestamp. It tells the host which field
        /// layout follows, and the reader switches on the same value.
        /// </summary>
        public enum EClientPacketType
        {
            PACKET_TYPE_MENU = 0,
            PACKET_TYPE_SELEC_PERSO,
            PACKET_TYPE_GAME,
            NUMBER_OF_PACKET_TYPE
        }

        /// <summary>
        /// The type byte the host writes after the menu index and the timestamp.
        /// ClientReadGameStateFromServer switches on it, and an unknown value falls through to the
        /// menu layout.
        /// </summary>
        public enum EServerPacketType
        {
            PACKET_TYPE_MENU = 0,
            PACKET_TYPE_SELEC_PERSO,
            PACKET_TYPE_PARAMS,
            PACKET_TYPE_GAME,
            PACKET_TYPE_STATS,
            PACKET_TYPE_VERSUS,
            NUMBER_OF_PACKET_TYPE
        }

        /// <summary>
        /// Bit positions in the simple flags CBitArray of a host game packet. It travels as one
        /// Int32 and is rebuilt on the client with SetArray.
        /// </summary>
        public enum ESimpleFlagIndex
        {
            BIT_POINT_SCORING = 0,
            BIT_BONUS_CATCHED,
            BIT_THROWER_SIDE
        }

        /// <summary>
        /// Bits 0 to 11 of the complex flags hold the 3 missiles of each of the 4 heroes.
        /// </summary>
        public enum EComplexFlagIndex
        {
            /// <summary>
            /// Starts at 12 because missile k of hero i sits at bit 3*i + k; for example hero 2,
            /// missile 1 is bit 7 and hero 3, missile 2 is bit 11. These event bits therefore
            /// follow the last missile bit.
            /// </summary>
            BIT_MSG_ACTIVE = 12,
            BIT_END_OF_POINT,
            BIT_LOSING_TEAM,
            BIT_BALL_LAUNCHED
        }

        /// <summary>
        /// Shared by the client and host send paths in the same frame. On a host, UpdateLocalGamer
        /// returns before it writes anything, so the two paths never mix bytes in one packet.
        /// </summary>
        protected PacketWriter m_PacketWriter = new PacketWriter();
        /// <summary>
        /// Refilled by every ReceiveData call, so each packet is read from its start and bytes left
        /// unread do not carry into the next packet.
        /// </summary>
        protected PacketReader m_PacketReader = new PacketReader();

        /// <summary>
        /// Upper bound on local gamers, passed to the sign-in guide and to JoinInvited.
        /// </summary>
        protected uint m_ui32LocalGamersMax = 4;
        /// <summary>
        /// Upper bound on session size given to NetworkSession.Create. The host also uses it to
        /// drop menu and selection packets that carry a player index of 4 or more.
        /// </summary>
        protected uint m_ui32GamersMax = 4;
        /// <summary>
        /// Gamer count seen by the previous CheckClients call. A smaller count now means someone
        /// left. CreateSession resets it to 0 so the first check cannot report a drop.
        /// </summary>
        protected uint m_ui32PlayerNumberPrecFrame = 0;

        /// <summary>
        /// Set on clients by the versus packet and read back with IsFieldChosen.
        /// </summary>
        protected bool m_bFieldChosen;

        /// <summary>
        /// AllGamers index of the gamer who opened the pause menu. The host sets it from client
        /// requests and sends it in menu packets, and it drives which side may move the menus while
        /// paused.
        /// </summary>
        protected int m_i32PauseGamer;
        /// <summary>
        /// The local gamer's pause request. Clients send it in both game and menu packets.
        /// </summary>
        protected bool m_bWantPause;
        
        /// <summary>
        /// AllGamers index of the gamer whose view of the ball is taken as authoritative. It is
        /// compared directly with hero indices, which works because slot numbers equal AllGamers
        /// positions.
        /// </summary>
        protected int m_i32BallController;
        /// <summary>
        /// Set when the local player claims the ball. The next game packet sends the claim once and
        /// clears the flag.
        /// </summary>
        protected bool m_bWantBall;
        /// <summary>
        /// Tick date of the newest accepted ball-control claim. Only a claim with a strictly later
        /// date replaces it, so the most recent claim wins whatever order the packets arrive in.
        /// </summary>
        protected long m_DateBallControl;

        /// <summary>
        /// Ring buffer of up to 100 clock-offset samples in milliseconds, each being host clock
        /// minus client clock plus half the round trip. It is allocated by
        /// InitDeltaTimeClientServer.
        /// </summary>
        protected float[] m_aDeltaTimes;
        /// <summary>
        /// How many buffer slots hold real samples. It grows to the buffer length and then stays
        /// there, and it divides the sum in the average.
        /// </summary>
        protected int m_i32DeltaTimeNb;
        /// <summary>
        /// Running total of the samples now in the buffer. It is updated incrementally and
        /// recomputed from scratch each time the index wraps.
        /// </summary>
        protected float m_fDeltaTimeSum;
        /// <summary>
        /// Next slot to overwrite in m_aDeltaTimes.
        /// </summary>
        protected int m_i32DeltaTimeCurrentIndex;

        /// <summary>
        /// When set, a client appends one stun value per hero to each game packet.
        /// </summary>
        protected bool m_bAddStun;
        /// <summary>
        /// Per-hero stun values indexed by hero number. Four slots, so the loops that walk m_lHero
        /// assume four heroes at most.
        /// </summary>
        protected float[] m_afStunValues = new float[4];

        /// <summary>
        /// Latest estimate of one-way delay in seconds. It feeds ball prediction and GetLatency.
        /// </summary>
        protected float m_fLatency;

        /// <summary>
        /// Private, so the only instance comes from GetInstance. It subscribes to invite acceptance
        /// at once, so invites are handled even before any session exists.
        /// </summary>
        private CNetworkManager()
        {
            InvitesGame();
        }

        /// <summary>
        /// An explicit static constructor, even an empty one, keeps the type from being marked
        /// beforefieldinit, so static field initializers run on first access to the type.
        /// </summary>
        static CNetworkManager() { }

        /// <summary>
        /// Creates the instance on the first call, which also registers the invite handler, and
        /// returns the same object on every later call.
        /// </summary>
        public static CNetworkManager GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new CNetworkManager();
            }
            return m_Instance;
        }

        /// <summary>
        /// True from a successful create, join or invite until KillSession, SessionEnded or a
        /// failed join clears the session.
        /// </summary>
        public bool IsWorking()
        {
            return (m_NetworkSession != null);
        }

        /// <summary>
        /// Reads the session directly, so callers must check IsWorking first; with no session this
        /// throws a NullReferenceException.
        /// </summary>
        public bool IsHost()
        {
            return m_NetworkSession.IsHost;
        }

        /// <summary>
        /// NetworkSession.InviteAccepted is a static event, so the handler fires whether or not a
        /// session is open at that moment.
        /// </summary>
        public void InvitesGame()
        {
            NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(InviteAcceptedEventHandler);
        }

        /// <summary>
        /// Does nothing until a session exists. All per-frame network work, sending and receiving,
        /// happens inside UpdateNetworkSession.
        /// </summary>
        public void Update(CTimeManager a_Time)
        {
            if (m_NetworkSession != null)
            {           
                UpdateNetworkSession();
            }
        }

        /// <summary>
        /// Starts a PlayerMatch session hosted by this machine. It clears the client slots, asks
        /// for sign-in if nobody is signed in, and collects the signed-in gamers allowed online. If
        /// none qualify it shows the MessageGold text and returns. Otherwise it creates the session
        /// with 0 private slots, hooks its events, opens it to join-in-progress and assigns a slot
        /// to each local gamer.
        /// </summary>
        public void CreateSession()
        {
            int i;
            // Clears all four slots, so stale machines from an earlier session cannot be taken as
            // connected players.
            for (i = 0; i < 4; ++i)
            {
                CGame.m_aClientState[i].m_iPlayerIndex = 0;
                CGame.m_aClientState[i].m_Machine = null;
            }

            // Zeroed so that CheckClients measures drops against this session's counts only.
            m_ui32PlayerNumberPrecFrame = 0;

            // ShowSignIn opens the guide without waiting, so on this call the gamer list stays
            // empty. The guide is then visible, which also suppresses the message box below and
            // leads to a quiet return.
            if (Gamer.SignedInGamers.Count == 0 && !Guide.IsVisible)
            {
                Guide.ShowSignIn((int)m_ui32LocalGamersMax, false);
            }

            // Collects gamers that are both allowed online sessions and signed in online. A
            // non-guest is inserted at the front only while the first entry is a guest; for
            // example guest A then B gives [B, A], and guests A and C then D gives [D, A, C]. So
            // the first entry is a non-guest whenever any qualifying non-guest exists.
            int iGoldMemberCount = 0;
            List<SignedInGamer> aGamerList = new List<SignedInGamer>();
            for (i = 0; i < Gamer.SignedInGamers.Count; ++i)
            {
                SignedInGamer signedInGamer = Gamer.SignedInGamers[i];
                if (signedInGamer.Privileges.AllowOnlineSessions && signedInGamer.IsSignedInToLive)
                {
                    iGoldMemberCount++;
                    if (aGamerList.Count > 0 && aGamerList[0].IsGuest && !signedInGamer.IsGuest)
                    {
                        aGamerList.Insert(0, signedInGamer);
                    }
                    else
                    {
                        aGamerList.Add(signedInGamer);
                    }
                }
            }
            // No qualifying gamer, so no session is created and the delta-time buffer is left as
            // it was.
            if (iGoldMemberCount == 0)
            {
                if (!Guide.IsVisible)
                {
                    Guide.BeginShowMessageBox(CLocalization.GetLocText(ELocText.MessageGoldTitle),
                                              CLocalization.GetLocText(ELocText.MessageGoldMsg),
                                              new string[] { "OK" },
                                              0,
                                              MessageBoxIcon.Alert,
                                              null,
                                              null);
                }
                return;
            }

            m_ui32LocalGamersMax = 4;
            // Each gamer in aGamerList joins as a local gamer of the new session. Up to
            // m_ui32GamersMax players are allowed in total, with no private slots and no session
            // properties.
            m_NetworkSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, aGamerList, (int)m_ui32GamersMax, 0, null);

            if (m_NetworkSession != null)
            {
                // Hooking here means GamerJoined fires for gamers arriving later and sets their
                // slot and Tag.
                HookSessionEvents();
                // Must stay true for clients to keep the session: JoinSession disposes any joined
                // session that reports false. StopNewPlayers turns it off.
                m_NetworkSession.AllowJoinInProgress = true;

                int iIndex;
                // Slot number equals the gamer's position in AllGamers; for example a local gamer
                // at position 1 fills m_aClientState[1] with index 1 and its machine.
                foreach (LocalNetworkGamer LocalGamer in m_NetworkSession.LocalGamers)
                {
                    iIndex = m_NetworkSession.AllGamers.IndexOf(LocalGamer);
                    CGame.m_aClientState[iIndex].m_iPlayerIndex = iIndex;
                    CGame.m_aClientState[iIndex].m_Machine = LocalGamer.Machine;    
                }

                // Reset so that no value from an earlier session feeds ball prediction.
                m_fLatency = 0;              
            }

            // Reached whether or not Create succeeded, but not after the early return above. It
            // empties the offset buffer and stamps m_DateBallControl with now, so older control
            // claims are refused.
            InitDeltaTimeClientServer();
        }

        /// <summary>
        /// Joins the session at a_ui32SessionIndex in a fresh search result. It clears the slots,
        /// asks for sign-in when needed, refuses if the first profile-manager player lacks online
        /// privileges, and builds the same ordered gamer list as CreateSession. Because the search
        /// runs again here, an index taken from an earlier GetServerNumber call can now be out of
        /// range, and that case shows the MessageNoSession text.
        /// </summary>
        public void JoinSession(uint a_ui32SessionIndex)
        {
            // Same slot reset as CreateSession. Slots are later filled by GamerJoined as the
            // session reports its gamers.
            for (int i = 0; i < 4; ++i)
            {
                CGame.m_aClientState[i].m_iPlayerIndex = 0;
                CGame.m_aClientState[i].m_Machine = null;
            }
            
            if (Gamer.SignedInGamers.Count == 0 && !Guide.IsVisible)
            {
                Guide.ShowSignIn((int)m_ui32LocalGamersMax, false);
            }
            // With nobody signed in, joining is skipped and only the delta-time state is reset.
            if (Gamer.SignedInGamers.Count > 0)
            {
                // Only the first player known to CProfileManager is checked here. The per-gamer
                // filter below still drops anyone without online privileges.
                if (!CProfileManager.GetSignedInPlayer(0).Privileges.AllowOnlineSessions && !Guide.IsVisible)
                {
                    Guide.BeginShowMessageBox(CLocalization.GetLocText(ELocText.MessageGoldTitle),
                                              CLocalization.GetLocText(ELocText.MessageGoldMsg),
                                              new string[] { "OK" },
                                              0,
                                              MessageBoxIcon.Alert,
                                              null,
                                              null);
                    return;
                }

                List<SignedInGamer> aGamerList = new List<SignedInGamer>();
                for (int i = 0; i < Gamer.SignedInGamers.Count; ++i)
                {
                    SignedInGamer signedInGamer = Gamer.SignedInGamers[i];
                    if (signedInGamer.Privileges.AllowOnlineSessions && signedInGamer.IsSignedInToLive)
                    {
                        if (aGamerList.Count > 0 && aGamerList[0].IsGuest && !signedInGamer.IsGuest)
                        {
                            aGamerList.Insert(0, signedInGamer);
                        }
                        else
                        {
                            aGamerList.Add(signedInGamer);
                        }
                    }
                }
                // The using block disposes the search results after the join, so avnc[...] must be
                // used inside it.
                using (AvailableNetworkSessionCollection avnc = NetworkSession.Find(NetworkSessionType.PlayerMatch, aGamerList, null))
                {
                    // The index is unsigned, so only the upper bound needs a check; for example
                    // with 2 sessions found, an index of 2 or more shows the MessageNoSession text
                    // and returns.
                    if (a_ui32SessionIndex >= avnc.Count)
                    {
                        if (!Guide.IsVisible)
                        {
                            Guide.BeginShowMessageBox(CLocalization.GetLocText(ELocText.MessageNoSessionTitle),
                                                      CLocalization.GetLocText(ELocText.MessageNoSessionMsg),
                                                      new string[] { "OK" },
                                                      0,
                                                      MessageBoxIcon.Alert,
                                                      null,
                                                      null);
                        }
                        return;
                    }
                    m_NetworkSession = NetworkSession.Join(avnc[(int)a_ui32SessionIndex]);
                    // A session that no longer accepts join-in-progress, as after the host calls
                    // StopNewPlayers, is disposed at once and the client stays without a session.
                    if (m_NetworkSession != null && m_NetworkSession.AllowJoinInProgress)
                    {
                        HookSessionEvents();
                        m_fLatency = 0;
                    }
                    else
                    {
                        if (m_NetworkSession != null)
                        {
                            m_NetworkSession.Dispose();
                        }
                        m_NetworkSession = null;
                    }
                }
            }

            // Reached after a join attempt and also when nobody is signed in, so the offset buffer
            // and control date are always fresh for the next session.
            InitDeltaTimeClientServer();
        }

        /// <summary>
        /// Safe to call with no session. It disposes the current session and clears the field, so
        /// IsWorking turns false and Update stops touching the network.
        /// </summary>
        public void KillSession()
        {
            if (m_NetworkSession != null)
            {
                m_NetworkSession.Dispose();
                m_NetworkSession = null;
            }
        }

        /// <summary>
        /// Any open session is disposed before joining the invited one, because this object tracks
        /// only one session. The join uses the local gamer limit, and events are hooked only when
        /// the join returns a session.
        /// </summary>
        void InviteAcceptedEventHandler(object a_Sender, InviteAcceptedEventArgs a_EvtArgs)
        {
            if (m_NetworkSession != null)
            {
                m_NetworkSession.Dispose();
                m_NetworkSession = null;
            }

            m_NetworkSession = NetworkSession.JoinInvited((int)m_ui32LocalGamersMax);
            if (m_NetworkSession != null)
            {
                HookSessionEvents();
            }

            // Runs even when JoinInvited returns null, so the offset buffer is always allocated
            // after an invite.
            InitDeltaTimeClientServer();
        }

        /// <summary>
        /// Must run once for each new session object; the handlers belong to that object and are
        /// dropped with it on Dispose.
        /// </summary>
        void HookSessionEvents()
        {
            m_NetworkSession.GamerJoined += GamerJoinedEventHandler;
            m_NetworkSession.SessionEnded += SessionEndedEventHandler;
        }

        /// <summary>
        /// Gives a newly reported gamer the slot matching its AllGamers position and stores that
        /// slot in Gamer.Tag. UpdateLocalGamer and ServerReadInputFromClients later recover it with
        /// an 'as' cast, and a gamer with no Tag yet sends nothing. For example the third gamer in
        /// AllGamers gets m_aClientState[2].
        /// </summary>
        void GamerJoinedEventHandler(object a_Sender, GamerJoinedEventArgs a_EvtArgs)
        {
            int iIndex = m_NetworkSession.AllGamers.IndexOf(a_EvtArgs.Gamer);

            CGame.m_aClientState[iIndex].m_iPlayerIndex = iIndex;
            CGame.m_aClientState[iIndex].m_Machine = a_EvtArgs.Gamer.Machine;

            a_EvtArgs.Gamer.Tag = CGame.m_aClientState[iIndex];
        }

        /// <summary>
        /// XNA raises session events from inside NetworkSession.Update, so this runs during
        /// UpdateNetworkSession. Clearing the field here makes that method's null check right
        /// afterwards send the menu back to MENU_START.
        /// </summary>
        void SessionEndedEventHandler(object a_Sender, NetworkSessionEndedEventArgs a_EvtArgs)
        {
            if (!Guide.IsVisible)
            {
                Guide.BeginShowMessageBox(CLocalization.GetLocText(ELocText.MessageSessionEndedTitle),
                                          CLocalization.GetLocText(ELocText.MessageSessionEndedMsg),
                                          new string[] { "OK" },
                                          0,
                                          MessageBoxIcon.Alert,
                                          null,
                                          null);
            }

            m_NetworkSession.Dispose();
            m_NetworkSession = null;
        }

        /// <summary>
        /// Per-frame order: clients write and send their packets, then the host sends its state and
        /// counts players, NetworkSession.Update moves the traffic and raises events, and then
        /// incoming packets are read. Reading after Update lets packets from this frame's exchange
        /// be processed; a drop in players or an ended session leads to the start menu.
        /// </summary>
        void UpdateNetworkSession()
        {
            foreach (LocalNetworkGamer Gamer in m_NetworkSession.LocalGamers)
            {
                UpdateLocalGamer(Gamer);
            }

            bool bStillWorking = true;
            // Only the host broadcasts state and watches for players leaving.
            if (m_NetworkSession.IsHost)
            {
                UpdateServer();
                bStillWorking = CheckClients();
            }

            // Must run between the sends and the reads. It also raises GamerJoined and
            // SessionEnded, which change the slots or clear the session.
            m_NetworkSession.Update();

            // A lost player ends the session for the host; the null check below then returns the
            // menu to start.
            if (!bStillWorking)
            {
                KillSession();
            }

            if (m_NetworkSession != null)
            {
                foreach (LocalNetworkGamer Gamer in m_NetworkSession.LocalGamers)
                {
                    // The host gamer decodes client input; on a client machine each local gamer
                    // decodes the host's state.
                    if (Gamer.IsHost)
                    {
                        ServerReadInputFromClients(Gamer);
                    }
                    else
                    {
                        ClientReadGameStateFromServer(Gamer);
                    }   
                }
            }
            else
            {
                // Reached when the session was killed or ended during this frame.
                CGame.m_StateMachine.SetStateCurrentIndex((int)EMenuIndex.MENU_START);
            }
        }

        /// <summary>
        /// Builds and sends one packet from a client gamer to the host. The packet starts with a
        /// timestamp in estimated host time, then the EClientPacketType byte, then a layout chosen
        /// by the current menu: game, hero selection or any other menu. Host gamers and gamers with
        /// no slot in their Tag send nothing.
        /// </summary>
        void UpdateLocalGamer(LocalNetworkGamer a_Gamer)
        {       
            CClientState hero = a_Gamer.Tag as CClientState;
            if (m_NetworkSession.IsHost || hero == null)
            {
                return;
            }

            // Local now shifted by the average offset in milliseconds, so the value approximates
            // the host's clock. For example, if the host runs 250 ms ahead, the average is about
            // +250 and the stamp lands near host time, letting the host turn the difference into a
            // latency.
            m_PacketWriter.Write((DateTime.Now + TimeSpan.FromMilliseconds(GetAverageDeltaTimeClientServer())).Ticks);

            EMenuIndex eMenuIndex;
            HalfSingle fPowerGauge;
            HalfVector2 v2HalfPosition;
            HalfVector2 v2HalfVelocity;

            if (hero != null)
            {
                // Refreshes the slot's position, velocity and state before they are packed below.
                hero.Update();
                eMenuIndex = (EMenuIndex)CGame.m_StateMachine.GetStateCurrentIndex();

                switch (eMenuIndex)
                {
                    // Game layout, in order: hero position and velocity, state byte, power gauge,
                    // pause request, ball claim with its date when present, ball position,
                    // velocity and launched flag, stun flag with per-hero values, three missile
                    // flags for a canon hero, then the end-of-point flag with a losing-side flag.
                    // ServerReadInputFromClients reads the same fields in this exact order.
                    case EMenuIndex.MENU_GAME:
                        m_PacketWriter.Write((byte)CNetworkManager.EClientPacketType.PACKET_TYPE_GAME);
                        
                        // HalfVector2 packs two 16-bit floats into one uint, so values keep about
                        // three significant digits and the magnitude must stay below 65504.
                        v2HalfPosition = new HalfVector2(hero.m_v2Position);
                        v2HalfVelocity = new HalfVector2(hero.m_v2Velocity);

                        m_PacketWriter.Write(v2HalfPosition.PackedValue);
                        m_PacketWriter.Write(v2HalfVelocity.PackedValue);
                        m_PacketWriter.Write((byte)hero.m_eState);

                        fPowerGauge = new HalfSingle(CGame.m_lHero[hero.m_iPlayerIndex].GetPowerGauge());
                        m_PacketWriter.Write(fPowerGauge.PackedValue);
                       
                        m_PacketWriter.Write(m_bWantPause);

                        m_PacketWriter.Write(m_bWantBall);
                        // The claim and its date go out once and the flag clears. The host accepts
                        // it only if the date is later than its current control date.
                        if (m_bWantBall)
                        {
                            m_PacketWriter.Write(m_DateBallControl);
                            m_bWantBall = false;
                        }
                            
                        // The local ball is sent every frame, but the host applies it only when
                        // this sender is the ball controller.
                        v2HalfPosition = new HalfVector2(CGame.m_aBall[0].GetPositionOnline());
                        v2HalfVelocity = new HalfVector2(CGame.m_aBall[0].GetVelocityOnline());
                        m_PacketWriter.Write(v2HalfPosition.PackedValue);
                        m_PacketWriter.Write(v2HalfVelocity.PackedValue);
                        m_PacketWriter.Write(CGame.m_aBall[0].GetLaunched());

                        // Unlike m_bWantBall this flag is not cleared here. The values keep going
                        // out each frame until SetAddStun changes it.
                        m_PacketWriter.Write(m_bAddStun);
                        if (m_bAddStun)
                        {
                            HalfSingle fStun;
                            for (int i = 0; i < CGame.m_lHero.Count; ++i)
                            {
                                fStun = new HalfSingle((float)m_afStunValues[i]);
                                m_PacketWriter.Write(fStun.PackedValue);
                            }
                        }

                        // The three missile flags are present only for a canon hero. The host
                        // applies the same test to the same player index, so the presence of these
                        // bytes must match on both sides.
                        if (CGame.m_aeHeroIndex[hero.m_iPlayerIndex] == EHero.HERO_CANON)
                        {
                            CHeroCanon heroCanon = (CHeroCanon)CGame.m_lHero[hero.m_iPlayerIndex];
                            m_PacketWriter.Write(heroCanon.GetMissile(0).IsAlive());
                            m_PacketWriter.Write(heroCanon.GetMissile(1).IsAlive());
                            m_PacketWriter.Write(heroCanon.GetMissile(2).IsAlive());
                        }

                        // The second flag is written only when a point ended this frame; true
                        // means the left team lost it.
                        bool bIsEndOfPoint = CGame.m_GameMgr.IsEndOfPointThisFrame();

                        m_PacketWriter.Write(bIsEndOfPoint);
                        if (bIsEndOfPoint)
                        {
                            m_PacketWriter.Write(CGame.m_GameMgr.GetLosingTeam() == Team.Team_Left);
                        }
                        break;

                    // Selection layout: player index, chosen hero, validation flag and current
                    // menu, matching the PACKET_TYPE_SELEC_PERSO reader on the host.
                    case EMenuIndex.MENU_HERO_SELECTION:
                        m_PacketWriter.Write((byte)CNetworkManager.EClientPacketType.PACKET_TYPE_SELEC_PERSO);                       
                        m_PacketWriter.Write((byte)hero.m_iPlayerIndex);
                        m_PacketWriter.Write((byte)hero.m_iHeroChosen);
                        m_PacketWriter.Write(hero.m_bValidPerso);
                        m_PacketWriter.Write((byte)hero.m_iCurrentMenu);
                        break;

                    // Menu layout for every other menu: player index, loading-complete flag,
                    // current menu, highlighted button and pause request. The host reads the pause
                    // request only from the gamer who owns the pause.
                    default:
                        m_PacketWriter.Write((byte)CNetworkManager.EClientPacketType.PACKET_TYPE_MENU);
                        m_PacketWriter.Write((byte)hero.m_iPlayerIndex);
                        m_PacketWriter.Write(hero.m_bLoadingComplete);
                        m_PacketWriter.Write((byte)hero.m_iCurrentMenu);
                        m_PacketWriter.Write((byte)CGame.m_StateMachine.GetButtonCurrentIndex());
                        m_PacketWriter.Write(m_bWantPause);
                        break;
                }
                // InOrder keeps packets in order but does not resend lost ones, which is why full
                // state goes out every frame.
                a_Gamer.SendData(m_PacketWriter, SendDataOptions.InOrder, m_NetworkSession.Host);
            }
        }

        /// <summary>
        /// Builds the host's packet for this frame: menu index, host timestamp and
        /// EServerPacketType, followed by the layout for the current menu. The packet is built once
        /// and sent to each remote non-guest gamer. Each case here has a matching case in
        /// ClientReadGameStateFromServer that must read the same fields in the same order.
        /// </summary>
        void UpdateServer()
        {
            // Updates server-side state before anything is read for the packet.
            CGame.m_ServerState.Update();
            EMenuIndex eMenuIndex = (EMenuIndex)CGame.m_StateMachine.GetStateCurrentIndex();

            // Written first so a client can follow the host's menu before reading the rest of the
            // packet.
            m_PacketWriter.Write((byte)CGame.m_StateMachine.GetStateCurrentIndex());
            // The host's own clock. Clients use it both for latency and as a new offset sample.
            m_PacketWriter.Write(DateTime.Now.Ticks);
            
            switch (eMenuIndex)
            {
                // Four pairs of chosen hero and validation flag, one pair per player slot 0 to 3.
                case EMenuIndex.MENU_HERO_SELECTION:
                    m_PacketWriter.Write((byte)CNetworkManager.EServerPacketType.PACKET_TYPE_SELEC_PERSO);

                    CMenuStateHeroSelection heroSelection = (CMenuStateHeroSelection)CGame.m_StateMachine.GetStateCurrent();
                    m_PacketWriter.Write((byte)heroSelection.GetHeroChosen(0));
                    m_PacketWriter.Write(heroSelection.IsHeroValidation(0));
                    m_PacketWriter.Write((byte)heroSelection.GetHeroChosen(1));
                    m_PacketWriter.Write(heroSelection.IsHeroValidation(1));
                    m_PacketWriter.Write((byte)heroSelection.GetHeroChosen(2));
                    m_PacketWriter.Write(heroSelection.IsHeroValidation(2));
                    m_PacketWriter.Write((byte)heroSelection.GetHeroChosen(3));
                    m_PacketWriter.Write(heroSelection.IsHeroValidation(3));
                    break;

                // Highlighted button followed by six option values. Each is cast to a byte, so a
                // value must lie in 0 to 255 to arrive unchanged; for example 300 would arrive as
                // 44.
                case EMenuIndex.MENU_PARAMS:
                    m_PacketWriter.Write((byte)CNetworkManager.EServerPacketType.PACKET_TYPE_PARAMS);

                    m_PacketWriter.Write((byte)CGame.m_StateMachine.GetButtonCurrentIndex());
                    CMenuStateParams menuParams = (CMenuStateParams)CGame.m_StateMachine.GetStateCurrent();
                    m_PacketWriter.Write((byte)menuParams.GetButtonValue(0));
                    m_PacketWriter.Write((byte)menuParams.GetButtonValue(1));
                    m_PacketWriter.Write((byte)menuParams.GetButtonValue(2));
                    m_PacketWriter.Write((byte)menuParams.GetButtonValue(3));
                    m_PacketWriter.Write((byte)menuParams.GetButtonValue(4));
                    m_PacketWriter.Write((byte)menuParams.GetButtonValue(5));
                    break;

                // Game layout: the two flag words, four values per hero, ball controller and
                // control date, ball position and velocity, score bytes when a point was scored,
                // the current field's block, and one stun value per hero.
                case EMenuIndex.MENU_GAME:
                    m_PacketWriter.Write((byte)CNetworkManager.EServerPacketType.PACKET_TYPE_GAME);

                    // New, empty flag arrays each frame, so a bit not set below is sent as false.
                    CBitArray baSimpleFlags = new CBitArray();
                    CBitArray baComplexFlags = new CBitArray();
                                                          
                    int iHeroesNb = CGame.m_lHero.Count;
                    for (int i = 0; i < iHeroesNb; ++i)
                    {
                        CClientState HeroState = CGame.m_aClientState[i];
                        CHero hero = CGame.m_lHero[i];

                        // Missile flags are also stored in the host's own slot and then copied to
                        // bits 3*i to 3*i+2; for example hero 1's missiles land on bits 3, 4 and
                        // 5.
                        if (CGame.m_aeHeroIndex[i] == EHero.HERO_CANON)
                        {
                            HeroState.m_baMissiles.SetBit(0, ((CHeroCanon)hero).GetMissile(0).IsAlive());
                            HeroState.m_baMissiles.SetBit(1, ((CHeroCanon)hero).GetMissile(1).IsAlive());
                            HeroState.m_baMissiles.SetBit(2, ((CHeroCanon)hero).GetMissile(2).IsAlive());

                            baComplexFlags.SetBit(3*i, HeroState.m_baMissiles.GetBit(0));
                            baComplexFlags.SetBit(3*i + 1, HeroState.m_baMissiles.GetBit(1));
                            baComplexFlags.SetBit(3*i + 2, HeroState.m_baMissiles.GetBit(2));
                        }
                    }

                    // The cast requires the running game mode to be a CNormalMode; any other mode
                    // throws InvalidCastException here.
                    CNormalMode currentMode = (CNormalMode)CGame.GetCurrentGameMode();
                    // This bit also tells the client to read the four score bytes appended further
                    // down, so bit and bytes must agree.
                    bool bIsPointScoredThisFrame = currentMode.IsScoreChangedThisFrame();
                    baSimpleFlags.SetBit((int)ESimpleFlagIndex.BIT_POINT_SCORING, bIsPointScoredThisFrame);

                    // The city field fills the bonus bit, and the snow field fills the
                    // thrower-side and missile-active bits; other fields leave them false.
                    if (CGame.m_CurrentField is CFieldCity)
                    {
                        CFieldCity field = (CFieldCity)CGame.m_CurrentField;
                        baSimpleFlags.SetBit((int)ESimpleFlagIndex.BIT_BONUS_CATCHED, field.IsBonusCatched());
                    }
                    else if (CGame.m_CurrentField is CFieldSnow)
                    {
                        CFieldSnow field = (CFieldSnow)CGame.m_CurrentField;
                        baSimpleFlags.SetBit((int)ESimpleFlagIndex.BIT_THROWER_SIDE, field.IsThrowerLeftSide());
                        baComplexFlags.SetBit((int)EComplexFlagIndex.BIT_MSG_ACTIVE, field.GetMissileAlive());
                    }

                    bool bIsEndOfPoint = CGame.m_GameMgr.IsEndOfPointThisFrame();
                    baComplexFlags.SetBit((int)EComplexFlagIndex.BIT_END_OF_POINT, bIsEndOfPoint);
                    // The losing-side bit is always written, but the client reads it only when the
                    // end-of-point bit is set.
                    baComplexFlags.SetBit((int)EComplexFlagIndex.BIT_LOSING_TEAM, CGame.m_GameMgr.GetLosingTeam() == Team.Team_Left);
                    baComplexFlags.SetBit((int)EComplexFlagIndex.BIT_BALL_LAUNCHED, CGame.m_aBall[0].GetLaunched());

                    // Each flag word goes out as one integer and is read back with ReadInt32.
                    m_PacketWriter.Write(baSimpleFlags.GetArray());
                    m_PacketWriter.Write(baComplexFlags.GetArray());
                                
                    HalfVector2 v2HalfPosition;
                    HalfVector2 v2HalfVelocity;
                    HalfSingle fPowerGauge;

                    // Slots of heroes played on this machine are refreshed from the live heroes.
                    // Remote heroes keep the values last received from their own client, so the
                    // host relays each client's hero to everyone else.
                    for (int i = 0; i < iHeroesNb; ++i)
                    {
                        CHero hero = CGame.m_lHero[i];
                        CClientState HeroState = CGame.m_aClientState[i];
                        
                        //Mettre a jour la structure CClientState pour le Serveur(hote et/ou local)
                        if (CGame.IsLocalGamer(i))
                        {
                            HeroState.m_v2Position = hero.GetPosition();
                            HeroState.m_v2Velocity = hero.GetVelocity();
                            HeroState.m_eState = hero.GetState();
                        }

                        // Each hero costs 4 + 4 + 1 + 2 = 11 bytes: packed position, packed
                        // velocity, state byte and half-precision power gauge.
                        v2HalfPosition = new HalfVector2(HeroState.m_v2Position);
                        v2HalfVelocity = new HalfVector2(HeroState.m_v2Velocity);
                        fPowerGauge = new HalfSingle(hero.GetPowerGauge());

                        m_PacketWriter.Write(v2HalfPosition.PackedValue);
                        m_PacketWriter.Write(v2HalfVelocity.PackedValue);
                        m_PacketWriter.Write((byte)HeroState.m_eState);
                        m_PacketWriter.Write(fPowerGauge.PackedValue);

                    }              
                       
                    // The controller goes out as a byte, so indices above 255 would wrap. Clients
                    // take it only when the date is later than their own control date.
                    m_PacketWriter.Write((byte)m_i32BallController);
                    m_PacketWriter.Write(m_DateBallControl);

                    // The host's online view of the ball. Clients with no local controller
                    // extrapolate from it using their latency.
                    CBall ball = CGame.m_aBall[0];
                    v2HalfPosition = new HalfVector2(ball.GetPositionOnline());
                    v2HalfVelocity = new HalfVector2(ball.GetVelocityOnline());

                    m_PacketWriter.Write(v2HalfPosition.PackedValue);
                    m_PacketWriter.Write(v2HalfVelocity.PackedValue);

                    
                    // After the final point, the second and fourth bytes carry the points in the
                    // last set instead of the current points. Each team gets a sets byte followed
                    // by a points byte.
                    if (bIsPointScoredThisFrame)
                    {
                        bool bIsGameOver = currentMode.GetScoreManager().IsGameOver();
                        if (bIsGameOver)
                        {
                            m_PacketWriter.Write((byte)currentMode.GetNbSets(Team.Team_Left));
                            m_PacketWriter.Write((byte)currentMode.GetScoreManager().GetNbPointsInLastSet(Team.Team_Left));
                            m_PacketWriter.Write((byte)currentMode.GetNbSets(Team.Team_Right));
                            m_PacketWriter.Write((byte)currentMode.GetScoreManager().GetNbPointsInLastSet(Team.Team_Right));
                        }
                        else
                        {
                            m_PacketWriter.Write((byte)currentMode.GetNbSets(Team.Team_Left));
                            m_PacketWriter.Write((byte)currentMode.GetNbPoints(Team.Team_Left));
                            m_PacketWriter.Write((byte)currentMode.GetNbSets(Team.Team_Right));
                            m_PacketWriter.Write((byte)currentMode.GetNbPoints(Team.Team_Right));
                        }
                    }              
              
                    // Only one block follows, chosen by the same jungle, city, snow test the
                    // client runs, so both sides must be on the same field type.
                    if (CGame.m_CurrentField is CFieldJungle)
                    {
                        CFieldJungle field = (CFieldJungle)CGame.m_CurrentField;
                        HalfVector2 v2Pos = new HalfVector2(field.GetMonkeyPosition());
                        HalfVector2 v2Target = new HalfVector2(field.GetMonkeyPositionTarget());
                        m_PacketWriter.Write(v2Pos.PackedValue);
                        m_PacketWriter.Write(v2Target.PackedValue);
                        m_PacketWriter.Write((byte)field.GetMonkeyAction());
                    }
                    else if (CGame.m_CurrentField is CFieldCity)
                    {
                        CFieldCity field = (CFieldCity)CGame.m_CurrentField;    
                        // Balloon and bar positions lose their Z component and travel as packed 2D
                        // vectors, followed by the bar state and the index of the hero who caught
                        // the bonus.
                        Vector3 v3BallonPos = field.GetBalloonPosition();
                        Vector3 v3BarPos = field.GetBarPosition();
                        Vector2 v2BalloonPos = new Vector2(v3BallonPos.X, v3BallonPos.Y);
                        Vector2 v2BarPos = new Vector2(v3BarPos.X, v3BarPos.Y);

                        HalfVector2 v2HalfBalloonPos = new HalfVector2(v2BalloonPos);
                        HalfVector2 v2HalfBarPos = new HalfVector2(v2BarPos);
                        m_PacketWriter.Write(v2HalfBalloonPos.PackedValue);
                        m_PacketWriter.Write(v2HalfBarPos.PackedValue);
                        m_PacketWriter.Write((byte)field.GetBarState());
                        m_PacketWriter.Write((byte)field.GetHeroCatchPowerBarIndex());
                    }
                    else if (CGame.m_CurrentField is CFieldSnow)
                    {
                        // Snowball position and velocity, the missile position taken from the spec
                        // position's X and Y, and the thrower state, in that order.
                        CFieldSnow field = (CFieldSnow)CGame.m_CurrentField;                       
                        Vector3 v3SpecPos = field.GetSpecPosition();
                        Vector2 v2BallPosition = field.GetBallPosition();
                        Vector2 v2BallVelocity = field.GetBallVelocity();
                        Vector2 v2MissilePos = new Vector2(v3SpecPos.X, v3SpecPos.Y);

                        HalfVector2 v2HalfBallPosition = new HalfVector2(v2BallPosition);
                        HalfVector2 v2HalfBallVelocity = new HalfVector2(v2BallVelocity);
                        HalfVector2 v2HalfMissilePos = new HalfVector2(v2MissilePos);

                        m_PacketWriter.Write(v2HalfBallPosition.PackedValue);
                        m_PacketWriter.Write(v2HalfBallVelocity.PackedValue);
                        m_PacketWriter.Write(v2HalfMissilePos.PackedValue);
                        m_PacketWriter.Write((byte)field.GetThrowerState());
                    }

                    // One stun value per hero in every game packet. Clients in the game menu add
                    // each of them as stun points on every packet they receive.
                    for (int i = 0; i < CGame.m_lHero.Count; ++i)
                    {
                        fPowerGauge = new HalfSingle((float)m_afStunValues[i]);
                        m_PacketWriter.Write(fPowerGauge.PackedValue);
                    }

                    break;

                // Stats layout: highlighted button, two score bytes, then 16 per-player bytes
                // grouped by statistic, covering points won, faults, power uses and aces for
                // players 0 to 3.
                case EMenuIndex.MENU_GAME_OVER:
                    m_PacketWriter.Write((byte)CNetworkManager.EServerPacketType.PACKET_TYPE_STATS);

                    m_PacketWriter.Write((byte)CGame.m_StateMachine.GetButtonCurrentIndex());

                    CScoreManager scoreManager = ((CNormalMode)CGame.GetCurrentGameMode()).GetScoreManager();
                    // With a single-set match the score is the points in that set; otherwise it is
                    // the sets won. The client makes the same choice from its own game config, so
                    // both configs must agree.
                    if (CGame.m_GameMgr.GetGameConfig().GetSetNb() == 1)
                    {
                        m_PacketWriter.Write((byte)scoreManager.GetNbPointsInLastSet(Team.Team_Left));
                        m_PacketWriter.Write((byte)scoreManager.GetNbPointsInLastSet(Team.Team_Right));
                    }
                    else
                    {
                        m_PacketWriter.Write((byte)scoreManager.GetNbSets(Team.Team_Left));
                        m_PacketWriter.Write((byte)scoreManager.GetNbSets(Team.Team_Right));
                    }

                    CGameStats stats = CGame.m_GameMgr.GetGameStats();
                    m_PacketWriter.Write((byte)stats.m_ui32WinPointNb[0]);
                    m_PacketWriter.Write((byte)stats.m_ui32WinPointNb[1]);
                    m_PacketWriter.Write((byte)stats.m_ui32WinPointNb[2]);
                    m_PacketWriter.Write((byte)stats.m_ui32WinPointNb[3]);

                    m_PacketWriter.Write((byte)stats.m_ui32FaultNb[0]);
                    m_PacketWriter.Write((byte)stats.m_ui32FaultNb[1]);
                    m_PacketWriter.Write((byte)stats.m_ui32FaultNb[2]);
                    m_PacketWriter.Write((byte)stats.m_ui32FaultNb[3]);
                
                    m_PacketWriter.Write((byte)stats.m_ui32PowerUseNb[0]);
                    m_PacketWriter.Write((byte)stats.m_ui32PowerUseNb[1]);
                    m_PacketWriter.Write((byte)stats.m_ui32PowerUseNb[2]);
                    m_PacketWriter.Write((byte)stats.m_ui32PowerUseNb[3]);

                    m_PacketWriter.Write((byte)stats.m_ui32AceNb[0]);
                    m_PacketWriter.Write((byte)stats.m_ui32AceNb[1]);
                    m_PacketWriter.Write((byte)stats.m_ui32AceNb[2]);
                    m_PacketWriter.Write((byte)stats.m_ui32AceNb[3]);
                    break;

                // A flag telling whether a game mode exists, followed by the field index only when
                // it does.
                case EMenuIndex.MENU_VERSUS:
                    m_PacketWriter.Write((byte)CNetworkManager.EServerPacketType.PACKET_TYPE_VERSUS);

                    bool bGameStateExist = (CGame.GetCurrentGameMode() != null);
                    m_PacketWriter.Write(bGameStateExist);
                    if (bGameStateExist)
                    {
                        m_PacketWriter.Write((byte)((CNormalMode)CGame.GetCurrentGameMode()).GetFieldIndex());
                    }
                    break;

                // Every other menu sends the pause owner and the highlighted button, both as
                // bytes.
                default:
                    m_PacketWriter.Write((byte)CNetworkManager.EServerPacketType.PACKET_TYPE_MENU);

                    m_PacketWriter.Write((byte)m_i32PauseGamer);
                    m_PacketWriter.Write((byte)CGame.m_StateMachine.GetButtonCurrentIndex());
                    break;
            }
            
            // On the host machine the host gamer is local, which makes this cast valid; it is the
            // sender for every copy below.
            LocalNetworkGamer Gamer = (LocalNetworkGamer)m_NetworkSession.Host;
            // ToArray copies the whole stream regardless of position, and SetLength(0) empties it
            // so the next frame starts a new packet.
            byte[] aPacketData = ((MemoryStream)m_PacketWriter.BaseStream).ToArray();
            m_PacketWriter.BaseStream.SetLength(0);
            // Local gamers and guests get no copy, so each remote non-guest gamer receives the
            // same packet once.
            foreach (NetworkGamer CurGamer in m_NetworkSession.AllGamers)
            {
                if (!CurGamer.IsLocal && !CurGamer.IsGuest)
                {
                    Gamer.SendData(aPacketData, SendDataOptions.InOrder, CurGamer);
                }
            }
        }

        /// <summary>
        /// Host side: drains every client packet queued for the host gamer. Each packet gives a
        /// latency from its timestamp, then its type byte selects the game, selection or menu
        /// reader. Packets from local senders are ignored, because local heroes already run on the
        /// host.
        /// </summary>
        void ServerReadInputFromClients(LocalNetworkGamer a_Gamer)
        {
            while (a_Gamer.IsDataAvailable)
            {
                NetworkGamer Sender;
                a_Gamer.ReceiveData(m_PacketReader, out Sender);

                if (!Sender.IsLocal)
                {
                    // The slot placed in the sender's Tag by GamerJoinedEventHandler; the readers
                    // below write into it.
                    CClientState hero = Sender.Tag as CClientState;
                    long LongDateSender = m_PacketReader.ReadInt64();
                    // Clamps the received ticks to the DateTime range, because the DateTime
                    // constructor throws ArgumentOutOfRangeException outside it.
                    if (LongDateSender > DateTime.MaxValue.Ticks)
                    {
                        LongDateSender = DateTime.MaxValue.Ticks;
                    }
                    else if (LongDateSender < DateTime.MinValue.Ticks)
                    {
                        LongDateSender = DateTime.MinValue.Ticks;
                    }
                    DateTime DateSender = new DateTime(LongDateSender);
                    // Latency in seconds is host now minus the client's estimate of host time; for
                    // example a stamp 40 ms behind gives 0.04. A stamp ahead of host time gives a
                    // negative value.
                    m_fLatency = (float)((DateTime.Now - DateSender).TotalMilliseconds * 0.001f);

                    EClientPacketType packetType = (EClientPacketType)m_PacketReader.ReadByte();
                   
                    HalfVector2 v2HalfPosition;
                    HalfVector2 v2HalfVelocity;
                    bool bBallMoveAllowed;

                    switch (packetType)
                    {
                        case EClientPacketType.PACKET_TYPE_GAME:
                            // Ball changes from this packet are accepted only when it was stamped
                            // after the ball's last reinitialisation, so data from before a reset
                            // cannot move the new ball.
                            bBallMoveAllowed = CGame.m_aBall[0] != null && DateSender > CGame.m_aBall[0].GetDateLastReinit();

                            // Read in the exact order UpdateLocalGamer wrote the fields.
                            v2HalfPosition = new HalfVector2();
                            v2HalfPosition.PackedValue = m_PacketReader.ReadUInt32();
                            hero.m_v2Position = v2HalfPosition.ToVector2();

                            v2HalfVelocity = new HalfVector2();
                            v2HalfVelocity.PackedValue = m_PacketReader.ReadUInt32();
                            hero.m_v2Velocity = v2HalfVelocity.ToVector2();

                            hero.m_eState = (EHeroState)m_PacketReader.ReadByte();

                            HalfSingle powerGauge = new HalfSingle();
                            powerGauge.PackedValue = m_PacketReader.ReadUInt16();
                            float fPowerGauge = (float)powerGauge.ToSingle();

                            // Applied only when the index names an existing hero. The fields above
                            // are read either way, so the reader stays aligned with the rest of
                            // the packet.
                            if (CGame.m_lHero.Count > hero.m_iPlayerIndex && CGame.m_lHero[hero.m_iPlayerIndex] != null)
                            {
                                CHero heroCourant = CGame.m_lHero[hero.m_iPlayerIndex];
                                heroCourant.GetHeroController();

                                //MAJ CClientState Du serveur
                                CGame.m_aClientState[hero.m_iPlayerIndex].m_v2Position = hero.m_v2Position;
                                // Also copied into the host's own slot for that player, which
                                // UpdateServer relays to the other clients.
                                CGame.m_aClientState[hero.m_iPlayerIndex].m_v2Velocity = hero.m_v2Velocity;
                                CGame.m_aClientState[hero.m_iPlayerIndex].m_eState = hero.m_eState;

                                heroCourant.SetPosition(hero.m_v2Position);
                                heroCourant.SetVelocity(hero.m_v2Velocity);
                                heroCourant.SetState(hero.m_eState);
                                heroCourant.SetPowerGauge(fPowerGauge);
                            }
                            // A pause request is acted on only while the game itself is running.
                            // The requesting gamer becomes the pause owner and the host switches
                            // to the pause menu.
                            if (m_PacketReader.ReadBoolean())
                            {
                                if (CGame.m_StateMachine.GetStateCurrent() is CMenuStateGame)
                                {
                                    m_i32PauseGamer = m_NetworkSession.AllGamers.IndexOf(Sender);
                                    CGame.m_StateMachine.SetStateCurrentIndex((int)EMenuIndex.MENU_PAUSE);
                                }
                            }
                            // Example: with a current control date of 1000, a claim dated 1200
                            // takes control while a later-arriving claim dated 1100 is ignored.
                            // DistantCollision then gives the ball to the new controller.
                            if (m_PacketReader.ReadBoolean())
                            {
                                long longDateBallControl = m_PacketReader.ReadInt64();
                                if (longDateBallControl > m_DateBallControl)
                                {
                                    if (bBallMoveAllowed)
                                    {
                                        m_i32BallController = m_NetworkSession.AllGamers.IndexOf(Sender);
                                        m_DateBallControl = longDateBallControl;

                                        if (CGame.m_aBall[0] != null)
                                        {
                                            CGame.m_aBall[0].DistantCollision(m_i32BallController);
                                        }
                                    }
                                }        
                            }

                            //read ball position and velocity network packet
                            v2HalfPosition = new HalfVector2();
                            // Always read, even when unused, to keep the packet aligned.
                            v2HalfPosition.PackedValue = m_PacketReader.ReadUInt32();
                            Vector2 v2BallPosition = v2HalfPosition.ToVector2();

                            v2HalfVelocity = new HalfVector2();
                            v2HalfVelocity.PackedValue = m_PacketReader.ReadUInt32();
                            Vector2 v2BallVelocity = v2HalfVelocity.ToVector2();

                            //Verifier si le joueur de cet hote controle la balle et si la requete a tout de meme ete envoyee par le client
                            bool bHostControlBall = false;
                            int iHeroesNb = CGame.m_lHero.Count;
                            for (int i = 0; i < iHeroesNb; ++i)
                            {
                                if (CGame.IsLocalGamer(i) && m_i32BallController == i)
                                {
                                    bHostControlBall = true;
                                    break;
                                }
                            }
                            // The client's ball is trusted only when it holds control and no hero
                            // on the host does. It is then extrapolated by m_fLatency before it is
                            // applied.
                            if (!bHostControlBall && m_NetworkSession.AllGamers.IndexOf(Sender) == m_i32BallController)
                            {
                                if (bBallMoveAllowed)
                                {
                                    PredictBallPosition(CGame.m_aBall[0], v2BallPosition, v2BallVelocity, m_fLatency);
                                }
                            }

                            // If the client reports the ball as not launched while the host is
                            // already at the end of the point, the host's ball is marked not
                            // launched too.
                            bool bBallLaunched = m_PacketReader.ReadBoolean();
                            if (!bBallLaunched && CGame.m_GameMgr.IsEndOfPoint())
                            {
                                if (bBallMoveAllowed)
                                {
                                    CGame.m_aBall[0].SetLaunched(false);
                                }
                            }

                            // Holds the client's stun flag for this packet; when set, one stun
                            // value per hero follows and is added to that hero.
                            bool m_bAddStun = m_PacketReader.ReadBoolean();
                            if (m_bAddStun)
                            {
                                for (int i = 0; i < CGame.m_lHero.Count; ++i)
                                {
                                    powerGauge.PackedValue = m_PacketReader.ReadUInt16();
                                    float fStun = (float)powerGauge.ToSingle();
                                    CGame.m_lHero[i].AddStunPoints(fStun);
                                }
                            }
                            // Same canon test as the sender uses, so the three flags are read only
                            // when they were written.
                            if (CGame.m_aeHeroIndex[hero.m_iPlayerIndex] == EHero.HERO_CANON)
                            {
                                hero.m_baMissiles.SetBit(0, m_PacketReader.ReadBoolean());
                                hero.m_baMissiles.SetBit(1, m_PacketReader.ReadBoolean());
                                hero.m_baMissiles.SetBit(2, m_PacketReader.ReadBoolean());
                            }

                            // A client-reported point end is applied only when the host has not
                            // already ended the point and the packet is newer than the last ball
                            // reset. The losing team defaults to right, and the next flag switches
                            // it to left.
                            if (m_PacketReader.ReadBoolean())
                            {
                                Team teamLosingPoint = Team.Team_Right;

                                if (m_PacketReader.ReadBoolean())
                                    teamLosingPoint = Team.Team_Left;

                                if (!CGame.m_GameMgr.IsEndOfPoint() && bBallMoveAllowed)
                                {
                                    CGame.m_GameMgr.SetTeamLosePoint(CGame.m_aBall[0], teamLosingPoint);
                                    CGame.m_GameMgr.SetEndOfPointThisFrame(false);
                                }
                            }                
                            break;

                        // Indices of 4 or more end the case early; the unread bytes are dropped
                        // when the next packet is loaded.
                        case EClientPacketType.PACKET_TYPE_SELEC_PERSO:
                            int iHeroIndex = m_PacketReader.ReadByte();
                            if (iHeroIndex >= m_ui32GamersMax)
                            {
                                break;
                            }
                            // The sender's slot takes the player index from the packet.
                            hero.m_iPlayerIndex = iHeroIndex;
                            CGame.m_aClientState[iHeroIndex].m_iPlayerIndex = iHeroIndex;

                            hero.m_iHeroChosen = m_PacketReader.ReadByte();
                            hero.m_bValidPerso = m_PacketReader.ReadBoolean();
                            // The choice reaches the selection screen only while the host is
                            // showing it; otherwise it is just kept in the slot.
                            if (CGame.m_StateMachine.GetStateCurrent() is CMenuStateHeroSelection)
                            {
                                CMenuStateHeroSelection heroSelect = (CMenuStateHeroSelection)CGame.m_StateMachine.GetStateCurrent();
                                heroSelect.SetHeroChosen(hero.m_iPlayerIndex, hero.m_iHeroChosen);
                                heroSelect.SetHeroValidation(hero.m_iPlayerIndex, hero.m_bValidPerso);
                            }

                            hero.m_iCurrentMenu = m_PacketReader.ReadByte();
                            break;

                        // Records loading progress and menu position for the sender. The slot's
                        // loading flag is copied into the host's slot at the same index.
                        case EClientPacketType.PACKET_TYPE_MENU:
                            int iHeroIndexMenu = m_PacketReader.ReadByte();
                            if (iHeroIndexMenu >= m_ui32GamersMax)
                            {
                                break;
                            }
                            hero.m_iPlayerIndex = iHeroIndexMenu;
                            CGame.m_aClientState[iHeroIndexMenu].m_iPlayerIndex = iHeroIndexMenu;

                            hero.m_bLoadingComplete = m_PacketReader.ReadBoolean();
                            CGame.m_aClientState[hero.m_iPlayerIndex].m_bLoadingComplete = hero.m_bLoadingComplete;

                            hero.m_iCurrentMenu = m_PacketReader.ReadByte();
                           
                            int iButtonIndex = m_PacketReader.ReadByte();

                            // Only the pause owner steers the host's menus. A true pause request
                            // returns the host to the game and resets the owner to 0; otherwise
                            // the host copies the owner's menu and button.
                            if (m_i32PauseGamer == m_NetworkSession.AllGamers.IndexOf(Sender))
                            {
                                if (m_PacketReader.ReadBoolean())
                                {
                                    CGame.m_StateMachine.SetStateCurrentIndex((int)EMenuIndex.MENU_GAME);
                                    m_i32PauseGamer = 0;
                                }
                                else
                                {
                                    CGame.m_StateMachine.SetStateCurrentIndex(hero.m_iCurrentMenu);
                                    CGame.m_StateMachine.SetButtonCurrentIndex(iButtonIndex);
                                }
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Client side: drains every packet from the host. Each packet first syncs the menu and the
        /// clock, then its type byte chooses a reader that mirrors the same case in UpdateServer.
        /// Values for this machine's own heroes are mostly skipped, because the client drives those
        /// locally.
        /// </summary>
        void ClientReadGameStateFromServer(LocalNetworkGamer a_Gamer)
        {
            while (a_Gamer.IsDataAvailable)
            {
                NetworkGamer Sender;
                a_Gamer.ReceiveData(m_PacketReader, out Sender);
                
                // The client follows the host's menu unless they already match or the host reports
                // MENU_MINI_GAMES_LOADING.
                int iMenuIndex = m_PacketReader.ReadByte();
                if (CGame.m_StateMachine.GetStateCurrentIndex() != iMenuIndex && (EMenuIndex)iMenuIndex != EMenuIndex.MENU_MINI_GAMES_LOADING)
                {
                    // Switches when the host has just paused and this client is not paused. For
                    // other menus it switches when the pause owner is not on this machine, or when
                    // this client is not on the pause, options or tutorial screen. That lets a
                    // local pause owner move through those screens without being pulled back.
                    if (iMenuIndex == (int)EMenuIndex.MENU_PAUSE && CGame.m_StateMachine.GetStateCurrentIndex() != (int)EMenuIndex.MENU_PAUSE || iMenuIndex != (int)EMenuIndex.MENU_PAUSE && (!CGame.IsLocalGamer(m_i32PauseGamer) || (!(CGame.m_StateMachine.GetStateCurrent() is CMenuStatePause) && !(CGame.m_StateMachine.GetStateCurrent() is CMenuStateOptions) && !(CGame.m_StateMachine.GetStateCurrent() is CMenuStateTuto))))
                    {
                        CGame.m_StateMachine.SetStateCurrentIndex(iMenuIndex);
                    }
                }

                // Same clamp as on the host, so a bad stamp cannot make the DateTime constructor
                // throw.
                long LongDateServer = m_PacketReader.ReadInt64();
                if (LongDateServer > DateTime.MaxValue.Ticks)
                {
                    LongDateServer = DateTime.MaxValue.Ticks;
                }
                else if (LongDateServer < DateTime.MinValue.Ticks)
                {
                    LongDateServer = DateTime.MinValue.Ticks;
                }
                DateTime DateServer = new DateTime(LongDateServer);
                DateTime DateNow = DateTime.Now;
                // Latency in seconds from the previous offset average. Example: the host stamp
                // reads 200 ms later than client now, because the host runs 250 ms ahead with 50
                // ms transit; with an average of 250 this gives (−200 + 250) / 1000 = 0.05.
                m_fLatency = (float)((DateNow - DateServer).TotalMilliseconds + GetAverageDeltaTimeClientServer()) / 1000;
                // New offset sample: host stamp minus client now plus half the round trip. In the
                // same example, 200 + 50 = 250 ms.
                AddDeltaTimeClientServer((float)((DateServer - DateNow).TotalMilliseconds + TimeSpan.FromTicks(Sender.RoundtripTime.Ticks / 2).TotalMilliseconds));
                EServerPacketType packetType = (EServerPacketType)m_PacketReader.ReadByte();
                
                HalfVector2 v2HalfPosition;
                HalfVector2 v2HalfVelocity;

                switch (packetType)
                {
                    // All eight values are read in every case. Only players not on this machine
                    // are pushed into the selection screen, and only while it is showing.
                    case EServerPacketType.PACKET_TYPE_SELEC_PERSO:
                        int[] aiHeroChosen = new int[4];
                        bool[] abHeroValid = new bool[4];

                        for (int iPlayer = 0; iPlayer < 4; ++iPlayer)
                        {
                            aiHeroChosen[iPlayer] = m_PacketReader.ReadByte();
                            abHeroValid[iPlayer] = m_PacketReader.ReadBoolean();

                            if (CGame.m_StateMachine.GetStateCurrentIndex() == (int)EMenuIndex.MENU_HERO_SELECTION && !CGame.IsLocalGamer(iPlayer))
                            {
                                CMenuStateHeroSelection heroSelection = (CMenuStateHeroSelection)CGame.m_StateMachine.GetStateCurrent();
                                heroSelection.SetHeroChosen(iPlayer, aiHeroChosen[iPlayer]);
                                heroSelection.SetHeroValidation(iPlayer, abHeroValid[iPlayer]);
                            }
                        }
                        break;
                    // The highlighted button is applied in any menu, while the six values reach
                    // the parameters screen only while it is current.
                    case EServerPacketType.PACKET_TYPE_PARAMS:
                        int iButtonIndex = (int)m_PacketReader.ReadByte();
                        CGame.m_StateMachine.SetButtonCurrentIndex(iButtonIndex);

                        int[] aiButtonValues = new int[6];
                        for (int iButton = 0; iButton < 6; ++iButton)
                        {
                            aiButtonValues[iButton] = m_PacketReader.ReadByte();

                            if (CGame.m_StateMachine.GetStateCurrentIndex() == (int)EMenuIndex.MENU_PARAMS)
                            {
                                CMenuStateParams menuParams = (CMenuStateParams)CGame.m_StateMachine.GetStateCurrent();
                                menuParams.SetButtonValue(iButton, aiButtonValues[iButton]);
                            }
                        }
                        break;
                    case EServerPacketType.PACKET_TYPE_GAME:
                        // Same reset guard as on the host, compared against the host's timestamp.
                        bool bBallMoveAllowed = CGame.m_aBall[0] != null && DateServer > CGame.m_aBall[0].GetDateLastReinit();

                        CBitArray baSimpleFlags = new CBitArray();
                        CBitArray baComplexFlags = new CBitArray();
                        
                        // Read in the same order they were written: simple flags first, then
                        // complex flags.
                        int iSimpleFlags = m_PacketReader.ReadInt32();
                        int iComplexFlags = m_PacketReader.ReadInt32();

                        baSimpleFlags.SetArray(iSimpleFlags);
                        baComplexFlags.SetArray(iComplexFlags);

                        v2HalfPosition = new HalfVector2();
                        v2HalfVelocity = new HalfVector2();
                        HalfSingle fPowerGauge = new HalfSingle();
                        
                        int iHeroesNb = CGame.m_lHero.Count;
                        Vector2[] aArray_v2Position = new Vector2[iHeroesNb];
                        Vector2[] aArray_v2Velocity = new Vector2[iHeroesNb];
                        float[] afPowerGauge = new float[iHeroesNb];
                        EHeroState[] aeHeroState = new EHeroState[iHeroesNb];

                        // The loop runs over the client's own hero count, which must equal the
                        // host's or every field that follows is misread.
                        for (int i = 0; i < iHeroesNb; ++i)
                        {
                            v2HalfPosition.PackedValue = m_PacketReader.ReadUInt32();
                            aArray_v2Position[i] = v2HalfPosition.ToVector2();
                            v2HalfVelocity.PackedValue = m_PacketReader.ReadUInt32();
                            aArray_v2Velocity[i] = v2HalfVelocity.ToVector2();                      
                            aeHeroState[i] = (EHeroState)m_PacketReader.ReadByte();
                            fPowerGauge.PackedValue = m_PacketReader.ReadUInt16();
                            afPowerGauge[i] = (float)fPowerGauge.ToSingle();

                            // Missile flags land in every canon hero's slot, including heroes
                            // played on this machine.
                            if (CGame.m_aeHeroIndex[i] == EHero.HERO_CANON)
                            {
                                CGame.m_aClientState[i].m_baMissiles.SetBit(0, baComplexFlags.GetBit(3*i));
                                CGame.m_aClientState[i].m_baMissiles.SetBit(1, baComplexFlags.GetBit(3*i + 1));
                                CGame.m_aClientState[i].m_baMissiles.SetBit(2, baComplexFlags.GetBit(3*i + 2));
                            }

                            if (i < CGame.m_lHero.Count && CGame.m_lHero[i] != null)
                            {
                                CClientState HeroState = CGame.m_aClientState[i];
                                CHero hero = CGame.m_lHero[i];

                                // Heroes played here keep their local simulation. Remote heroes
                                // get their slot updated, and the live hero is moved only during
                                // the game menu.
                                if (!CGame.IsLocalGamer(i))
                                {
                                    HeroState.m_v2Position = aArray_v2Position[i];
                                    HeroState.m_v2Velocity = aArray_v2Velocity[i];
                                    HeroState.m_eState = aeHeroState[i];

                                    if (CGame.m_StateMachine.GetStateCurrentIndex() == (int)EMenuIndex.MENU_GAME)
                                    {
                                        hero.SetPosition(HeroState.m_v2Position);
                                        hero.SetVelocity(HeroState.m_v2Velocity);
                                        hero.SetState(HeroState.m_eState);
                                        hero.SetPowerGauge(afPowerGauge[i]);
                                    }
                                }
                            }
                        }

                        // Same rule as on the host: only a later, post-reset claim moves control
                        // and calls DistantCollision.
                        int iBallControllerIndex = m_PacketReader.ReadByte();
                        long LongBallControlDate = m_PacketReader.ReadInt64();
                        if (LongBallControlDate > m_DateBallControl)
                        {
                            if (bBallMoveAllowed)
                            {
                                m_i32BallController = iBallControllerIndex;
                                m_DateBallControl = LongBallControlDate;

                                if (CGame.m_aBall[0] != null)
                                {
                                    CGame.m_aBall[0].DistantCollision(m_i32BallController);
                                }
                            }
                        }
                        
                        v2HalfPosition.PackedValue = m_PacketReader.ReadUInt32();
                        Vector2 v2BallPosition = v2HalfPosition.ToVector2();
                        v2HalfVelocity.PackedValue = m_PacketReader.ReadUInt32();
                        Vector2 v2BallVelocity = v2HalfVelocity.ToVector2();

                        // Set when a hero on this machine is the ball controller, because then the
                        // local ball is authoritative.
                        bool bClientControlBall = false;                       
                        for (int i = 0; i < iHeroesNb; ++i)
                        {
                            if (CGame.IsLocalGamer(i) && m_i32BallController == i)
                            {
                                bClientControlBall = true;
                                break;
                            }
                        }

                        if (CGame.m_aBall[0] != null)
                        {
                            // The host's ball is applied only when nobody here controls it, the
                            // game menu is showing and no claim is waiting to be sent. A ball just
                            // claimed locally is therefore not pulled back before the claim
                            // reaches the host.
                            if (!bClientControlBall && CGame.m_StateMachine.GetStateCurrentIndex() == (int)EMenuIndex.MENU_GAME && !m_bWantBall)
                            {
                                if (bBallMoveAllowed)
                                {
                                    PredictBallPosition(CGame.m_aBall[0], v2BallPosition, v2BallVelocity, m_fLatency);
                                }
                            }

                            // Mirrors the host's rule: a ball the host reports as not launched
                            // during the end of a point is marked not launched here.
                            if (!baComplexFlags.GetBit((int)EComplexFlagIndex.BIT_BALL_LAUNCHED) && CGame.m_GameMgr.IsEndOfPoint())
                            {
                                if (bBallMoveAllowed)
                                {
                                    CGame.m_aBall[0].SetLaunched(false);
                                }
                            }
                        }

                        // Read only when the host set the scoring bit, in the order sets then
                        // points for left and then right. Each team's points are also stored as
                        // the points in the last set.
                        if (baSimpleFlags.IsBitTrue((int)ESimpleFlagIndex.BIT_POINT_SCORING))
                        {
                            CNormalMode currentMode = (CNormalMode)CGame.GetCurrentGameMode();

                            currentMode.SetNbSets(Team.Team_Left, (uint)m_PacketReader.ReadByte());
                            currentMode.SetNbPoints(Team.Team_Left, (uint)m_PacketReader.ReadByte());
                            currentMode.GetScoreManager().SetNbPointsInLastSet(Team.Team_Left, currentMode.GetNbPoints(Team.Team_Left));

                            currentMode.SetNbSets(Team.Team_Right, (uint)m_PacketReader.ReadByte());
                            currentMode.SetNbPoints(Team.Team_Right, (uint)m_PacketReader.ReadByte());
                            currentMode.GetScoreManager().SetNbPointsInLastSet(Team.Team_Right, currentMode.GetNbPoints(Team.Team_Right));
                        }

                        // A point end from the host is applied once, only when this client has not
                        // already ended the point and the packet is newer than the last ball
                        // reset.
                        if (baComplexFlags.GetBit((int)EComplexFlagIndex.BIT_END_OF_POINT))
                        {
                            Team teamLosingPoint = Team.Team_Right;

                            if (baComplexFlags.GetBit((int)EComplexFlagIndex.BIT_LOSING_TEAM))
                                teamLosingPoint = Team.Team_Left;

                            if (!CGame.m_GameMgr.IsEndOfPoint())
                            {
                                if (bBallMoveAllowed)
                                {
                                    CGame.m_GameMgr.SetTeamLosePoint(CGame.m_aBall[0], teamLosingPoint);
                                    CGame.m_GameMgr.SetEndOfPointThisFrame(false);
                                }
                            }
                        }

                        // The field test order must match the host's else-if chain so the right
                        // block is read.
                        if (CGame.m_CurrentField is CFieldJungle)
                        {
                            CFieldJungle field = (CFieldJungle)CGame.m_CurrentField;
                            v2HalfPosition.PackedValue = m_PacketReader.ReadUInt32();
                            Vector2 v2MonkeyPos = v2HalfPosition.ToVector2();
                            v2HalfPosition.PackedValue = m_PacketReader.ReadUInt32();
                            Vector2 v2MonkeyTarget = v2HalfPosition.ToVector2();
                            field.SetMonkeyPosition(v2MonkeyPos);
                            field.SetMonkeyPositionTarget(v2MonkeyTarget);
                            field.SetMonkeyAction(m_PacketReader.ReadByte());
                        }
                        else if (CGame.m_CurrentField is CFieldCity)
                        {
                            CFieldCity field = (CFieldCity)CGame.m_CurrentField;
                            v2HalfPosition.PackedValue = m_PacketReader.ReadUInt32();
                            Vector2 v2BalloonPos = v2HalfPosition.ToVector2();
                            v2HalfPosition.PackedValue = m_PacketReader.ReadUInt32();
                            Vector2 v2BarPos = v2HalfPosition.ToVector2();

                            field.SetBalloonPosition(v2BalloonPos);
                            field.SetBarPosition(v2BarPos);
                            field.SetBarState(m_PacketReader.ReadByte());

                            // Always read. When the bonus bit is set, that hero's power gauge is
                            // filled to 100.
                            int iHeroIndex = m_PacketReader.ReadByte();

                            if (baSimpleFlags.IsBitTrue((int)ESimpleFlagIndex.BIT_BONUS_CATCHED))
                            {
                                field.NotifyBonusCatched();
                                CGame.m_lHero[iHeroIndex].SetPowerGauge(100.0f);
                            }
                        }
                        else if (CGame.m_CurrentField is CFieldSnow)
                        {
                            // The snow field takes the thrower side and missile state from the
                            // flag bits, then reads the snowball, missile position and thrower
                            // state.
                            CFieldSnow field = (CFieldSnow)CGame.m_CurrentField;   
                            field.SetThrowerLeftSide(baSimpleFlags.IsBitTrue((int)ESimpleFlagIndex.BIT_THROWER_SIDE));
                            field.SetMissileAlive(baComplexFlags.IsBitTrue((int)EComplexFlagIndex.BIT_MSG_ACTIVE));

                            v2HalfPosition.PackedValue = m_PacketReader.ReadUInt32();
                            Vector2 v2SnowBallPosition = v2HalfPosition.ToVector2();
                            v2HalfVelocity.PackedValue = m_PacketReader.ReadUInt32();
                            Vector2 v2SnowBallVelocity = v2HalfVelocity.ToVector2();
                            v2HalfPosition.PackedValue = m_PacketReader.ReadUInt32();
                            Vector2 v2MissilePos = v2HalfPosition.ToVector2();
                                                        
                            // Same formula as m_fLatency above, but the average now includes this
                            // packet's sample, so the value can differ slightly.
                            float fLatency = (float)((DateNow - DateServer).TotalMilliseconds + GetAverageDeltaTimeClientServer()) / 1000;
                            field.SetBallPositionWithPrediction(v2SnowBallPosition, v2SnowBallVelocity, fLatency);
                            field.SetSpecPosition(v2MissilePos);
                            field.SetThrowerState(m_PacketReader.ReadByte());
                        }

                        // Every stun value is read to stay aligned; each is added to its hero only
                        // while the game menu is showing.
                        HalfSingle powerGauge;                       
                        for (int i = 0; i < CGame.m_lHero.Count; ++i)
                        {
                            powerGauge = new HalfSingle();
                            powerGauge.PackedValue = m_PacketReader.ReadUInt16();
                            if (CGame.m_StateMachine.GetStateCurrentIndex() == (int)EMenuIndex.MENU_GAME)
                            {
                                CGame.m_lHero[i].AddStunPoints((float)powerGauge.ToSingle());
                            }
                        }
                        break;

                    // Copies the host's score and per-player statistics into local game stats,
                    // then refreshes the game-over screen if it is showing.
                    case EServerPacketType.PACKET_TYPE_STATS:
             
                        int iButtonStatsIndex = m_PacketReader.ReadByte();
                        CGame.m_StateMachine.SetButtonCurrentIndex(iButtonStatsIndex);

                        CScoreManager scoreManager = ((CNormalMode)CGame.GetCurrentGameMode()).GetScoreManager();
                        // Relies on this client's set count matching the host's, which decides
                        // whether the two bytes are points or sets.
                        if (CGame.m_GameMgr.GetGameConfig().GetSetNb() == 1)
                        {
                            scoreManager.SetNbPointsInLastSet(Team.Team_Left, (uint)m_PacketReader.ReadByte());
                            scoreManager.SetNbPointsInLastSet(Team.Team_Right, (uint)m_PacketReader.ReadByte());
                        }
                        else
                        {
                            scoreManager.SetNbSets(Team.Team_Left, (uint)m_PacketReader.ReadByte());
                            scoreManager.SetNbSets(Team.Team_Right, (uint)m_PacketReader.ReadByte());
                        }

                        CGameStats stats = CGame.m_GameMgr.GetGameStats();
                        stats.m_ui32WinPointNb[0] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32WinPointNb[1] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32WinPointNb[2] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32WinPointNb[3] = (uint)m_PacketReader.ReadByte();

                        stats.m_ui32FaultNb[0] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32FaultNb[1] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32FaultNb[2] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32FaultNb[3] = (uint)m_PacketReader.ReadByte();

                        stats.m_ui32PowerUseNb[0] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32PowerUseNb[1] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32PowerUseNb[2] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32PowerUseNb[3] = (uint)m_PacketReader.ReadByte();

                        stats.m_ui32AceNb[0] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32AceNb[1] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32AceNb[2] = (uint)m_PacketReader.ReadByte();
                        stats.m_ui32AceNb[3] = (uint)m_PacketReader.ReadByte();

                        if (CGame.m_StateMachine.GetStateCurrent() is CMenuStateGameOver)
                        {
                            CMenuStateGameOver endState = (CMenuStateGameOver)CGame.m_StateMachine.GetStateCurrent();
                            endState.UpdateStats();
                        }
                        break;

                    // The field index is read only when the host reported that a game mode exists;
                    // m_bFieldChosen records which case arrived.
                    case EServerPacketType.PACKET_TYPE_VERSUS:
                        m_bFieldChosen = m_PacketReader.ReadBoolean();
                        if (m_bFieldChosen)
                        {
                            CGame.m_GameMgr.GetGameConfig().SetFieldIndex(m_PacketReader.ReadByte());
                        }
                        break;
                    // Unknown type values are read with the menu layout: pause owner and button.
                    case EServerPacketType.PACKET_TYPE_MENU:
                    default:
                        m_i32PauseGamer = m_PacketReader.ReadByte();
                        int iButtonMenuIndex = (int)m_PacketReader.ReadByte();

                        // The host's button is taken unless this machine owns the pause and is on
                        // the pause, options or tutorial screen.
                        if (!(CGame.m_StateMachine.GetStateCurrent() is CMenuStatePause) && !(CGame.m_StateMachine.GetStateCurrent() is CMenuStateOptions) && !(CGame.m_StateMachine.GetStateCurrent() is CMenuStateTuto) || !CGame.IsLocalGamer(m_i32PauseGamer))
                        {
                            CGame.m_StateMachine.SetButtonCurrentIndex(iButtonMenuIndex);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Counts every gamer in the session, local and remote. A session must exist, or this
        /// throws.
        /// </summary>
        public int GetPlayerNumber()
        {
            return m_NetworkSession.AllGamers.Count;
        }

        /// <summary>
        /// The machine of the first local gamer; requires a session with at least one local gamer.
        /// </summary>
        public NetworkMachine GetMachine()
        {
            return m_NetworkSession.LocalGamers[0].Machine;
        }

        /// <summary>
        /// Runs the same gamer filter as JoinSession and returns how many sessions the search found
        /// at this moment. A later JoinSession searches again, so the list it indexes can differ.
        /// </summary>
        public uint GetServerNumber()
        {
            List<SignedInGamer> aGamerList = new List<SignedInGamer>();
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i)
            {
                SignedInGamer signedInGamer = Gamer.SignedInGamers[i];
                if (signedInGamer.Privileges.AllowOnlineSessions && signedInGamer.IsSignedInToLive)
                {
                    if (aGamerList.Count > 0 && aGamerList[0].IsGuest && !signedInGamer.IsGuest)
                    {
                        aGamerList.Insert(0, signedInGamer);
                    }
                    else
                    {
                        aGamerList.Add(signedInGamer);
                    }
                }
            }
            using (AvailableNetworkSessionCollection avnc = NetworkSession.Find(NetworkSessionType.PlayerMatch, aGamerList, null))
            {
                return (uint)avnc.Count;
            }
        }

        /// <summary>
        /// Adds a signed-in gamer from this machine to the open session; a session must exist.
        /// </summary>
        public void AddLocalGamer(SignedInGamer a_Gamer)
        {
            m_NetworkSession.AddLocalGamer(a_Gamer);
        }

        /// <summary>
        /// True only on the server when remote gamers are present and no slot reports the host's
        /// current menu. For example, with the host on menu 5 and every slot on menu 3, the host is
        /// still waiting.
        /// </summary>
        public bool WaitingPlayers()
        {
            if (!CGame.IsServer())
            {
                return false;
            }

            // Everyone in the session is on this machine, so there is no one to wait for.
            if (GetPlayerNumber() == m_NetworkSession.LocalGamers.Count)
            {
                return false;
            }
           
            int iMenuIndexOnServer = CGame.m_StateMachine.GetStateCurrentIndex();
            foreach (CClientState clientState in CGame.m_aClientState)
            {
                if (clientState.m_iCurrentMenu == iMenuIndexOnServer)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// a_iGamerIndex is a position in AllGamers, the same numbering used by the client slots.
        /// </summary>
        public string GetPlayerName(int a_iGamerIndex)
        {
            return m_NetworkSession.AllGamers[a_iGamerIndex].Gamertag;
        }

        public bool IsFieldChosen()
        {
            return m_bFieldChosen;
        }

        public void SetFieldChosen(bool a_bFieldChosen)
        {
            m_bFieldChosen = a_bFieldChosen;
        }

        /// <summary>
        /// After this, clients that join and see join-in-progress off drop the session in
        /// JoinSession.
        /// </summary>
        public void StopNewPlayers()
        {
            m_NetworkSession.AllowJoinInProgress = false;
        }

        /// <summary>
        /// The AllGamers index of the pause owner; 0 after a resume.
        /// </summary>
        public int GetPauseGamer()
        {
            return m_i32PauseGamer;
        }

        public void SetPauseGamer(int a_i32PauseGamer)
        {
            m_i32PauseGamer = a_i32PauseGamer;
        }

        public bool GetWantPause()
        {
            return m_bWantPause;
        }

        public void SetWantPause(bool a_bWantPause)
        {
            m_bWantPause = a_bWantPause;
        }

        /// <summary>
        /// These accessors set the ball claim that UpdateLocalGamer sends once and then clears.
        /// </summary>
        public bool GetWantBall()
        {
            return m_bWantBall;
        }

        public void SetWantBall(bool a_bWantBall)
        {
            m_bWantBall = a_bWantBall;
        }

        /// <summary>
        /// Tick values, compared with claims using a strict greater-than test.
        /// </summary>
        public long GetDateBallControl()
        {
            return m_DateBallControl;
        }

        public void SetDateBallControl(long a_DateBallControl)
        {
            m_DateBallControl = a_DateBallControl;
        }

        /// <summary>
        /// These accessors turn on stun sending; values are indexed 0 to 3.
        /// </summary>
        public bool GetAddStun()
        {
            return m_bAddStun;
        }

        public void SetAddStun(bool a_bAddStun)
        {
            m_bAddStun = a_bAddStun;
        }

        public float GetStunValue(int a_i32Index)
        {
            return m_afStunValues[a_i32Index];
        }

        public void SetStunValue(int a_i32Index, float a_fStunValue)
        {
            m_afStunValues[a_i32Index] = a_fStunValue;
        }

        /// <summary>
        /// Compares the gamer count with the count seen on the previous call. A drop shows the
        /// MessagePlayerDisconnected text, unless the online-game menu is current or the guide is
        /// open, and returns false so the host kills the session. For example 3 players last frame
        /// and 2 now returns false; a rise counts as no disconnect.
        /// </summary>
        public bool CheckClients()
        {
            bool bDisconnect = m_NetworkSession.AllGamers.Count < m_ui32PlayerNumberPrecFrame;
            if (bDisconnect)
            {
                if (!(CGame.m_StateMachine.GetStateCurrent() is CMenuStateOnlineGame) && !Guide.IsVisible)
                {
                    Guide.BeginShowMessageBox(CLocalization.GetLocText(ELocText.MessagePlayerDisconnectedTitle),
                                              CLocalization.GetLocText(ELocText.MessagePlayerDisconnectedMsg),
                                              new string[] { "OK" },
                                              0,
                                              MessageBoxIcon.Alert,
                                              null,
                                              null);
                }
            }
            m_ui32PlayerNumberPrecFrame = (uint)m_NetworkSession.AllGamers.Count;

            return !bDisconnect;
        }

        /// <summary>
        /// AllGamers index of the current ball controller, also used as a hero index.
        /// </summary>
        public int GetBallControllerIndex()
        {
            return m_i32BallController;
        }

        public void SetBallControllerIndex(int a_iBallControllerIndex)
        {
            m_i32BallController = a_iBallControllerIndex;
        }

        /// <summary>
        /// Seconds, as last computed by either packet reader.
        /// </summary>
        public float GetLatency()
        {
            return m_fLatency;
        }

        /// <summary>
        /// Overwrites the oldest slot and keeps the running sum by removing the old value and
        /// adding the new one. Example: samples 10, 20 and 30 give sum 60, count 3 and average 20.
        /// After 100 samples the index wraps to 0 and the count stays at 100.
        /// InitDeltaTimeClientServer must have run first, since it allocates the buffer.
        /// </summary>
        public void AddDeltaTimeClientServer(float a_fDeltaTime)
        {
            m_fDeltaTimeSum -= m_aDeltaTimes[m_i32DeltaTimeCurrentIndex];
            m_fDeltaTimeSum += a_fDeltaTime;
            m_aDeltaTimes[m_i32DeltaTimeCurrentIndex] = a_fDeltaTime;
            ++m_i32DeltaTimeCurrentIndex;
            
            // The filled count follows the index only until the buffer is full.
            if (m_i32DeltaTimeCurrentIndex > m_i32DeltaTimeNb)
            {
                m_i32DeltaTimeNb = m_i32DeltaTimeCurrentIndex;
            }

            // On wrap the sum is rebuilt from the stored values, so small float errors from the
            // incremental updates do not keep growing.
            if (m_i32DeltaTimeCurrentIndex >= m_aDeltaTimes.Length)
            {
                m_i32DeltaTimeCurrentIndex = 0;
                m_fDeltaTimeSum = 0;
                foreach (float FloatCourant in m_aDeltaTimes)
                {
                    float fFloatCourant = (float)FloatCourant;
                    m_fDeltaTimeSum += fFloatCourant;
                }
            }
        }

        /// <summary>
        /// Returns 0 before the first sample, which makes timestamps and latency use the raw local
        /// clock.
        /// </summary>
        public float GetAverageDeltaTimeClientServer()
        {
            if (m_i32DeltaTimeNb == 0)
            {
                return 0;
            }
            return m_fDeltaTimeSum/m_i32DeltaTimeNb;
        }

        /// <summary>
        /// Allocates a 100-slot buffer and zeroes the count, sum and index. It also stamps the
        /// ball-control date with now, so claims dated before this call are refused. Every session
        /// start path calls it.
        /// </summary>
        public void InitDeltaTimeClientServer()
        {
            m_i32DeltaTimeNb = 0;
            m_aDeltaTimes = new float[100];
            m_fDeltaTimeSum = 0;
            m_i32DeltaTimeCurrentIndex = 0;
            m_DateBallControl = DateTime.Now.Ticks;
        }

        /// <summary>
        /// With the ball not launched, the received position and velocity are used as they are.
        /// Otherwise the ball is moved forward by the latency in 0.005 s steps, applying gravity
        /// plus the ball's external force each step. Example: a latency of 0.012 gives two full
        /// steps and leaves 0.002 for the final velocity update.
        /// </summary>
        protected void PredictBallPosition(CBall a_Ball, Vector2 a_v2Pos, Vector2 a_v2Velocity, float a_fLatency)
        {
            if (!a_Ball.GetLaunched())
            {
                a_Ball.SetPositionOnline(a_v2Pos);
                a_Ball.SetVelocity(a_v2Velocity);
                return;
            }
            // Scaled by the game's time scale, so a slowed game extrapolates less time: 0.04 s at
            // scale 0.5 becomes 0.02.
            a_fLatency *= CGame.m_TimeManager.m_fTimeScale;

            float fLatency = (float)a_fLatency;

            Vector2 v2Pos = a_v2Pos;
            Vector2 v2Velocity = a_v2Velocity;

            //On calcule le vecteur gravite (mais quand c'est la fin du point, on utilise une gravite fixe)
            Vector2 v2Gravity;
            // Gravity points down the Y axis. At the end of the point it is a fixed 15 instead of
            // the ball's own value.
            if (!CGame.m_GameMgr.IsEndOfPoint())
            {
                v2Gravity = Vector2.UnitY * -a_Ball.GetGravity();
            }
            else
            {
                v2Gravity = Vector2.UnitY * -15.0f;
            }

            // The external force is treated as a constant extra acceleration for the whole
            // prediction.
            v2Gravity += a_Ball.GetExternForce();
            Vector2 v2distance;

            //On calcule la position de la balle par phase de 1/200s (le deltaTemps de Mad Volley) pour obtenir effectivement
            //la meme chose physiquement que sur le client car la formule utilisee pour calculer les positions n'est pas lineaire
            while (fLatency > 0.005f)
            {
                // Each step updates velocity first and then moves by the new velocity, so 0.02 s
                // of latency runs three steps here.
                fLatency -= 0.005f;
                v2Velocity += v2Gravity * 0.005f;
                v2distance = v2Velocity * 0.005f;
                v2Pos += v2distance;
            }
            // The leftover time below one step only adjusts the velocity.
            v2Velocity += v2Gravity * fLatency;
            v2distance = v2Velocity * 0.005f;
            v2Pos += v2distance;
            // Written back through the online setters, the same path used for a ball that is not
            // launched.
            a_Ball.SetPositionOnline(v2Pos);
            a_Ball.SetVelocity(v2Velocity);
        }
    }
}
