/*
 * On use, swaps two objects and enables a component for timeActivatedOffset seconds, then waits
 * timeUseOffset seconds before the next use. Both Condition and FixedUpdate restore the objects
 * once that wait is over. Both objects must be assigned, since they are used without null checks.
 */
using System.Xml.Serialization;
using UnityEngine;

public class UO_ActivateComponent : IUO
{
    public MonoBehaviour ActivatedComponent;

    public GameObject disableOnUse;
    public GameObject enableOnUse;

    public float timeActivatedOffset;
    public float timeUseOffset;

    float _time;
    bool used = false;

    public override bool Condition(Creature t)
    {
        if (used && Time.time > _time)
        {
            disableOnUse.SetActive(true);
            enableOnUse.SetActive(false);

            used = false;
        }

        return Time.time > _time;
    }

    public override void OnUse()
    {
        OnUseDisable();

        ActivatedComponent.enabled = true;

        // Invoke looks up the method by its name as a string, so renaming DisableComponent would
        // stop the component from ever being turned off.
        Invoke("DisableComponent", timeActivatedOffset);
    }

    public void OnUseDisable()
    {
        disableOnUse.SetActive(false);
        enableOnUse.SetActive(true);

        _time = Time.time + timeUseOffset;
        used = true;
    }

    private void DisableComponent()
    {
        ActivatedComponent.enabled = false;
    }

    void FixedUpdate()
    {
        // Restores the objects when the cooldown ends even if Condition is never checked, but
        // leaves used set, so Condition's reset still runs later.
        if (!disableOnUse.activeInHierarchy && Time.time > _time)
        {
            disableOnUse.SetActive(true);
            enableOnUse.SetActive(false);
        }
    }
}
