// Bolt protocol token of a lobby room (plain C#): title, host, password, levels, start floor, location, state and version, carried by the session.
using Bolt;
using UdpKit;

/// <summary>
/// Read must take the fields in exactly the order and types that Write puts them in, because the
/// packet carries no field names; adding, removing or reordering a field in one method but not the
/// other shifts every later value.
/// </summary>
public class RoomProtocolToken : IProtocolToken
{
    public string roomTitle;
    public string hostNickname;
    public string password;
    public int hostLvlBase;
    public int hostLvlCharacter;
    public int maxPlayers;
    public int startFloor;
    public int hostClassIndex;
    public int locationIndex;
    public bool gameWasStarted;
    public string gameVersion;

    public void Write(UdpPacket packet)
    {
        packet.WriteString(roomTitle);
        packet.WriteString(hostNickname);
        packet.WriteString(password);
        packet.WriteInt(hostLvlBase);
        packet.WriteInt(hostLvlCharacter);
        packet.WriteInt(maxPlayers);
        packet.WriteInt(startFloor);
        packet.WriteInt(hostClassIndex);
        packet.WriteInt(locationIndex);
        packet.WriteBool(gameWasStarted);
        packet.WriteString(gameVersion);
    }

    /// <summary>
    /// Read overwrites all eleven fields, so a token reused for several reads keeps nothing from an
    /// earlier packet.
    /// </summary>
    public void Read(UdpPacket packet)
    {
        roomTitle = packet.ReadString();
        hostNickname = packet.ReadString();
        password = packet.ReadString();
        hostLvlBase = packet.ReadInt();
        hostLvlCharacter = packet.ReadInt();
        maxPlayers = packet.ReadInt();
        startFloor = packet.ReadInt();
        hostClassIndex = packet.ReadInt();
        locationIndex = packet.ReadInt();
        gameWasStarted = packet.ReadBool();
        gameVersion = packet.ReadString();
    }
}
