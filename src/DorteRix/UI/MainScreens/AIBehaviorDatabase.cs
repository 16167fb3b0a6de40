using System;
using UnityEngine;

// The icons of the mob behaviours the bestiary shows in its skills tab.
public class AIBehaviorDatabase : MonoBehaviour
{
    [Serializable]
    public class BehaviorIcons : UnitySerializedDictionary<AIController.BEHAVIORS, Sprite> { }

    [Serializable]
    public class AdditionalBehaviorIcons : UnitySerializedDictionary<AIController.ADDITIONAL_BEHAVIORS, Sprite> { }

    public BehaviorIcons behaviors = new BehaviorIcons();
    public AdditionalBehaviorIcons behaviorsAdditional = new AdditionalBehaviorIcons();
}
