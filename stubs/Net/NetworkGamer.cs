// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkGamer, LocalNetworkGamer, NetworkMachine
// and SendDataOptions: the players of a NetworkSession and the packets they send each other. There
// is no LIVE here, so every gamer of a session is local, on the one NetworkMachine of that session,
// and SendData puts a copy of the packet straight into the queue of the gamer it is sent to.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// How a packet should travel. Every packet arrives, in order, whatever is asked.
    /// </summary>
    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = Reliable | InOrder
    }

    /// <summary>
    /// A console taking part in a session. Gamers on the same machine share one instance.
    /// </summary>
    public sealed class NetworkMachine
    {
        internal NetworkMachine()
        {
        }
    }

    public class NetworkGamer : Gamer
    {
        private readonly NetworkSession m_Session;
        private readonly NetworkMachine m_Machine;
        private readonly bool m_bIsGuest;

        internal NetworkGamer(NetworkSession a_Session, string a_strGamertag, bool a_bIsGuest, NetworkMachine a_Machine)
            : base(a_strGamertag)
        {
            m_Session = a_Session;
            m_bIsGuest = a_bIsGuest;
            m_Machine = a_Machine;
        }

        public bool IsHost
        {
            get { return m_Session.Host == this; }
        }

        public bool IsLocal
        {
            get { return this is LocalNetworkGamer; }
        }

        public bool IsGuest
        {
            get { return m_bIsGuest; }
        }

        public NetworkMachine Machine
        {
            get { return m_Machine; }
        }

        /// <summary>
        /// Every gamer is on this machine, so packets take no time.
        /// </summary>
        public TimeSpan RoundtripTime
        {
            get { return TimeSpan.Zero; }
        }

        internal NetworkSession Session
        {
            get { return m_Session; }
        }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        private sealed class CPacket
        {
            public byte[] m_abData;
            public NetworkGamer m_Sender;
        }

        private readonly SignedInGamer m_SignedInGamer;
        private readonly Queue<CPacket> m_qInbox = new Queue<CPacket>();

        internal LocalNetworkGamer(NetworkSession a_Session, SignedInGamer a_SignedInGamer, NetworkMachine a_Machine)
            : base(a_Session, a_SignedInGamer.Gamertag, a_SignedInGamer.IsGuest, a_Machine)
        {
            m_SignedInGamer = a_SignedInGamer;
        }

        internal SignedInGamer SignedInGamer
        {
            get { return m_SignedInGamer; }
        }

        /// <summary>
        /// True while a received packet waits to be read with ReceiveData.
        /// </summary>
        public bool IsDataAvailable
        {
            get { return m_qInbox.Count > 0; }
        }

        /// <summary>
        /// Puts a copy of the packet written so far into the queue of the recipient, or of every
        /// other gamer of the session when the recipient is null, then empties the writer, as XNA
        /// did. A recipient outside the session gets nothing.
        /// </summary>
        public void SendData(PacketWriter a_Data, SendDataOptions a_eOptions, NetworkGamer a_Recipient)
        {
            if (a_Data == null)
            {
                throw new ArgumentNullException("a_Data");
            }

            SendData(a_Data.TakeBytes(), a_eOptions, a_Recipient);
        }

        /// <summary>
        /// Puts a copy of the given bytes into the queue of the recipient, or of every other gamer
        /// of the session when the recipient is null.
        /// </summary>
        public void SendData(byte[] a_abData, SendDataOptions a_eOptions, NetworkGamer a_Recipient)
        {
            byte[] abData = (byte[])a_abData.Clone();

            if (a_Recipient == null)
            {
                foreach (NetworkGamer gamer in Session.AllGamers)
                {
                    if (gamer != this)
                    {
                        Deliver(gamer, abData);
                    }
                }
            }
            else if (a_Recipient.Session == Session)
            {
                Deliver(a_Recipient, abData);
            }
        }

        private void Deliver(NetworkGamer a_Recipient, byte[] a_abData)
        {
            LocalNetworkGamer recipient = a_Recipient as LocalNetworkGamer;
            if (recipient != null)
            {
                CPacket packet = new CPacket();
                packet.m_abData = a_abData;
                packet.m_Sender = this;
                recipient.m_qInbox.Enqueue(packet);
            }
        }

        /// <summary>
        /// Reads the oldest waiting packet into the reader, at position 0, and returns its size
        /// in bytes. With no packet waiting the reader is left empty, the sender is null and 0 is
        /// returned.
        /// </summary>
        public int ReceiveData(PacketReader a_Data, out NetworkGamer a_Sender)
        {
            if (a_Data == null)
            {
                throw new ArgumentNullException("a_Data");
            }

            if (m_qInbox.Count == 0)
            {
                a_Data.Fill(new byte[0]);
                a_Sender = null;
                return 0;
            }

            CPacket packet = m_qInbox.Dequeue();
            a_Data.Fill(packet.m_abData);
            a_Sender = packet.m_Sender;
            return packet.m_abData.Length;
        }
    }
}
