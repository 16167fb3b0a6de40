/*
 * Switches ActivatedGo on and off in a loop: active for timeEnabled seconds, inactive for
 * timeDisabled.
 */
using UnityEngine;

public class TrapEnableDisable : MonoBehaviour
{
    public float timeEnabled;
    public float timeDisabled;
    public GameObject ActivatedGo;

    private float time;

    private void FixedUpdate()
    {
        if (Time.time > time)
        {
            ActivatedGo.SetActive(!ActivatedGo.activeInHierarchy);
            // Adding to the old schedule, not to Time.time, keeps the timing from drifting. Since
            // time starts at 0, the first toggle happens at once.
            time += ActivatedGo.activeInHierarchy ? timeEnabled : timeDisabled;
        }
    }
}
