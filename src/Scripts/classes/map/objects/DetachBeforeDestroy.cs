/*
 * When this object is destroyed during play and a game manager exists, it unparents each non-null
 * listed object so that object is not destroyed along with it; any exception is swallowed.
 */
using UnityEngine;

public class DetachBeforeDestroy : MonoBehaviour
{
    public GameObject[] objects;

    private void OnDestroy()
    {
        try
        {
            if (Application.isPlaying)
            {
                if (GameManager.Instance)
                {
                    for (int i = objects.Length - 1; i >= 0; i--)
                    {
                        if (objects[i] != null)
                            objects[i].transform.SetParent(null);
                    }
                }
            }
        }
        catch { }
    }
}
