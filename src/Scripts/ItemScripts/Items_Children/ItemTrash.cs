/*
 * Plain item whose displayed price is the full Price, not the fifth shown for equipment, between
 * localized price and coin labels.
 */
using SmartLocalization;
using UnityEngine;

public class ItemTrash : Item {
    public string ItemPrice { get { return LanguageManager.Instance.GetTextValue("ui_price") + ": " + Price + " " + LanguageManager.Instance.GetTextValue("ui_coins"); } }
}
