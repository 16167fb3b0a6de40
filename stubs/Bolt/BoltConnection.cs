// Stand-in for BoltConnection (Photon Bolt): the link to another peer: a client's link to its server, or (host hook
// BoltNetwork.AddRemoteClient) a server's link to a client on another machine.
using Bolt;
using UdpKit;

public class BoltConnection
{
    static uint s_NextId = 1;

    public uint ConnectionId { get; private set; }
    public UdpEndPoint RemoteEndPoint { get; private set; }
    public IProtocolToken ConnectToken { get; internal set; }
    public object UserData { get; set; }
    public bool IsConnected { get; internal set; }

    internal BoltConnection(UdpEndPoint endPoint, IProtocolToken token)
    {
        ConnectionId = s_NextId++;
        RemoteEndPoint = endPoint;
        ConnectToken = token;
        IsConnected = true;
    }

    /// <summary>Sends bytes on a stream channel to the peer; the peer is not on this machine, so nothing arrives here.</summary>
    public void StreamBytes(UdpChannelName channel, byte[] data)
    {
        if (!IsConnected) return;
        Streamed.Add(data);
    }

    /// <summary>Host hook: the data handed to StreamBytes so far, oldest first.</summary>
    public readonly System.Collections.Generic.List<byte[]> Streamed = new System.Collections.Generic.List<byte[]>();

    public void Disconnect()
    {
        BoltNetwork.DropConnection(this);
    }

    public override string ToString()
    {
        return "[BoltConnection " + ConnectionId + " " + RemoteEndPoint + "]";
    }
}
