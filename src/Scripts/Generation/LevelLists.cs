using System;
using System.Collections.Generic;
using UnityEngine;

// The mobs that may be generated on one floor.
[Serializable]
public class LevelLists
{
    public List<GameObject> mobsList = new List<GameObject>();
}
