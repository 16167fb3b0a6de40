// Bolt-generated state class (plain C#) behind IStaticObjectCustomArray: setting a property to a new value runs the callbacks added for it.
using Bolt;

public class StaticObjectCustomArrayState : NetworkState, IStaticObjectCustomArray
{
    public StaticObjectCustomArrayState()
    {
        ObjectsArray = new NetworkArray_Objects<CustomObjectState>(this, "ObjectsArray", 8);
    }

    public NetworkArray_Objects<CustomObjectState> ObjectsArray { get; private set; }
}
