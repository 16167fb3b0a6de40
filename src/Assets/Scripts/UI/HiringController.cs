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
            Stats.text = LanguageManager.Instance.GetTextValue("skillUI_hp0") + ": " + pet.HP_max.ToString("F1")
                + "\n" + LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + pet.attackDamage.ToString("F2")
                + "\n" + LanguageManager.Instance.GetTextValue("skillUI_AtckSpd") + ": " + ((ai ? ai.animSpeed : 1f) * 100).ToString("F1") + "%";
        }
    }
}
