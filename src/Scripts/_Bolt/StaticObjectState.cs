// Bolt-generated state class (plain C#) behind IStaticObject: setting a property to a new value runs the callbacks added for it.
using Bolt;

public class StaticObjectState : NetworkState, IStaticObject
{
}
