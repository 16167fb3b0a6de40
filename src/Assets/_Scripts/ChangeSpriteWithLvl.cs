/*
 * Sets this object's sprite from a level table once the parent Creature reports it is initialised,
 * waiting one frame at a time until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeSpriteWithLvl : MonoBehaviour
{
    public LvlToSprite[] dictionary;

    void OnEnable() 
    {
        StartCoroutine(OnEnableCoroutine());
    }

    IEnumerator OnEnableCoroutine()
    {
        Creature p = GetComponentInParent<Creature>();
        while (!p.initialed)
            yield return new WaitForEndOfFrame();
        // Scanning from the end picks the last entry whose lvl the creature has reached, so the
        // table should be sorted by ascending lvl: with entries 1, 5 and 10, level 7 gets the 5
        // sprite. If no entry fits, the sprite stays as it was.
        for(int i = dictionary.Length - 1; i>=0; i--)
        {
            if (p.lvl >= dictionary[i].lvl)
            {
                GetComponent<SpriteRenderer>().sprite = dictionary[i].sprite;
                break;
            }
        }
    }
}

[System.Serializable]
public class LvlToSprite
{
    public int lvl;
    public Sprite sprite;
}
