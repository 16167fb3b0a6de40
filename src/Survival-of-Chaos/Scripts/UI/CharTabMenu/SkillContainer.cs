/*
 * Runs one skill row. Initialize keeps a private copy of the given SO_Skill and fills the icon,
 * name, description, price and upgrade button. UpgradeSkill spends the local player's lvl as
 * currency and notifies the CharacterStatsManager, and Save stores the copy. SetCSM must be called
 * before UpgradeSkill.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillContainer : MonoBehaviour
{
    public Image IconBG;
    public Image Icon;
    public Text Title;
    public Text Description;
    public Text Price;
    public Button Upgrade;
    public Button HelpButton;
    public Help help;
    public SO_Skill skill;
    private CharacterStatsManager CSM;
    public int lvl = 0;

    public void SetCSM(CharacterStatsManager CSM)
    {
        // Only the first non-null manager is kept; later calls change nothing.
        if (CSM && this.CSM == null)
        {
            this.CSM = CSM;
        }
    }

    /// <summary>
    /// For example, skill level 3 costs 3+1 = 4 in the shop and floor(4.5)+1 = 5 elsewhere.
    /// </summary>
    public int PriceValue => (GameManager.Instance.location == Locations._shop ? skill.lvl: Mathf.FloorToInt((skill.lvl) * 1.5f)) + 1;

    public void Initialize(SO_Skill skill)
    {
        // The skill is copied only once, so upgrades made in this row survive later Initialize
        // calls.
        if (this.skill == null)
        {
            SO_Skill.CopySkill(skill, out this.skill);
            this.skill.ReloadSkill();
        }

        Icon.sprite = this.skill.icon;
        Title.text = this.skill.Name;
        Description.text = this.skill.UpgrageClear;
        Price.text = GameManager.Instance.location == Locations._shop ? "<color=#A9E800>" + PriceValue + "</color>" : "" + PriceValue;
        if (GameManager.Instance && GameManager.Instance.Player_Mine(true)) {
            // Enabled when the player's lvl is at least the price.
            Upgrade.interactable = GameManager.Instance.Player_Mine(true) && !(GameManager.Instance.Player_Mine(true).lvl < PriceValue);
        }
        else {
            Upgrade.interactable = false;
        }
        Upgrade.transform.GetChild(1).GetComponentInChildren<Text>().text = Upgrade.interactable ? "+" : "";
    }

    public void ShowHelp()
    {
        help.HelpShow("skill_dsc_" + skill.nameID);
    }

    public void UpgradeSkill()
    {
        // The price is taken before skill.lvl rises, so the player pays the price of the current
        // level.
        GameManager.Instance.Player_Mine(true).lvl -= PriceValue;
        skill.lvl++;
        CSM.UpgradeSkill();
    }
    public void Save()
    {
        skill.SaveSkill();
    }
}
