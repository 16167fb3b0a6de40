// Stand-in for Bolt.IProtocolToken (Photon Bolt): user data a session or connection carries, written to and read from a UdpPacket.
using UdpKit;

namespace Bolt
{
    public interface IProtocolToken
    {
        void Read(UdpPacket packet);
        void Write(UdpPacket packet);
    }
}
