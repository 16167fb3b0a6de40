/*
 * Shows a help box holding the localized text for a key, and closes it again. Awake publishes the
 * most recently woken instance as Instance. HelpClose hides the box through its PRUI_Controller
 * when it has one, and otherwise just deactivates it.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class Help : MonoBehaviour
{
    public static Help Instance;

    public GameObject TextBox;
    public Text helpText;

    void Awake()
    {
        Instance = this;
    }

    public void HelpShow(string key)
    {
        if (helpText)
            helpText.text = LanguageManager.Instance.GetTextValue(key);

        TextBox.SetActive(true);
    }

    public void HelpClose()
    {
        PRUI_Controller ui = TextBox.GetComponent<PRUI_Controller>();
        if (ui)
            ui.Hide();
        else
            TextBox.SetActive(false);
    }
}
