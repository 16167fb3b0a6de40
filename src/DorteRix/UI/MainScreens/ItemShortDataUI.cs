using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

// A drop row of the bestiary: the item's icon, name and price.
public class ItemShortDataUI : MonoBehaviour
{
    public Image icon;
    public Text title;
    public Text price;

    public SO_Item item;

    public void Initialize(SO_Item item)
    {
        this.item = item;

        // Each UI field is optional; unassigned ones are skipped.
        if (icon)
        {
            icon.sprite = item.Icon;
            icon.color = item.itemColor;
        }
        if (title)
            title.text = string.IsNullOrEmpty(item.TitleEN) ? LanguageManager.Instance.GetTextValue("item_" + item.Name)
                : (FileBasedPrefs.GetInt("lang", 0) == 1 ? item.TitleRU : item.TitleEN);
        if (price)
            price.text = item.Price.ToString();
    }
}
