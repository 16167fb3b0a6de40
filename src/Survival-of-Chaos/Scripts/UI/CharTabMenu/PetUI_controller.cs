/*
 * Shows the pet bound to the current character and lets the player spend character skill points on
 * three pet stats: health, damage and defence. Stat levels and the point pool live in
 * FileBasedPrefs, under keys built from the pet enum name and the "curChar" index, and every
 * method reads them again from there instead of caching them. Buying or refunding a stat changes
 * both the stat level and the "curPoints" pool. SelectPet then redraws the panel, CheckUPD sets
 * which buttons are enabled, and ChoseCharsManager.UpdateSkillPoints is asked to refresh. Upd,
 * CheckUPD and ResetCurrentPet act on curPet, which only SelectPet(pet, ...) sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class PetUI_controller : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    public static PetUI_controller Instance;
    public Image icon;
    /// <summary>
    /// This and the other stat arrays, plus upd_buttons, are indexed in Stats order: 0 health, 1
    /// damage, 2 defence.
    /// </summary>
    public Text[] stats_value;
    public Text[] stats_percent;
    public Text[] stats_price;
    public Text[] stats_plus;
    public Slider[] stats_slider;
    public Text lvl;
    public Text Title;
    public Button[] upd_buttons;

    /// <summary>
    /// Its enum name prefixes every per-stat key, giving keys of the form
    /// "&lt;pet&gt;&lt;curChar&gt;_hp".
    /// </summary>
    PetsDB.Pets curPet;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Finds the pet saved under "pet" plus the character index. The saved value is a mob's
    /// creatureID followed by that index. The loop index is cast to PetsDB.Pets, so AllPets order
    /// must match the enum order. With no PetsDB or no match, the panel is cleared.
    /// </summary>
    public void CheckMyPet()
    {
        if (PetsDB.Instance)
        {
            for (int i = 0; i < PetsDB.Instance.AllPets.Length; i++)
            {
                if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), "") == PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + FileBasedPrefs.GetInt("curChar", 0).ToString())
                {
                    // The points argument is read under the ChoseCharsManager.classIndex key.
                    SelectPet((PetsDB.Pets)i, FileBasedPrefs.GetInt("curPoints" + FindObjectOfType<ChoseCharsManager>().classIndex, 0));
                    return;
                }
            }
        }
        SelectPet();
    }

    /// <summary>
    /// Empty state: hides the stat panel (the grandparent of the first stat label) and blanks the
    /// icon, level and title.
    /// </summary>
    public void SelectPet()
    {
        icon.color = Color.clear;
        stats_value[0].transform.parent.parent.gameObject.SetActive(false);
        lvl.text = "";
        Title.text = "";
    }

    /// <summary>
    /// Refunds all points spent on curPet's three stats. Buying level k costs k points (see Upd),
    /// so each countdown loop adds n + (n-1) + ... + 1. For example, hp level 3 returns 3+2+1 = 6
    /// points, and then the level is set to zero.
    /// </summary>
    public void ResetCurrentPet()
    {
        if (FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0) > 0)
        {
            for (int i = FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0); i > 0; i--)
            {
                FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0) + i);
            }
            FileBasedPrefs.SetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0);
        }
        if (FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0) > 0)
        {
            for (int i = FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0); i > 0; i--)
            {
                FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0) + i);
            }
            FileBasedPrefs.SetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0);
        }
        if (FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0) > 0)
        {
            for (int i = FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0); i > 0; i--)
            {
                FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0) + i);
            }
            FileBasedPrefs.SetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0);
        }

        // Redraws the panel with the refunded pool, then lets the character screen update its own
        // point display.
        SelectPet(curPet, FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0));
        FindObjectOfType<ChoseCharsManager>().UpdateSkillPoints();
    }

    /// <summary>
    /// Makes pet the current pet and fills the panel. Base numbers come from the Mob on the object
    /// PetsDB.LoadPet returns. Bonus texts, slider positions and next prices come from the stored
    /// levels, and CheckUPD then sets the button state.
    /// </summary>
    public void SelectPet(PetsDB.Pets pet, int curPoints)
    {
        curPet = pet;
        stats_value[0].transform.parent.parent.gameObject.SetActive(true);

        Mob m = PetsDB.Instance.LoadPet(pet, false).GetComponent<Mob>();
        icon.color = Color.white;
        icon.sprite = m.icon;
        lvl.text = m.lvl.ToString();
        Title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("mobName_" + pet);
        stats_value[0].text = SmartLocalization.LanguageManager.Instance.GetTextValue("skillUI_hp0") + ": " + m.HP_max.ToString("F1");
        stats_value[1].text = SmartLocalization.LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + m.attackDamage.ToString("F2");
        // The label is Russian when "lang" is 1 and English otherwise. The second line shows the
        // reduction from CharacterStatsManager.ArmorPersent as a percentage.
        stats_value[2].text = (FileBasedPrefs.GetInt("lang") == 1 ? "Защита: " : "Defence: ") + m.Armor.ToString("F0") 
            + "\n-" + (CharacterStatsManager.ArmorPersent(m) * 100).ToString("F1") + "%";

        // Each level adds 7% health, 12% damage or 5 defence; for example, hp level 2 shows
        // "+14%".
        stats_percent[0].text = "+" + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") * 7 + "%";
        stats_percent[1].text = "+" + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") * 12 + "%";
        stats_percent[2].text = "+" + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") * 5;

        stats_slider[0].value = FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp");
        stats_slider[1].value = FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg");
        stats_slider[2].value = FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def");

        // The next level costs the current level + 1, which is the amount Upd deducts.
        stats_price[0].text = (FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") + 1).ToString();
        stats_price[1].text = (FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") + 1).ToString();
        stats_price[2].text = (FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") + 1).ToString();

        CheckUPD();
    }

    /// <summary>
    /// A stat button is enabled only when the pool covers that stat's next price and one plus the
    /// sum of all three levels stays below ten times "bld_animals". With bld_animals 1, buying is
    /// allowed while the sum is 8 or less, so at most 9 levels in total. With bld_animals 0, every
    /// button is disabled. The "+" text follows interactable.
    /// </summary>
    public void CheckUPD()
    {
        upd_buttons[(int)Stats.hp].interactable = (FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") + 1 <= FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0)) 
            && 1 + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") 
            + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg")   
            + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") < FileBasedPrefs.GetInt("bld_animals") * 10;
        stats_plus[(int)Stats.hp].text = upd_buttons[(int)Stats.hp].interactable ? "+" : "";
        upd_buttons[(int)Stats.dmg].interactable = (FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") + 1 <= FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0))
            && 1 + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") 
            + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") 
            + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") < FileBasedPrefs.GetInt("bld_animals") * 10;
        stats_plus[(int)Stats.dmg].text = upd_buttons[(int)Stats.dmg].interactable ? "+" : "";
        upd_buttons[(int)Stats.def].interactable = (FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") + 1 <= FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0))
            && 1 + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp")
            + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg")
            + FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") < FileBasedPrefs.GetInt("bld_animals") * 10;
        stats_plus[(int)Stats.def].text = upd_buttons[(int)Stats.def].interactable ? "+" : "";
    }

    /// <summary>
    /// index is a Stats ordinal sent by the button. The stat is raised first and then its new level
    /// is subtracted from the pool, so buying hp level 3 with 5 points leaves 2. This method does
    /// no affordability check; only the button state set by CheckUPD guards it.
    /// </summary>
    public void Upd(int index)
    {
        if ((Stats)index == Stats.hp)
        {
            FileBasedPrefs.SetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") + 1);
            FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0) - FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp"));
        }
        else if ((Stats)index == Stats.dmg)
        {
            FileBasedPrefs.SetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") + 1);
            FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FindObjectOfType<ChoseCharsManager>().classIndex, 0) - FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg"));
        }
        else if ((Stats)index == Stats.def)
        {
            FileBasedPrefs.SetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") + 1);
            FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FindObjectOfType<ChoseCharsManager>().classIndex, 0) - FileBasedPrefs.GetInt(curPet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def"));
        }

        SelectPet(curPet, FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), 0));
        FindObjectOfType<ChoseCharsManager>().UpdateSkillPoints();
    }

    /// <summary>
    /// The ordinals also serve as indexes into the UI arrays and as the argument passed to Upd.
    /// </summary>
    public enum Stats { hp, dmg, def }
}
