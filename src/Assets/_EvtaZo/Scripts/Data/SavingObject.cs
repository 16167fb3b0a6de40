/*
 * Component that holds a slash-separated path and an active flag.
 */
using UnityEngine;

[System.Serializable]
[SerializeField, DisallowMultipleComponent]
public class SavingObject : MonoBehaviour{
    /// <summary>
    /// Returns the part after the last '/': "a/b/c" gives "c", and a path with no slash is returned
    /// whole.
    /// </summary>
    public string GetClearPath{
        get{
            var pathSplit = path.Split(new char[] { '/' });

            return pathSplit[pathSplit.Length - 1];
        }
    }
            
    public string path;
    public bool active = true;
}
