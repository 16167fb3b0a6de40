/*
 * Spawns or attaches a static object on Start the same way StaticNetworkObject does, and also
 * mirrors up to eight listed child transforms across the network. On every simulation tick the
 * owner copies each slot's active flag, local position, z rotation and scale into the state array.
 * Other peers get a callback when the array changes and write those values back onto their own
 * transforms. Attached can also switch off animation and trap behaviour on non-owners, so those
 * copies follow the synced state instead of running on their own.
 */
using UnityEngine;
using Bolt;
using System;

public class StaticObjectCustomController : EntityBehaviour<IStaticObjectCustomArray>
{
    /// <summary>
    /// Both flags act only in Attached, and only on peers that do not own the entity.
    /// </summary>
    public bool disableAnimations = true;
    public bool disableEnabledTrap;
    public bool instantiateOnAwake;
    /// <summary>
    /// Eight slots by default. The sync loops stop at index 7 even if the inspector makes the array
    /// longer, and null slots are skipped.
    /// </summary>
    public Transform[] customObjectsArray = new Transform[8];
    void Start()
    {
        if (BoltNetwork.IsConnected && transform.parent != null)
        {
            transform.SetParent(null);
            instantiateOnAwake = true;
        }
        if (BoltNetwork.IsConnected)
            if (entity == null || !entity.IsAttached)
            {
                BoltEntity[] childEntity = GetComponentsInChildren<BoltEntity>();
                if (childEntity.Length > 0)
                    foreach (BoltEntity be in childEntity)
                        be.transform.SetParent(null);

                if (BoltNetwork.IsServer)
                {
                    if (instantiateOnAwake)
                    {
                        if (GetComponent<SavingObject>())
                        {
                            if (BoltNetwork.IsServer)
                            {
                                string path = GetComponent<SavingObject>().path;
                                string[] sPath = path.Split('/');
                                if (GetComponent<Rigidbody2D>())
                                    GetComponent<Rigidbody2D>().isKinematic = true;
                                if (GetComponent<Collider2D>())
                                    GetComponent<Collider2D>().enabled = false;
                                try
                                {
                                    GameObject go = BoltNetwork.Instantiate(Resources.Load<GameObject>(path) ?? Resources.Load<GameObject>(sPath[sPath.Length - 1]), transform.position, transform.rotation) as GameObject;
                                }
                                catch (Exception e)
                                {
                                    Debug.LogError("CAN'T INST STATIC OBJ [" + path + "]" + "\n" + e, gameObject);
                                }

                            }
                            Destroy(gameObject);
                            return;
                        }
                    }
                    else
                        BoltNetwork.Attach(gameObject);
                }
                else
                    gameObject.SetActive(false);

            }
    }

    public override void Attached()
    {
        if (!entity.IsOwner && disableAnimations && GetComponent<Animation>())
            GetComponent<Animation>().enabled = false;
        if (!entity.IsOwner && disableEnabledTrap && GetComponent<TrapEnableDisable>())
            GetComponent<TrapEnableDisable>().enabled = false;

        // Registered for every element of ObjectsArray, so any slot change runs OnObjectsUpdated,
        // which reapplies all slots and not only the one that changed.
        state.AddCallback("ObjectsArray[]", OnObjectsUpdated);
    }

    public override void SimulateOwner()
    {
        if (entity.IsOwner && entity.IsAttached)
            for (int i = 0; i < customObjectsArray.Length && i < 8; i++)
                if (customObjectsArray[i] != null)
                {
                    // The enabled flag is always sent, but transform values are sent only while
                    // the object is active in the hierarchy, so a hidden object keeps its last
                    // synced pose.
                    state.ObjectsArray[i].ObjectEnabled = customObjectsArray[i].gameObject.activeInHierarchy;
                    if (customObjectsArray[i].gameObject.activeInHierarchy)
                    {
                        state.ObjectsArray[i].ObjectPosition = customObjectsArray[i].localPosition;
                        // Only the z euler angle is sent: a local rotation of (0, 0, 90) goes out
                        // as 90.
                        state.ObjectsArray[i].ObjectRotation = customObjectsArray[i].localRotation.eulerAngles.z;
                        state.ObjectsArray[i].ObjectScale = customObjectsArray[i].localScale;
                    }
                }
    }

    public void OnObjectsUpdated()
    {
        if (!entity.IsOwner && entity.IsAttached)
            for (int i = 0; i < customObjectsArray.Length && i < 8; i++)
                if (customObjectsArray[i] != null)
                {
                    // Activation is applied first so the check below sees the new state. If a
                    // parent is inactive, activeInHierarchy stays false and the pose is not
                    // applied.
                    customObjectsArray[i].gameObject.SetActive(state.ObjectsArray[i].ObjectEnabled);
                    if (customObjectsArray[i].gameObject.activeInHierarchy)
                    {
                        customObjectsArray[i].localPosition = state.ObjectsArray[i].ObjectPosition;
                        // Keeps the local x and y angles and replaces only z with the synced
                        // value.
                        customObjectsArray[i].localRotation = Quaternion.Euler(customObjectsArray[i].localRotation.eulerAngles.x, customObjectsArray[i].localRotation.eulerAngles.y, state.ObjectsArray[i].ObjectRotation);
                        customObjectsArray[i].localScale = state.ObjectsArray[i].ObjectScale;
                    }
                }
    }
}
