// Bolt-generated property object (plain C#): an element of IStaticObjectCustomArray.ObjectsArray; a change runs the callbacks on its path and its parent's.
using Bolt;

/// <summary>
/// Each setter returns early when the value is equal, so Changed runs only on an actual change and
/// assigning the same value again runs no callbacks.
/// </summary>
public class CustomObjectState : NetworkObject
{
    bool _ObjectEnabled;
    public bool ObjectEnabled
    {
        get { return _ObjectEnabled; }
        set
        {
            if (_ObjectEnabled == value) return;
            _ObjectEnabled = value;
            Changed("ObjectEnabled");
        }
    }

    UnityEngine.Vector3 _ObjectPosition;
    public UnityEngine.Vector3 ObjectPosition
    {
        get { return _ObjectPosition; }
        set
        {
            // Unity's Vector3 equality is approximate, so a move smaller than about 1e-5 counts as
            // no change: the field keeps its old value and no callback runs.
            if (_ObjectPosition == value) return;
            _ObjectPosition = value;
            Changed("ObjectPosition");
        }
    }

    float _ObjectRotation;
    public float ObjectRotation
    {
        get { return _ObjectRotation; }
        set
        {
            if (_ObjectRotation == value) return;
            _ObjectRotation = value;
            Changed("ObjectRotation");
        }
    }

    UnityEngine.Vector3 _ObjectScale;
    public UnityEngine.Vector3 ObjectScale
    {
        get { return _ObjectScale; }
        set
        {
            if (_ObjectScale == value) return;
            _ObjectScale = value;
            Changed("ObjectScale");
        }
    }
}
