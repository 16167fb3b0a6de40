/*
 * Initialize draws the row from three sources: the MobUpgradesData entry for the upper, the
 * localized names, and a count kept in FileBasedPrefs. SetActive changes only the mark and the
 * tint. Pressing the row redraws the creature details for this upper and passes the row's
 * transform to ChangeActiveUpper.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

// An upgrade (upper) row of the bestiary: pressing it shows the creature with that upgrade.
public class UpgradeDataUI : MonoBehaviour
{
    public Image icon;
    public Text title;
    public Text count;
    public GameObject activeMark;

    public Mob mob;
    public Mob.MobUppers upper;
    public bool active;

    public void Initialize(Mob mob, Mob.MobUppers upper)
    {
        this.mob = mob;
        this.upper = upper;

        // The dictionary must hold an entry for every upper a row is made for; a missing one
        // throws KeyNotFoundException.
        MobUpperData data = MobUpgradesData.Instance.upgradesDictionary[upper];
        if (icon)
        {
            icon.sprite = data.icon;
            icon.color = data.color;
        }
        if (title)
            title.text = upper == Mob.MobUppers.normal
                ? LanguageManager.Instance.GetTextValue("mobName_" + mob.creatureID)
                : LanguageManager.Instance.GetTextValue("mobUpper_" + (mob._fem ? "fem_" : "") + upper) + LanguageManager.Instance.GetTextValue("mobName_" + mob.creatureID);
        if (count)
            count.text = upper == Mob.MobUppers.normal ? "" : FileBasedPrefs.GetInt("besty_upper_" + upper + "_" + mob.creatureID).ToString();
    }

    public void SetActive(bool active)
    {
        this.active = active;
        if (activeMark)
            activeMark.SetActive(active);
        // Tints the row's own Image, not the icon.
        if (GetComponent<Image>())
            GetComponent<Image>().color = active ? Color.white : Color.grey;
    }

    public void OnPressUpgrade()
    {
        // The press needs both the mob and the details manager; without either it does nothing.
        if (!mob || !BestiaryDetailsManager.Instance) return;

        BestiaryDetailsManager.Instance.DrawCreatureDetails(mob, upper);
        BestiaryDetailsManager.Instance.ChangeActiveUpper(transform);
    }
}
