// Bolt-generated state interface (plain C#): a breakable container entity (ContainerNetworkController).
using Bolt;

public interface IContainerState : IState
{
    NetworkTransform ContainerTransform { get; }
    int HP { get; set; }
}
