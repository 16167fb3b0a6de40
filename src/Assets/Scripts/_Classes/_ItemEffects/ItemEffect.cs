/*
 * Base asset data shared by the armor, artifact and weapon effect assets: localized titles and
 * descriptions, an icon, an optional buff and a pet flag.
 */
using UnityEngine;

public class ItemEffect : ScriptableObject
{
    public string Title_RU;
    public string Title_EN;
    public string TitleMod_RU;
    public string TitleMod_EN;
    public bool UseEffectDescription;
    [TextArea(2, 3), Multiline]
    public string Descr_RU;
    [TextArea(2, 3), Multiline]
    public string Descr_EN;
    public Sprite Icon;
    public Buff effectBuff;
    public bool useEffectToPets;
    public string path;
}
