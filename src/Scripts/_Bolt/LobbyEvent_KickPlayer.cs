// Bolt-generated entity event (plain C#): the host kicks a lobby player.
using Bolt;

public class LobbyEvent_KickPlayer : Bolt.Event
{
    public bool ServerDisconnect;

    LobbyEvent_KickPlayer(BoltEntity entity, EntityTargets targets) : base(entity, targets) { }

    public static LobbyEvent_KickPlayer Create(BoltEntity entity) { return new LobbyEvent_KickPlayer(entity, EntityTargets.Everyone); }

    public static LobbyEvent_KickPlayer Create(BoltEntity entity, EntityTargets targets) { return new LobbyEvent_KickPlayer(entity, targets); }
}
