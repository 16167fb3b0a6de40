// Bolt-generated state interface (plain C#): a static scene object entity (StaticNetworkObject).
using Bolt;

public interface IStaticObject : IState
{
}
