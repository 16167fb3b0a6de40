/*
 * Shows a localized changelog panel and hides it again; Awake publishes the most recently woken
 * instance as Instance. ShowChangelog also moves gamepad focus to the changelog screen through the
 * first BaseManager found, when one exists. Okay hides the panel through its PRUI_Controller when
 * it has one, and otherwise just deactivates it.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class BaseChangelog : MonoBehaviour
{
    public static BaseChangelog Instance;

    public GameObject ChangelogOBJ;
    public Text changelogText;
    public string changelogKey = "ui_changelog";

    void Awake()
    {
        Instance = this;
    }

    public void ShowChangelog()
    {
        // When the current language data lacks the key, the text keeps what it already shows.
        if (changelogText && LanguageManager.Instance.HasKey(changelogKey))
            changelogText.text = LanguageManager.Instance.GetTextValue(changelogKey);

        ChangelogOBJ.SetActive(true);
        BaseManager bm = FindObjectOfType<BaseManager>();
        if (bm)
            bm.UpdateDefGamepad(BaseManager.ScreenStates.changelog);
    }

    public void Okay()
    {
        PRUI_Controller ui = ChangelogOBJ.GetComponent<PRUI_Controller>();
        if (ui)
            ui.Hide();
        else
            ChangelogOBJ.SetActive(false);
    }
}
