// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkSession, NetworkSessionType,
// NetworkSessionProperties and the event args of its events (GamerJoinedEventArgs,
// InviteAcceptedEventArgs, NetworkSessionEndedEventArgs): Xbox LIVE game sessions. There is no LIVE
// here, so a session lives in this process only. Create hosts one for the local gamers given; Find
// finds none, so nothing is ever joined and no invite is ever accepted.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked
    }

    /// <summary>
    /// Search and matchmaking values of a session. The game only passes null.
    /// </summary>
    public class NetworkSessionProperties
    {
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        private readonly NetworkGamer m_Gamer;

        public GamerJoinedEventArgs(NetworkGamer a_Gamer)
        {
            m_Gamer = a_Gamer;
        }

        public NetworkGamer Gamer
        {
            get { return m_Gamer; }
        }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
    }

    public sealed class NetworkSession : IDisposable
    {
        private const int MAX_LOCAL_GAMERS = 4;

        /// <summary>
        /// Raised when a player accepts an invite from the Guide. There is no one to invite, so it
        /// is never raised.
        /// </summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        private readonly List<NetworkGamer> m_lAllGamers = new List<NetworkGamer>();
        private readonly List<LocalNetworkGamer> m_lLocalGamers = new List<LocalNetworkGamer>();
        private readonly List<NetworkGamer> m_lJoinedSinceUpdate = new List<NetworkGamer>();
        private readonly GamerCollection<NetworkGamer> m_AllGamers;
        private readonly GamerCollection<LocalNetworkGamer> m_LocalGamers;
        private readonly NetworkMachine m_Machine = new NetworkMachine();
        private readonly int m_iMaxGamers;
        private bool m_bDisposed;

        private NetworkSession(int a_iMaxGamers)
        {
            m_iMaxGamers = a_iMaxGamers;
            m_AllGamers = new GamerCollection<NetworkGamer>(m_lAllGamers);
            m_LocalGamers = new GamerCollection<LocalNetworkGamer>(m_lLocalGamers);
        }

        /// <summary>
        /// Hosts a session for the local gamers given; the first one is the host. GamerJoined is
        /// raised for each of them by the first Update, as XNA did.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType a_eSessionType, IEnumerable<SignedInGamer> a_LocalGamers, int a_iMaxGamers, int a_iPrivateGamerSlots, NetworkSessionProperties a_SessionProperties)
        {
            if (a_LocalGamers == null)
            {
                throw new ArgumentNullException("a_LocalGamers");
            }

            List<SignedInGamer> lGamers = new List<SignedInGamer>(a_LocalGamers);
            if (lGamers.Count < 1 || lGamers.Count > MAX_LOCAL_GAMERS)
            {
                throw new ArgumentOutOfRangeException("a_LocalGamers", "A session needs 1 to 4 local gamers.");
            }
            if (a_iMaxGamers < lGamers.Count)
            {
                throw new ArgumentOutOfRangeException("a_iMaxGamers", "The session cannot hold the local gamers given.");
            }

            NetworkSession session = new NetworkSession(a_iMaxGamers);
            foreach (SignedInGamer gamer in lGamers)
            {
                session.AddLocalGamer(gamer);
            }
            return session;
        }

        /// <summary>
        /// No other machine can be reached, so no session is ever found.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType a_eSessionType, IEnumerable<SignedInGamer> a_LocalGamers, NetworkSessionProperties a_SearchProperties)
        {
            return new AvailableNetworkSessionCollection(new List<AvailableNetworkSession>());
        }

        /// <summary>
        /// There is nothing to join: Find never finds a session. Returns null, which the game
        /// already treats as a failed join (it does not catch exceptions there).
        /// </summary>
        public static NetworkSession Join(AvailableNetworkSession a_AvailableSession)
        {
            return null;
        }

        /// <summary>
        /// There is nothing to join: InviteAccepted is never raised. Returns null, which the game
        /// already treats as a failed join (it does not catch exceptions there).
        /// </summary>
        public static NetworkSession JoinInvited(int a_iMaxLocalGamers)
        {
            return null;
        }

        /// <summary>
        /// Every gamer of the session, in the order they joined; the host first.
        /// </summary>
        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return m_AllGamers; }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return m_LocalGamers; }
        }

        /// <summary>
        /// The first local gamer given to Create.
        /// </summary>
        public NetworkGamer Host
        {
            get { return m_lAllGamers.Count > 0 ? m_lAllGamers[0] : null; }
        }

        /// <summary>
        /// Sessions are only ever created here, so this machine always hosts.
        /// </summary>
        public bool IsHost
        {
            get { return true; }
        }

        public bool AllowJoinInProgress { get; set; }

        /// <summary>
        /// Adds one more local gamer. GamerJoined is raised for it by the next Update.
        /// </summary>
        public void AddLocalGamer(SignedInGamer a_Gamer)
        {
            if (a_Gamer == null)
            {
                throw new ArgumentNullException("a_Gamer");
            }
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("NetworkSession");
            }
            foreach (LocalNetworkGamer localGamer in m_lLocalGamers)
            {
                if (localGamer.SignedInGamer == a_Gamer)
                {
                    throw new InvalidOperationException("This gamer is already in the session.");
                }
            }
            if (m_lAllGamers.Count >= m_iMaxGamers || m_lLocalGamers.Count >= MAX_LOCAL_GAMERS)
            {
                throw new InvalidOperationException("The session is full.");
            }

            LocalNetworkGamer gamer = new LocalNetworkGamer(this, a_Gamer, m_Machine);
            m_lAllGamers.Add(gamer);
            m_lLocalGamers.Add(gamer);
            m_lJoinedSinceUpdate.Add(gamer);
        }

        /// <summary>
        /// Raises GamerJoined for each gamer added since the last Update.
        /// </summary>
        public void Update()
        {
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("NetworkSession");
            }

            List<NetworkGamer> lJoined = new List<NetworkGamer>(m_lJoinedSinceUpdate);
            m_lJoinedSinceUpdate.Clear();

            foreach (NetworkGamer gamer in lJoined)
            {
                EventHandler<GamerJoinedEventArgs> handler = GamerJoined;
                if (handler != null && !m_bDisposed)
                {
                    handler(this, new GamerJoinedEventArgs(gamer));
                }
            }
        }

        /// <summary>
        /// Ends the session and raises SessionEnded, once. Calling it again, for example from a
        /// SessionEnded handler, does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_bDisposed)
            {
                return;
            }
            m_bDisposed = true;
            m_lJoinedSinceUpdate.Clear();

            EventHandler<NetworkSessionEndedEventArgs> handler = SessionEnded;
            if (handler != null)
            {
                handler(this, new NetworkSessionEndedEventArgs());
            }
        }
    }
}
