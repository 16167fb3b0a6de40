/*
 * Defines a skill asset whose level is saved in FileBasedPrefs under "skill_" plus nameID and
 * whose display strings are SmartLocalization lookups built from that nameID. ReloadSkill reads
 * the saved level and clamps it to 0..25, and SaveSkill writes it back. Name, Upgrage and
 * UpgrageClear read whatever lvl holds, so they show the saved level only after ReloadSkill has
 * run. Upgrage and UpgrageClear walk the upgrades list, take each entry's next-level text from
 * per-level custom strings or from a linear formula, and add the current value as a localized
 * "now" note when it differs. CopySkill builds a new instance from a Skill component or from
 * another SO_Skill.
 */
using UnityEngine;
using System.Collections.Generic;

public class SO_Skill : ScriptableObject{
    public enum SkillType { SpeedAttack, StrengthSkill, SpecialSkill }
    
    /// <summary>
    /// An empty nameID returns an empty name before any lookup; the level suffix is added only when
    /// lvl is above 0.
    /// </summary>
    public string Name {
        get{
            if(nameID == "")
                return "";
            // Example: nameID "fire" and lvl 3 give the "skill_fire" text followed by " (", the
            // "main_lvl_short" text, a space, "3" and ")".
            return SmartLocalization.LanguageManager.Instance.GetTextValue("skill_"+nameID) + (lvl > 0 ? (" ("+SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short")+" "+lvl+")") : "");
        }
    }
    public string Description {
        get{
            return SmartLocalization.LanguageManager.Instance.GetTextValue("skill_dsc_"+nameID);
        }
    }
    /// <summary>
    /// Builds a new SO_Skill from a Skill component, copying nameID, lvl, icon, _default and the
    /// upgrades reference; defaultClass and enumIndex keep their default values on the result.
    /// </summary>
    public static void CopySkill(Skill s2, out SO_Skill s1){
        s1 = CreateInstance<SO_Skill>();
        s1.nameID = s2.nameID;
        s1.lvl = s2.lvl;
        s1.icon = s2.icon;
        s1._default = s2._default;
        // Assigns the same List object, so the source and the copy share one upgrades list and an
        // edit through either one shows in both.
        s1.upgrades = s2.upgrades;
    }
    /// <summary>
    /// Same copy from another SO_Skill, so the result again shares its upgrades list with the
    /// source.
    /// </summary>
    public static void CopySkill(SO_Skill s2, out SO_Skill s1){
        s1 = CreateInstance(typeof(SO_Skill)) as SO_Skill;
        s1.nameID = s2.nameID;
        s1.lvl = s2.lvl;
        s1.icon = s2.icon;
        s1._default = s2._default;
        s1.upgrades = s2.upgrades;
    }
    /// <summary>
    /// Builds the same per-upgrade lines as Upgrage but without its "next level" heading. With lvl
    /// 0 every upgrade is skipped and the result is empty.
    /// </summary>
    public string UpgrageClear{
        get{
            string s = "";
            foreach(UpgradeClass u in upgrades){
                // Custom-text path, taken when Custom_RU exists, has at least lvl entries and lvl
                // is above 0. The arrays are indexed by level: entry lvl+1 holds the next level's
                // text and entry lvl the current one.
                if(u.Custom_RU != null && u.Custom_RU.Length >= lvl && lvl > 0){
                    s += "\n";
                    // The "lang" pref selects the array: 0 reads Custom_EN and any other value
                    // reads Custom_RU.
                    if (FileBasedPrefs.GetInt("lang", 0) == 0) {
                        // Level 25 is the top of ReloadSkill's clamp and has no next entry, so the
                        // current entry is shown instead.
                        if (lvl == 25)
                            s += u.Custom_EN[lvl];
                        else
                            s += u.Custom_EN[lvl+1];
                        // The "now" note with the current text is added only below level 25, and
                        // only when the current and next entries differ.
                        if (lvl < 25 && u.Custom_EN[lvl] != u.Custom_EN[lvl+1])
                            s += " ("+SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " " + u.Custom_EN[lvl]+")";
                    }else{
                        if(lvl == 25)
                            s += u.Custom_RU[lvl];
                        else
                            s += u.Custom_RU[lvl+1];
                        if(lvl < 25 && u.Custom_RU[lvl] != u.Custom_RU[lvl+1])
                            s += " ("+SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " " + u.Custom_RU[lvl]+")";
                    }
                }else{
                    // Formula path, first half: below level 25, append a line with the next
                    // level's value, valueDefault + valuePerLvl * (lvl + 1), followed by a space
                    // and the localized "skillUI_" + id label.
                    if(lvl > 0 && lvl < 25) {
                        s += "\n";
                        if (u.percents) {
                            // The plus sign depends on the level-one value, valueDefault +
                            // valuePerLvl; a negative number brings its own minus through
                            // ToString. Example: valueDefault 0, valuePerLvl 5 and lvl 2 give
                            // "+15%".
                            s += (u.valueDefault + u.valuePerLvl) < 0 ? "" : "+";
                            s += (u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                            s += "%";
                        } else if (u.step != 1) {
                            // With a step, the level counts in whole steps through integer
                            // division: step 5 and lvl 4 give (4+1)/5 = 1, so the shown value is
                            // valueDefault + valuePerLvl. The sign test uses lvl + step rather
                            // than that quotient.
                            s += (u.valueDefault + u.valuePerLvl * (lvl+u.step)) < 0 ? "" : "+";
                            s += (u.valueDefault + u.valuePerLvl * ((lvl+1) / u.step)).ToString();
                        } else if (u.notInt) {
                            // notInt shows the raw float value; with onlyOdd, a value whose floor
                            // is even is lowered by 1, so 4.5 shows as 3.5.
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
                            // The integer display floors the value; onlyOdd turns an even floor
                            // into the odd number below it, so 4 shows as 3 and 5 stays 5.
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
                        s += SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                    }
                    // Second half: add the current level's value, either as a parenthesized "now"
                    // note after the next-level line or, at level 25, as a separate labelled line,
                    // because the first half writes nothing at that level.
                    if(lvl > 0) {
                        if(u.percents){
                            // Exact float comparison: with valuePerLvl 0 the two values match and
                            // no note is added below level 25. Example: valueDefault 0,
                            // valuePerLvl 5 and lvl 2 add a note showing 10%.
                            if ((u.valueDefault + u.valuePerLvl * (lvl + 1)) != (u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25) {
                                if (lvl < 25) {
                                    s += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                } else {
                                    // The level-25 line uses the same sign rule as the first half,
                                    // taken from the level-one value.
                                    s += "\n" + ((u.valueDefault + u.valuePerLvl) < 0 ? "" : "+");
                                }
                                s += (u.valueDefault + u.valuePerLvl * (lvl)).ToString() + "%";
                                if (lvl < 25) {
                                    s += ")";
                                } else {
                                    s += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                }
                            }
                        } else if (u.step != 1) {
                            // Compares the step quotients for lvl+1 and lvl, so a note appears
                            // only where a new step begins: with step 5, lvl 4 (1 against 0) gets
                            // a note and lvl 5 (1 against 1) does not.
                            if ((u.valueDefault + u.valuePerLvl * ((lvl + 1) / u.step)) != (u.valueDefault + u.valuePerLvl * ((lvl) / u.step)) || lvl == 25) {
                                if (lvl < 25) {
                                    s += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                } else {
                                    s += "\n" + ((u.valueDefault + u.valuePerLvl) < 0 ? "" : "+");
                                }
                                s += (u.valueDefault + u.valuePerLvl * ((lvl) / u.step)).ToString();
                                if (lvl < 25) {
                                    s += ")";
                                } else {
                                    s += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                }
                            }
                        } else if (u.onlyOdd) {
                            // For onlyOdd, a note needs the next level's floored value to be odd
                            // and different from the current floor, or the level to be 25.
                            if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 != 0 && (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) != Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25)) {
                                if (lvl < 25) {
                                    s += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                } else {
                                    s += "\n";
                                }
                                s += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * ((lvl) ) - 1).ToString();
                                if (lvl < 25) {
                                    s += ")";
                                } else {
                                    s += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                }
                            }
                        } else if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) != Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25) {
                            // Plain integer case: a note appears only when flooring changes
                            // between lvl and lvl+1. For example, valueDefault 1, valuePerLvl 0.5
                            // and lvl 2 give 2 and 2.5, which both floor to 2, so there is no
                            // note.
                            if (lvl < 25) {
                                s += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                            } else {
                                s += "\n";
                            }
                            s += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)).ToString();
                            if (lvl < 25) {
                                s += ")";
                            } else {
                                s += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                            }
                        }
                    }
                }
            }
            return s;
        }
    }
    /// <summary>
    /// Same lines as UpgrageClear, preceded by the localized "skillUI_lvlNext" text and a colon for
    /// levels 1 to 24; level 0 and level 25 get no heading.
    /// </summary>
    public string Upgrage{
        get{
            string s = "";
            if(lvl > 0 && lvl < 25)
                s += SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_lvlNext")+":";
            foreach(UpgradeClass u in upgrades){
                if(u.Custom_RU != null && u.Custom_RU.Length >= lvl && lvl > 0){
                    s += "\n";
                    if (FileBasedPrefs.GetInt("lang", 0) == 0) {
                        if (lvl == 25)
                            s += u.Custom_EN[lvl];
                        else
                            s += u.Custom_EN[lvl+1];
                        if (lvl < 25 && u.Custom_EN[lvl] != u.Custom_EN[lvl+1])
                            s += " ("+SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " " + u.Custom_EN[lvl]+")";
                    }else{
                        if(lvl == 25)
                            s += u.Custom_RU[lvl];
                        else
                            s += u.Custom_RU[lvl+1];
                        if(lvl < 25 && u.Custom_RU[lvl] != u.Custom_RU[lvl+1])
                            s += " ("+SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " " + u.Custom_RU[lvl]+")";
                    }
                }else{
                    if(lvl > 0 && lvl < 25) {
                        s += "\n";
                        if (u.percents) {
                            s += (u.valueDefault + u.valuePerLvl) < 0 ? "" : "+";
                            s += (u.valueDefault + u.valuePerLvl * (lvl + 1)).ToString();
                            s += "%";
                        } else if (u.step != 1) {
                            s += (u.valueDefault + u.valuePerLvl * (lvl+u.step)) < 0 ? "" : "+";
                            s += (u.valueDefault + u.valuePerLvl * ((lvl+1) / u.step)).ToString();
                        } else if (u.notInt) {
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
                        s += SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                    }
                    if(lvl > 0) {
                        if(u.percents){
                            if ((u.valueDefault + u.valuePerLvl * (lvl + 1)) != (u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25) {
                                if (lvl < 25) {
                                    s += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                } else {
                                    s += "\n" + ((u.valueDefault + u.valuePerLvl) < 0 ? "" : "+");
                                }
                                s += (u.valueDefault + u.valuePerLvl * (lvl)).ToString() + "%";
                                if (lvl < 25) {
                                    s += ")";
                                } else {
                                    s += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                }
                            }
                        } else if (u.step != 1) {
                            if ((u.valueDefault + u.valuePerLvl * ((lvl + 1) / u.step)) != (u.valueDefault + u.valuePerLvl * ((lvl) / u.step)) || lvl == 25) {
                                if (lvl < 25) {
                                    s += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                } else {
                                    s += "\n" + ((u.valueDefault + u.valuePerLvl) < 0 ? "" : "+");
                                }
                                s += (u.valueDefault + u.valuePerLvl * ((lvl) / u.step)).ToString();
                                if (lvl < 25) {
                                    s += ")";
                                } else {
                                    s += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                }
                            }
                        } else if (u.onlyOdd) {
                            if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) % 2 != 0 && (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) != Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25)) {
                                if (lvl < 25) {
                                    s += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                                } else {
                                    s += "\n";
                                }
                                s += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * ((lvl) ) - 1).ToString();
                                if (lvl < 25) {
                                    s += ")";
                                } else {
                                    s += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                                }
                            }
                        } else if (Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl + 1)) != Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)) || lvl == 25) {
                            if (lvl < 25) {
                                s += " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_now") + " ";
                            } else {
                                s += "\n";
                            }
                            s += Mathf.FloorToInt(u.valueDefault + u.valuePerLvl * (lvl)).ToString();
                            if (lvl < 25) {
                                s += ")";
                            } else {
                                s += " " + SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_" + u.id);
                            }
                        }
                    }
                }
            }
            return s;
        }
    }
    /// <summary>
    /// nameID forms the localization keys ("skill_", "skill_dsc_") and the saved-level key
    /// ("skill_"), so two skills with the same nameID share one saved level.
    /// </summary>
    public string nameID;
    public CharacterClasses defaultClass;
    public int enumIndex;
    /// <summary>
    /// Level, kept within 0..25 by ReloadSkill. At 0 the Name suffix and all upgrade lines are
    /// hidden, and the text builders treat 25 as the top level.
    /// </summary>
    public int lvl;
    public Sprite icon;
    /// <summary>
    /// Sets the level an unsaved skill loads with: 1 when true, 0 otherwise.
    /// </summary>
    public bool _default;
    public List<UpgradeClass> upgrades;
    /// <summary>
    /// Loads the saved level, or the default set by _default, then clamps it, so a stored 30
    /// becomes 25 and a stored -2 becomes 0.
    /// </summary>
    public void ReloadSkill(){
        lvl = FileBasedPrefs.GetInt("skill_" + nameID, _default ? 1 : 0);
        lvl = Mathf.Clamp(lvl, 0, 25);
    }
    /// <summary>
    /// Writes lvl without clamping, under the same key that ReloadSkill reads.
    /// </summary>
    public void SaveSkill(){
        FileBasedPrefs.SetInt("skill_" + nameID, lvl);
    }
}
