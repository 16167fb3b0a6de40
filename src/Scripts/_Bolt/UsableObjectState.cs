// Bolt-generated state class (plain C#) behind IUsableObjectState: setting a property to a new value runs the callbacks added for it.
using Bolt;

public class UsableObjectState : NetworkState, IUsableObjectState
{
    bool _CustomBool;
    public bool CustomBool
    {
        get { return _CustomBool; }
        set
        {
            if (_CustomBool == value) return;
            _CustomBool = value;
            Changed("CustomBool");
        }
    }
}
