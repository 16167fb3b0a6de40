/*
 * Runs a buff altar. On use it swaps two object sets and may switch on extra objects at random. It
 * then gives its effect either to every player, when it is the networked owner, or to the user.
 * After timeUseOffset seconds, the next Condition check puts every object back and lets it be used
 * again. DisableIUO puts the altar into its used state without giving any effect.
 */
using System.Xml.Serialization;
using UnityEngine;

public class UO_Altar : IUO
{
    public Buff effect;

    public GameObject[] disableOnUse;
    public GameObject[] enableOnUse;

    /// <summary>
    /// The chance, from 0 to 1, that each object in randomEnableOnUse is switched on during a use.
    /// </summary>
    [Range(0, 1)]
    public float chanceOnEnable;
    public GameObject[] randomEnableOnUse;

    public float timeUseOffset;

    float _time;
    public bool used = false;

    public override bool Condition(Creature t)
    {
        // The reset also switches off the randomly enabled objects, whichever of them were
        // switched on.
        if (used && Time.time > _time)
        {
            if (disableOnUse != null && disableOnUse.Length > 0)
            {
                foreach (var i in disableOnUse)
                {
                    if(i != null)
                        i.SetActive(true);
                }
            }

            if (enableOnUse != null && enableOnUse.Length > 0)
            {
                foreach (var i in enableOnUse)
                {
                    if (i != null)
                        i.SetActive(false);
                }
            }

            if (randomEnableOnUse != null && randomEnableOnUse.Length > 0)
            {
                foreach (var i in randomEnableOnUse)
                {
                    if (i != null)
                        i.SetActive(false);
                }
            }

            used = false;
        }

        return NetworkCondition(t) && Time.time > _time;
    }

    public override void OnUse()
    { 
        if(disableOnUse != null && disableOnUse.Length > 0)
        {
            foreach(var i in disableOnUse)
            {
                if (i != null)
                    i.SetActive(false);
            }
        }

        if (enableOnUse != null && enableOnUse.Length > 0)
        {
            foreach (var i in enableOnUse)
            {
                if (i != null)
                    i.SetActive(true);
            }
        }

        if (randomEnableOnUse != null && randomEnableOnUse.Length > 0)
        {
            foreach (var i in randomEnableOnUse)
            {
                // Each object is rolled separately, so with a chance of 0.3 each one shows about
                // 30% of the time.
                if (Random.value < chanceOnEnable)
                {
                    if (i != null)
                        i.SetActive(true);
                }
                    
            }
        }

        // A networked owner buffs every player in playerList; offline, or on a client that is not
        // the owner, only the user is buffed.
        if (BoltNetwork.IsConnected && GetComponent<BoltEntity>().IsOwner)
        {
            foreach (var i in GameManager.Instance.playerList)
                i.AddEffect(effect, true);
        }
        else
            target.AddEffect(effect, true);

        _time = Time.time + timeUseOffset;
        used = true;
    }

    /// <summary>
    /// Unlike OnUse, this leaves the random objects alone.
    /// </summary>
    public override void DisableIUO()
    {
        if (disableOnUse != null && disableOnUse.Length > 0)
        {
            foreach (var i in disableOnUse)
            {
                if (i != null)
                    i.SetActive(false);
            }
        }

        if (enableOnUse != null && enableOnUse.Length > 0)
        {
            foreach (var i in enableOnUse)
            {
                if (i != null)
                    i.SetActive(true);
            }
        }

        _time = Time.time + timeUseOffset;
        used = true;
    }
}
