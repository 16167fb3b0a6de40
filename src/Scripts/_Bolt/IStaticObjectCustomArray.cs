// Bolt-generated state interface (plain C#): a static object with up to 8 moving parts (StaticObjectCustomController).
using Bolt;

public interface IStaticObjectCustomArray : IState
{
    NetworkArray_Objects<CustomObjectState> ObjectsArray { get; }
}
