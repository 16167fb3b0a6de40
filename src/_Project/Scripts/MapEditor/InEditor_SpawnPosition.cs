/*
 * Editor marker for a spawn point, kept in a static registry that the map reads when saving spawn
 * positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class InEditor_SpawnPosition : InEditor_Object
{
    public bool RandomSpawnPosition;

    public static List<GameObject> InstanceS;

    public override void EditorEnable()
    {
        if(InstanceS!=null && InstanceS.Count > 0)
        {
            foreach(GameObject i in InstanceS)
            {
                if (i != null && i.gameObject.activeInHierarchy)
                {
                    // A non-random marker replaces every active marker. A random marker replaces
                    // only non-random ones, so random markers pile up.
                    if(!RandomSpawnPosition || !i.GetComponent<InEditor_SpawnPosition>().RandomSpawnPosition)
                    Destroy(i);
                }
            }
            // Walks backwards so RemoveAt does not shift entries still to be checked.
            for(int i = InstanceS.Count - 1; i >= 0; i--)
            {
                if (InstanceS[i] == null)
                    InstanceS.RemoveAt(i);
            }
        }
        else
        {
            InstanceS = new List<GameObject>();
        }
        InstanceS.Add(gameObject);
    }

    public override void OnSaving()
    {

    }
}
