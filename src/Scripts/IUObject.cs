/*
 * Base class for usable world objects, with virtual hooks that by default do nothing or allow use.
 * While target is set, FixedUpdate calls OnStay on every physics step. Subclasses combine their
 * own Condition with NetworkCondition to decide who may use them.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[SerializeField]
public class IUO:MonoBehaviour, IUObject
{
    public UsableObject UO;
    public string Title_RU;
    public string Title_EN;
    public UsableObjectPhotonController BoltController;

    /// <summary>
    /// Set from outside; null means no creature is in range, and FixedUpdate stops calling OnStay.
    /// </summary>
    public Creature target { get; set; }

    void FixedUpdate()
    {
        if (target != null)
        {
            OnStay();
        }
    }

    public bool NetworkCondition(Creature t)
    {
        // Offline, any creature passes. Online, the creature must be alive and own its networked
        // character, so t must not be null.
        return !BoltNetwork.IsConnected || t.alive && t.GetComponent<CharacterPhotonController>().entity.IsOwner;
    }

    public virtual void Initialize()
    {

    }

    public virtual bool Condition(Creature t)
    {
        return true;
    }

    public virtual void DisableIUO()
    {

    }

    public virtual void OnEnter(GameObject obj)
    {
    }
    public virtual void OnStay()
    {

    }

    public virtual void OnUse()
    {

    }
    public virtual void OnExit()
    {
    }
}
