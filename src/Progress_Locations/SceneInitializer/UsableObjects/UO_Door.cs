/*
 * Runs a door that switches between its Opened and Closed objects each time it is used. It is
 * usable only while no key is needed and Closed is assigned. While a creature stays nearby and the
 * door becomes unusable, the game manager is asked to re-check the usable object.
 * ChangeNeedKeyState also copies the key flag into the networked state when this client owns the
 * door.
 */
using System.Xml.Serialization;
using UnityEngine;

public class UO_Door : IUO
{
    bool opened = false;
    public bool needKey = false;
    public bool changeLayerAfterUse = false;

    public GameObject Opened;
    public GameObject Closed;

    GameManager GM;

    public override void Initialize()
    {
        // Falls back to the object tagged GameController when the singleton is not set yet.
        GM = GameManager.Instance ?? GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
    }

    public override bool Condition(Creature t)
    {
        return !needKey && Closed != null;
    }

    public override void OnStay()
    {
        // Condition ignores its argument, so passing null is harmless here.
        if(!Condition(null))
            GM.CheckIUO(UO);
    }

    public override void OnUse()
    {
        OnUseRPC();
    }

    public void OnUseRPC()
    {
        if (!needKey)
        {
            opened = !opened;

            UpdateDoor();
        }
    }

    public void UpdateDoor()
    {
        Opened.SetActive(opened);
        Closed.SetActive(!opened);

        if (changeLayerAfterUse)
        {
            // The layer is changed only on the first use, because the flag is cleared right after.
            Closed.layer = 10;
            changeLayerAfterUse = false;
        }
    }

    public void ChangeNeedKeyState(bool needKey)
    {
        this.needKey = needKey;

        // Only the owning client writes the networked flag.
        if (BoltNetwork.IsConnected && GetComponent<BoltEntity>().IsOwner)
        {
            GetComponent<UsableObjectPhotonController>().state.CustomBool = needKey;
        }   
    }
}
