/*
 * Turns a scene-placed object into a network entity on Start. When connected and not yet attached,
 * it unparents itself and every child BoltEntity, and a parented object is also pushed onto the
 * re-spawn path. The server then either spawns a network copy from the SavingObject resource path
 * and destroys this one, or attaches this object as it is. Clients deactivate their unattached
 * copy.
 */
using UnityEngine;
using Bolt;
using System;

public class StaticNetworkObject : EntityBehaviour<IStaticObject>
{
    public bool instantiateOnAwake;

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
                // Children are freed first so that destroying this object below does not take
                // child entities with it.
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
                                // Unity removes the original only at the end of the frame, so its
                                // physics is switched off to keep it from pushing the copy spawned
                                // at the same position.
                                if (GetComponent<Rigidbody2D>())
                                    GetComponent<Rigidbody2D>().isKinematic = true;
                                if (GetComponent<Collider2D>())
                                    GetComponent<Collider2D>().enabled = false;
                                try
                                {
                                    // Tries the full resource path first, then only its last
                                    // segment, so "Props/Crate" falls back to "Crate".
                                    GameObject go = BoltNetwork.Instantiate(Resources.Load<GameObject>(path) ?? Resources.Load<GameObject>(sPath[sPath.Length - 1]), transform.position, transform.rotation) as GameObject;
                                }
                                catch (Exception e)
                                {
                                    Debug.LogError("CAN'T INST STATIC OBJ [" + path + "]" + "\n" + e, gameObject);
                                }

                            }
                            // Reached even when spawning threw, so the scene copy is removed
                            // either way.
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
}
