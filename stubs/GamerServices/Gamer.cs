// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Gamer, SignedInGamer, GamerPrivileges,
// GamerPresence, GamerPresenceMode, SignedInEventArgs and SignedOutEventArgs: Xbox LIVE profiles.
// There is no LIVE here. One local profile, named after the user, is signed in on PlayerIndex.One
// from the start, as a LIVE member (not a guest) allowed to play online and to buy; Guide.ShowSignIn
// signs more in. No one ever signs out.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection m_SignedInGamers = new SignedInGamerCollection();

        private readonly string m_strGamertag;

        internal Gamer(string a_strGamertag)
        {
            m_strGamertag = a_strGamertag;
        }

        /// <summary>
        /// Profiles signed in on this machine, in PlayerIndex order.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return m_SignedInGamers; }
        }

        public string Gamertag
        {
            get { return m_strGamertag; }
        }

        /// <summary>
        /// Free for the game's own data.
        /// </summary>
        public object Tag { get; set; }
    }

    public sealed class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        private readonly PlayerIndex m_ePlayerIndex;
        private readonly GamerPrivileges m_Privileges = new GamerPrivileges();
        private readonly GamerPresence m_Presence = new GamerPresence();
        private bool m_bAnnounced;

        internal SignedInGamer(string a_strGamertag, PlayerIndex a_ePlayerIndex)
            : base(a_strGamertag)
        {
            m_ePlayerIndex = a_ePlayerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return m_ePlayerIndex; }
        }

        public bool IsGuest
        {
            get { return false; }
        }

        public bool IsSignedInToLive
        {
            get { return true; }
        }

        public GamerPrivileges Privileges
        {
            get { return m_Privileges; }
        }

        public GamerPresence Presence
        {
            get { return m_Presence; }
        }

        /// <summary>
        /// Raises SignedIn for this gamer, once.
        /// </summary>
        internal void Announce()
        {
            if (m_bAnnounced)
            {
                return;
            }
            m_bAnnounced = true;

            EventHandler<SignedInEventArgs> handler = SignedIn;
            if (handler != null)
            {
                handler(null, new SignedInEventArgs(this));
            }
        }

        /// <summary>
        /// Raises SignedIn for every signed-in gamer not announced yet. GamerServicesComponent calls
        /// it on each update, so the profile signed in at start is announced on the first update,
        /// as XNA did.
        /// </summary>
        internal static void AnnounceSignedInGamers()
        {
            SignedInGamerCollection gamers = Gamer.SignedInGamers;
            for (int i = 0; i < gamers.Count; ++i)
            {
                gamers[i].Announce();
            }
        }
    }

    /// <summary>
    /// What a signed-in gamer may do. Everything the game asks about is allowed.
    /// </summary>
    public sealed class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public bool AllowOnlineSessions
        {
            get { return true; }
        }

        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Rich presence values. The game only casts raw numbers to this type.
    /// </summary>
    public enum GamerPresenceMode
    {
        None = 0
    }

    /// <summary>
    /// What friends would see the gamer doing. Kept, shown to no one.
    /// </summary>
    public sealed class GamerPresence
    {
        internal GamerPresence()
        {
        }

        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class SignedInEventArgs : EventArgs
    {
        private readonly SignedInGamer m_Gamer;

        public SignedInEventArgs(SignedInGamer a_Gamer)
        {
            m_Gamer = a_Gamer;
        }

        public SignedInGamer Gamer
        {
            get { return m_Gamer; }
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        private readonly SignedInGamer m_Gamer;

        public SignedOutEventArgs(SignedInGamer a_Gamer)
        {
            m_Gamer = a_Gamer;
        }

        public SignedInGamer Gamer
        {
            get { return m_Gamer; }
        }
    }
}
