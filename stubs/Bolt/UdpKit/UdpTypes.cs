// Stand-in for the small UdpKit types (Photon Bolt / UdpKit): endpoints, stream channels, stream data, disconnect reasons.
namespace UdpKit
{
    public struct UdpEndPoint
    {
        public uint Address;
        public ushort Port;

        public UdpEndPoint(uint address, ushort port)
        {
            Address = address;
            Port = port;
        }

        public override string ToString()
        {
            return ((Address >> 24) & 255) + "." + ((Address >> 16) & 255) + "." + ((Address >> 8) & 255) + "." + (Address & 255) + ":" + Port;
        }
    }

    public enum UdpChannelMode
    {
        Unreliable,
        Reliable
    }

    public struct UdpChannelName
    {
        public int Id;
        public string Name;
        public UdpChannelMode Mode;
        public int Priority;

        public override string ToString() { return "[Channel " + Name + "]"; }
    }

    public class UdpStreamData
    {
        public UdpChannelName Channel;
        public byte[] Data;
    }

    public enum UdpConnectionDisconnectReason
    {
        Unknown,
        Timeout,
        Error,
        Disconnected
    }

    /// <summary>Base of the transport a launcher is told to use.</summary>
    public abstract class UdpPlatform
    {
    }
}

namespace UdpKit.Platform
{
    /// <summary>The Photon cloud transport; here nothing leaves the machine, the launcher keeps only its choice.</summary>
    public class PhotonPlatform : UdpPlatform
    {
    }
}
