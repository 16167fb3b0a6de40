/*
 * Leaves active only the object with the highest minFloor not above the current depth stored in
 * PlayerPrefs, and deactivates the rest; Initialize needs SortObjects to run first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectFloorRequired : MonoBehaviour
{
    public List<ObjFloorReqHolder> objects = new List<ObjFloorReqHolder>();
    private void Awake()
    {
        SortObjects();
        Initialize();
    }

    public void SortObjects()
    {
        objects = objects.OrderBy(obj => obj.minFloor).ToList();
    }

    public void Initialize()
    {
        int deep = PlayerPrefs.GetInt("curDeep", 1);

        bool cstmBool = false;
        // Scanning down the ascending list, the first match wins; e.g. minFloors 1, 5, 10 at depth
        // 7 enable only the 5 entry, and at depth 0 none.
        for (int i = objects.Count - 1; i >= 0; i--)
        {
            if (cstmBool || deep < objects[i].minFloor)
            {
                objects[i].obj.SetActive(false);
            }
            else
            {
                cstmBool = true;
                objects[i].obj.SetActive(true);
            }
        }
    }
}

[System.Serializable]
public class ObjFloorReqHolder
{
    public GameObject obj;
    public int minFloor;
}
