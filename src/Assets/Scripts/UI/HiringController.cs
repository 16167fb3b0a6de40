/*
 * ShowPetStats fills the panel from a mercenary Mob and remembers it. Hire then buys that
 * remembered Mob, so ShowPetStats must run first.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class HiringController : MonoBehaviour
{
    public Text Title;
    public Text Stats;
    public Text Price;
    public Image Icon;

    public Mob shownPet;

    public void ShowPetStats(Mob pet)
    {
        shownPet = pet;

        if (Title)
            Title.text = LanguageManager.Instance.GetTextValue("mobName_" + pet.creatureID);
        if (Icon)
            Icon.sprite = pet.icon;
        if (Price)
            Price.text = pet.mobPrice.ToString();

        if (Stats)
        {
            AIController ai = pet.GetComponent<AIController>();
            // Attack speed shows the AIController's animSpeed as a percent, using 1 when the mob
            // has none: 1.25 reads 125.0%.
            Stats.text = LanguageManager.Instance.GetTextValue("skillUI_hp0") + ": " + pet.HP_max.ToString("F1")
                + "\n" + LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + pet.attackDamage.ToString("F2")
                + "\n" + LanguageManager.Instance.GetTextValue("skillUI_AtckSpd") + ": " + ((ai ? ai.animSpeed : 1f) * 100).ToString("F1") + "%";
        }
    }

    // the hire button of the dungeon's hiring screen: pays the mercenary's price in gold and makes it the player's pet
    public void Hire()
    {
        GameManager GM = GameManager.Instance;
        // Gold on hand is curMoney plus moneyMod, so 90 + 10 just affords a price of 100. With too
        // little gold, or no mob shown, nothing is charged and the panel stays open.
        if (!shownPet || !GM || GM.curMoney + GM.moneyMod < shownPet.mobPrice)
            return;
        GM.AddMoney(-shownPet.mobPrice);
        MercenaryController.SetAsMercenary(shownPet);
        gameObject.SetActive(false);
    }
}
