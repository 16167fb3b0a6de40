/*
 * Replaces itself with one random option allowed at the current depth, which is read from
 * PlayerPrefs and shifted by defValue. Options are either prefabs, instantiated at this object's
 * pose before it is destroyed, or children in the same order as the objects list, of which one is
 * kept and activated. With autoInitOnAwake it runs in Awake, but only offline or on the server;
 * otherwise Initialize must be called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RandomChest : MonoBehaviour
{
    public int maxFloor = 25;
    public int step = 5;
    public int defValue;
    public List<GenerationObject> objects;

    public bool autoInitOnAwake;

    public bool objectInChilds;
    [Tooltip("Сбрасывает повороты (дочерних) объектов - удобно, чтобы не делать симметричные префабы, можно просто повернуть один и тот же")]
    public bool resetRotation;
    
    void Awake()
    {
        if (autoInitOnAwake)
        {
            if (!BoltNetwork.IsConnected || BoltNetwork.IsServer)
            {
                Initialize();
            }
        }
    }

    public void Initialize()
    {
        // Negative depths are clamped to 0; e.g. depth 3 with defValue -1 gives 2, so entries with
        // minDeep 0 and 2 stay and minDeep 4 is dropped.
        int deep = PlayerPrefs.GetInt("curDeep", 1) + defValue;
        if (deep < 0)
            deep = 0;
        for (int i = objects.Count - 1; i >= 0; i--)
        {
            if (objects[i].minDeep > deep)
            {
                objects.RemoveAt(i);
                if (objectInChilds && transform.childCount >= i)
                {
                    var removed = transform.GetChild(i);
                    // Unparenting first makes childCount and the child indices shrink at once,
                    // since Destroy only takes effect at the end of the frame.
                    removed.SetParent(null);
                    Destroy(removed.gameObject);
                }
            }
            else
            if(objectInChilds)
                transform.GetChild(i).gameObject.SetActive(false);
        }
        // If no option qualifies, the object is left as it is.
        if ((transform.childCount > 0 && objectInChilds) || objects.Count > 0)
        {
            if (objectInChilds)
            {
                var obj = transform.childCount == 1 ? 0 : UnityEngine.Random.Range(0, transform.childCount);
                for (int i = transform.childCount - 1; i >= 0; i--)
                {
                    if(i != obj)
                        Destroy(transform.GetChild(i).gameObject);
                    else
                    {
                        transform.GetChild(i).gameObject.SetActive(true);

                        if (resetRotation)
                        {
                            for (int j = 0; j < transform.GetChild(i).transform.childCount; j++)
                            {
                                // Subtracts this object's Euler angles from each grandchild's,
                                // which undoes the parent's rotation on them.
                                var rot = Quaternion.Euler(transform.GetChild(i).transform.GetChild(j).transform.rotation.eulerAngles - transform.rotation.eulerAngles);
                                transform.GetChild(i).transform.GetChild(j).transform.rotation = rot;
                            }
                        }
                    }
                }
            }
            else
            {
                var obj = objects.Count == 1 ? 0 : UnityEngine.Random.Range(0, objects.Count);
                Instantiate(objects[obj].obj, transform.position, transform.rotation);
                Destroy(gameObject);
            }
        }
    }
}

[Serializable]
public class GenerationObject
{
    public int minDeep;
    public GameObject obj;
}
