// Bolt-generated global event (plain C#): a floating text shown at a world position on the other players' screens.
using Bolt;
using UnityEngine;

public class Event_ShowPopup : Bolt.Event
{
    public Vector3 Position;
    public string PopupText;
    public Color Color;

    Event_ShowPopup(GlobalTargets targets) : base(targets) { }

    public static Event_ShowPopup Create() { return new Event_ShowPopup(GlobalTargets.Everyone); }

    public static Event_ShowPopup Create(GlobalTargets targets) { return new Event_ShowPopup(targets); }
}
