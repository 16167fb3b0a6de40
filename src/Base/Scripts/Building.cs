/*
 * A base building whose level is stored in FileBasedPrefs. LoadBuilding reads the stored level and
 * redraws the view from it: at level 0 the icon is tinted grey and the level-1 objects are
 * switched off. UpBuilding raises the level by one, stores it and redraws. SizeOfIcon plays a
 * short pulse on the icon.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Building : MonoBehaviour
{
    public enum UpdTypes { manual, auto }

    [Serializable]
    public class Level
    {
        public int price;
        public int gems;
    }

    public string nameID;
    public int lvl;
    public Level[] levels = new Level[0];
    public bool FirstByGems;
    public UpdTypes updType = UpdTypes.manual;
    public int autoLvl_lvlBonusStep = 1;
    public Sprite icon;

    [Header("View")]
    public Image iconImage;
    public GameObject[] activeFromLevel1;

    Coroutine sizeCoroutine;

    /// <summary>
    /// A nameID of "shop" gives the key "bld_shop", which is the same key Item.Price reads for its
    /// markup.
    /// </summary>
    string PrefsKey
    {
        get { return "bld_" + nameID; }
    }

    public bool IsMaxLevel
    {
        // Levels run from 0 to levels.Length. With three entries the building is at its top once
        // lvl reaches 3, and an empty array makes it maxed from the start.
        get { return lvl >= levels.Length; }
    }

    public void LoadBuilding()
    {
        lvl = FileBasedPrefs.GetInt(PrefsKey, 0);

        if (iconImage)
        {
            if (icon)
                iconImage.sprite = icon;
            iconImage.color = lvl > 0 ? Color.white : new Color(0.4f, 0.4f, 0.4f, 1f);
        }
        if (activeFromLevel1 != null)
        {
            foreach (var go in activeFromLevel1)
            {
                if (go)
                    go.SetActive(lvl > 0);
            }
        }
    }

    public void UpBuilding()
    {
        if (IsMaxLevel) return;

        lvl++;
        FileBasedPrefs.SetInt(PrefsKey, lvl);
        LoadBuilding();
    }

    public void SizeOfIcon()
    {
        // StartCoroutine fails on an inactive object, so an inactive building skips the pulse.
        if (!isActiveAndEnabled) return;

        // A new pulse restarts the running one, so scale changes never stack.
        if (sizeCoroutine != null)
            StopCoroutine(sizeCoroutine);
        sizeCoroutine = StartCoroutine(SizeOfIconCoroutine());
    }

    IEnumerator SizeOfIconCoroutine()
    {
        Transform t = iconImage ? iconImage.transform : transform;
        const int frames = 8;
        for (int i = 0; i <= frames; i++)
        {
            // The scale follows half a sine wave over nine steps: 1 at i = 0 and at i = 8, 1.15 at
            // i = 4, taking about 0.18 s of unscaled time in all.
            float k = 1f + 0.15f * Mathf.Sin(Mathf.PI * i / frames);
            t.localScale = new Vector3(k, k, 1f);
            yield return new WaitForSecondsRealtime(0.02f);
        }
        // Resets to exactly one, so the icon comes to rest at its plain size.
        t.localScale = Vector3.one;
        sizeCoroutine = null;
    }
}
