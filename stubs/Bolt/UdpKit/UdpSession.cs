// Stand-in for UdpKit.UdpSession (Photon Bolt / UdpKit): a room made by a server on this machine, with its token.
using System;
using Bolt;
using Bolt.Utils;

namespace UdpKit
{
    public class UdpSession
    {
        public Guid Id { get; internal set; }
        public string HostName { get; internal set; }
        public int ConnectionsCurrent { get; internal set; }
        public int ConnectionsMax { get; internal set; }
        public bool IsOpen { get; internal set; }

        internal byte[] m_Token;

        /// <summary>A fresh copy of the session's token, as a peer reading the room would get it.</summary>
        public IProtocolToken GetProtocolToken()
        {
            return m_Token == null ? null : m_Token.ToToken();
        }

        public override string ToString()
        {
            return "[UdpSession " + HostName + " " + ConnectionsCurrent + "/" + ConnectionsMax + "]";
        }
    }
}
