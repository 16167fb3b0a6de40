/*
 * Holds one skill's id, level, icon and upgrade list on a Unity component, and turns them into
 * localized UI text. Name and Description look up SmartLocalization keys built from nameID, and
 * Upgrage builds a multi-line text that sets each upgrade's next-level value beside its current
 * one. The level is stored in FileBasedPrefs under "skill_" plus nameID: ReloadSkill reads it and
 * clamps it to 0–25, and SaveSkill writes it back. The text properties read the lvl field, so they
 * show the stored level only after ReloadSkill has run.
 */
using SmartLocalization;
using UnityEngine;
using System.Collections.Generic;

public class Skill : MonoBehaviour {
    public string Name {
        get{
            // The level suffix is added only when lvl is above 0, so an unlearned skill shows its
            // bare localized name.
            return LanguageManager.Instance.GetTextValue("skill_"+nameID) + (lvl > 0 ? (" ("+LanguageManager.Instance.GetTextValue("main_lvl_short")+" "+lvl+")") : "");
        }
    }
    public string Description {
        get{
            return LanguageManager.Instance.GetTextValue("skill_dsc_"+nameID);
        }
    }
    /// <summary>
    /// Copies the five data fields; upgrades is a List, so the copy shares the same list object
    /// rather than getting its own.
    /// </summary>
    public Skill(Skill s){
        nameID = s.nameID;
        lvl = s.lvl;
        icon = s.icon;
        _default = s._default;
        upgrades = s.upgrades;
    }
    /// <summary>
    /// Creates a new GameObject named after the source, adds a Skill component to it and copies the
    /// same fields into it, so the result is a separate scene object that still shares the upgrades
    /// list.
    /// </summary>
    public static void CopySkill(Skill s2, out Skill s1){
        s1 = new GameObject(s2.name).AddComponent<Skill>();
        s1.nameID = s2.nameID;
        s1.lvl = s2.lvl;
        s1.icon = s2.icon;
        s1._default = s2._default;
        s1.upgrades = s2.upgrades;
    }
    /// <summary>
    /// Returns an empty string at level 0, because every branch below needs lvl above 0; at level
    /// 25 it shows only current values.
    /// </summary>
    public string Upgrage{
        get{
            string s = "";
            // The "next level" header appears only at levels 1–24, since level 25 has no next
            // level.
            if(lvl > 0 && lvl < 25)
                s += LanguageManager.Instance.GetTextValue("skillUI_lvlNext")+":";
            foreach(UpgradeClass u in upgrades){
                // When Custom_RU is present, each upgrade shows fixed per-level strings instead of
                // computed numbers; the arrays are indexed directly by level, with index lvl+1
                // read below level 25.
                if(u.Custom_RU != null && u.Custom_RU.Length >= lvl && lvl > 0){
                    s += "\n";
                    // A stored "lang" of 0, which is also the default when unset, selects the
                    // English array; any other value selects the Russian one.
                    if (FileBasedPrefs.GetInt("lang", 0) == 0) {
                        if (lvl == 25)
                            s += u.Custom_EN[lvl];
                        else
                            s += u.Custom_EN[lvl+1];
                        // The "now" note is added only when the current and next strings differ,
                        // so unchanged values are not repeated.
                        if (lvl < 25 && u.Custom_EN[lvl] != u.Custom_EN[lvl+1])
                            s += " ("+LanguageManager.Instance.GetTextValue("skillUI_now") + " " + u.Custom_EN[lvl]+")";
                    }else{
                        if(lvl == 25)
                            s += u.Custom_RU[lvl];
                        else
                            s += u.Custom_RU[lvl+1];
                        if(lvl < 25 && u.Custom_RU[lvl] != u.Custom_RU[lvl+1])
                            s += " ("+LanguageManager.Instance.GetTextValue("skillUI_now") + " " + u.Custom_RU[lvl]+")";
                    }
                }else{
                    // Computed path. Example with percents, valueDefault 10, valuePerLvl 2, lvl 3:
                    // the next value is 10+2*4 = 18, giving "+18% label", and the block below
                    // appends " (now 16%)".
                    if(lvl > 0 && lvl < 25) {
                        s += "\n";
                        if (u.percents) {
                            // The sign comes from the level-1 value, valueDefault+valuePerLvl, not
                            // from the value shown.
                            s += (u.valueDefault + u.valuePerLvl) < 0 ? "" : "+";
                            s += (u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                            s += "%";
                        } else if (u.step != 1) {
                            s += (u.valueDefault + u.valuePerLvl * (lvl+u.step)) < 0 ? "" : "+";
                            s += (u.valueDefault + u.valuePerLvl * ((lvl+1) / u.step)).ToString();
                        } else if (u.notInt) {
                            // onlyOdd lowers an even floored value by one. Example: valueDefault
                            // 1, valuePerLvl 1.5, lvl 2 gives floor(5.5) = 5, which is odd and
                            // shown as is.
                            if (u.onlyOdd) {
                                if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 == 0) {
                                    s += (u.valueDefault + u.valuePerLvl * (lvl + 1) - 1).ToString();
                                } else {
                                    s += (u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                                }
                            } else {
                                s += (u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                            }
                        } else {
                            if (u.onlyOdd) {
                                if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 == 0) {
                                    s += (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) - 1).ToString();
                                } else {
                                    s += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                                }
                            } else {
                                s += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                            }
                        }
                        s += " ";
                        s += LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                    }
                    // Appends the current value only when it differs from the next value, or at
                    // level 25, where it becomes the upgrade's own line with its label because no
                    // next-level line was written.
                    if(lvl > 0) {
                        if(u.percents){
                            if ((u.valueDefault + u.valuePerLvl * (lvl + 1)) != (u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25) {
                                if (lvl < 25) {
                                    s += " (" + LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                } else {
                                    s += "\n" + ((u.valueDefault + u.valuePerLvl) < 0 ? "" : "+");
                                }
                                s += (u.valueDefault + u.valuePerLvl * (lvl)).ToString() + "%";
                                if (lvl < 25) {
                                    s += ")";
                                } else {
                                    s += " " + LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                }
                            }
                        } else if (u.step != 1) {
                            if ((u.valueDefault + u.valuePerLvl * ((lvl + 1) / u.step)) != (u.valueDefault + u.valuePerLvl * ((lvl) / u.step)) || lvl == 25) {
                                if (lvl < 25) {
                                    s += " (" + LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                } else {
                                    s += "\n" + ((u.valueDefault + u.valuePerLvl) < 0 ? "" : "+");
                                }
                                s += (u.valueDefault + u.valuePerLvl * ((lvl) / u.step)).ToString();
                                if (lvl < 25) {
                                    s += ")";
                                } else {
                                    s += " " + LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                }
                            }
                        } else if (u.onlyOdd) {
                            if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 != 0 && (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) != Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25)) {
                                if (lvl < 25) {
                                    s += " (" + LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                } else {
                                    s += "\n";
                                }
                                s += (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) - (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) % 2 == 0 ? 1 : 0)).ToString();
                                if (lvl < 25) {
                                    s += ")";
                                } else {
                                    s += " " + LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                }
                            }
                        } else if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) != Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25) {
                            if (lvl < 25) {
                                s += " (" + LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                            } else {
                                s += "\n";
                            }
                            s += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)).ToString();
                            if (lvl < 25) {
                                s += ")";
                            } else {
                                s += " " + LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                            }
                        }
                    }
                }
            }
            // Upgrades are handled in list order, and each one starts its own line.
            return s;
        }
    }
    /// <summary>
    /// Suffix shared by the localization keys and by the FileBasedPrefs save key.
    /// </summary>
    public string nameID;
    public int lvl;
    public Sprite icon;
    /// <summary>
    /// When true, a skill with no saved entry loads at level 1 instead of 0.
    /// </summary>
    public bool _default;
    public List<UpgradeClass> upgrades;
    /// <summary>
    /// Clamping keeps lvl within 0–25, the range that the level 25 checks in Upgrage expect.
    /// </summary>
    public void ReloadSkill(){
        lvl = FileBasedPrefs.GetInt("skill_" + nameID, _default ? 1 : 0);
        lvl = Mathf.Clamp(lvl, 0, 25);
    }
    /// <summary>
    /// Writes lvl as it stands, without clamping; the next ReloadSkill clamps it.
    /// </summary>
    public void SaveSkill(){
        FileBasedPrefs.SetInt("skill_" + nameID, lvl);
    }
}
