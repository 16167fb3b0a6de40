// Bolt-generated state class (plain C#) behind IContainerState: setting a property to a new value runs the callbacks added for it.
using Bolt;

public class ContainerState : NetworkState, IContainerState
{
    public ContainerState()
    {
        ContainerTransform = new NetworkTransform();
    }

    public NetworkTransform ContainerTransform { get; private set; }

    int _HP;
    public int HP
    {
        get { return _HP; }
        set
        {
            if (_HP == value) return;
            _HP = value;
            Changed("HP");
        }
    }
}
