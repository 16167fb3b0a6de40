/*
 * Tracks a keyed set of scene objects so they stay removed or stay in place across a reload, using
 * PlayerPrefs entries named "tso_" plus each key. OnDestroyFunction writes -1 for an object that
 * is gone or inactive while a loading flag (helloFromGates or NeedLoading equal to 1) is set, and
 * 0 otherwise. Awake on the next load reads those values and removes each object marked -1.
 * Without a loading flag, Awake resets every entry to 0. On a connected Bolt client neither method
 * touches the prefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TempSavingManager : MonoBehaviour {
    [System.Serializable]
    public struct TempSavingObject
    {
        public string key;
        public GameObject go;
        public bool useDelayForUO;
    }
    public List<TempSavingObject> objects = new List<TempSavingObject>();
    public void Awake()
    {
        // A Bolt client only deactivates every tracked object and returns, so it neither reads nor
        // writes any tso_ entry.
        if (BoltNetwork.IsConnected && BoltNetwork.IsClient)
        {
            foreach (var tso in objects)
            {
                tso.go.SetActive(false);
            }
            return;
        }

        if (PlayerPrefs.GetInt("helloFromGates") == 1 || FileBasedPrefs.GetInt("NeedLoading", 0) == 1)
        {
            // Each key is followed by a colon, so keys a and b give "a:b:", which is stored under
            // tso__LIST.
            System.Text.StringBuilder strToSave = new System.Text.StringBuilder();
            foreach (var tso in objects)
            {
                strToSave.Append(tso.key);
                strToSave.Append(":");
                Debug.Log(tso.key + " : " + PlayerPrefs.GetInt("tso_" + tso.key));
                if(tso.go.GetComponentInParent<UO_Torch>())
                {
                    tso.go.GetComponentInParent<UO_Torch>().manualLoaded = true;
                }
                if (PlayerPrefs.GetInt("tso_" + tso.key) == -1)
                {
                    // With useDelayForUO the object's parent IUO is disabled and the object stays
                    // in the scene but inactive. Otherwise the object is destroyed, so the next
                    // OnDestroyFunction sees it as null and marks it -1 again.
                    if (tso.useDelayForUO)
                    {
                        if (tso.go.GetComponentInParent<IUO>())
                        {
                            tso.go.GetComponentInParent<IUO>().DisableIUO();
                            
                        }
                        tso.go.SetActive(false);
                    }
                    else
                    {
                        Destroy(tso.go);
                    }
                }
            }
            PlayerPrefs.SetString("tso__LIST", strToSave.ToString());
            Debug.Log("SAVED STRING: " + strToSave.ToString());
        }
        else
        {
            foreach (var tso in objects)
            {
                PlayerPrefs.SetInt("tso_" + tso.key, 0);
            }
        }
    }
    /// <summary>
    /// This is not a Unity message, so it runs only when called. An object is recorded as -1 only
    /// when it is null or inactive and a loading flag is set; every other case falls through to 0.
    /// </summary>
    public void OnDestroyFunction()
    {
        if (BoltNetwork.IsConnected && BoltNetwork.IsClient)
        {
            return;
        }
        foreach (var tso in objects)
        {
            if (tso.go == null || !tso.go.activeInHierarchy)
            {
                if (PlayerPrefs.GetInt("helloFromGates") == 1 || FileBasedPrefs.GetInt("NeedLoading", 0) == 1)
                {
                    Debug.Log(tso.key + " : -1");
                    PlayerPrefs.SetInt("tso_" + tso.key, -1);
                    continue;
                }
            }

            Debug.Log(tso.key + " : 0");
            PlayerPrefs.SetInt("tso_" + tso.key, 0);


        }
    }
}
