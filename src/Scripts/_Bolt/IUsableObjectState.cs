// Bolt-generated state interface (plain C#): a usable object entity (UsableObjectPhotonController): door key / torch flag.
using Bolt;

public interface IUsableObjectState : IState
{
    bool CustomBool { get; set; }
}
