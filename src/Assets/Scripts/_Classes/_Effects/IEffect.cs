// An effect on a creature (Buff or Debuff): icon, duration, remaining real time, strength and the object shown while it acts.
using UnityEngine;

public interface IEffect
{
    Sprite icon { get; set; }
    float time { get; set; }
    /// <summary>
    /// Effect starts this equal to time.
    /// </summary>
    float timeReal { get; set; }
    float value { get; set; }
    GameObject OnUseGo { get; set; }
}
