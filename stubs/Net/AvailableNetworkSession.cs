// Stand-in for XNA's Microsoft.Xna.Framework.Net.AvailableNetworkSession and
// AvailableNetworkSessionCollection: the sessions found by NetworkSession.Find. No other machine
// can be reached here, so Find always gives an empty collection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class AvailableNetworkSession
    {
        private readonly string m_strHostGamertag;

        internal AvailableNetworkSession(string a_strHostGamertag)
        {
            m_strHostGamertag = a_strHostGamertag;
        }

        public string HostGamertag
        {
            get { return m_strHostGamertag; }
        }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> a_lSessions)
            : base(a_lSessions)
        {
        }

        /// <summary>
        /// Nothing is held open.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
