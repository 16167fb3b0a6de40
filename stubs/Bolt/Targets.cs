// Stand-in for Bolt.GlobalTargets / Bolt.EntityTargets (Photon Bolt): who an event goes to.
namespace Bolt
{
    public enum GlobalTargets
    {
        Everyone,
        Others,
        OnlyServer,
        AllClients
    }

    public enum EntityTargets
    {
        Everyone,
        EveryoneExceptOwner,
        OnlyOwner,
        OnlyController,
        OnlySelf
    }
}
