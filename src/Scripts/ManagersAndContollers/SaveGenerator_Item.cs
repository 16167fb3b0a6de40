/*
 * Represents one editable row of the save editor, pairing a display title and a numeric input with
 * the save key it stands for.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveGenerator_Item : MonoBehaviour
{
    public Text title;
    public InputField textField;

    public string key;
    public void UpdateItem(string s, int value, string langPref = "")
    {
        key = s;
        // Looks up langPref + s in the localization table and shows that text, or shows langPref
        // itself when the key is absent. The key is then appended in parentheses, so a missing
        // "item_X" entry shows as "item_ (X)".
        title.text = ((SmartLocalization.LanguageManager.Instance.HasKey(langPref + s) ? SmartLocalization.LanguageManager.Instance.GetTextValue(langPref + s) : langPref)) + " (" + s + ")";
        textField.text = value.ToString();
        textField.image.color = Color.white;
    }

    public void UpdateItem_CustomTitle(string s, int value, string _title){
        key = s;
        title.text = _title + " (" + s + ")";
        textField.text = value.ToString();
        textField.image.color = Color.white;
    }

    /// <summary>
    /// Green marks this row as edited; the manager then marks the whole screen as unsaved.
    /// </summary>
    public void OnChangeValue(){
        textField.image.color = Color.green;
        SaveGenerator_Manager.Instance.SetAsNotSaved();
    }
}
