/*
 * Remembers which group of top-panel buttons is open. On narrow screens it shows only that group's
 * buttons and collapses each other group to its single global button. On wide screens it opens
 * every group. Awake restores the saved index, defaulting to -1, which on a narrow screen
 * collapses every group.
 */
using System.Collections.Generic;
using UnityEngine;

public class InEditor_HideButtons_TopPanel : MonoBehaviour
{
    public GameObject btn_CloseAllButtons;
    public List<HideButtons> buttons;

    private void Awake()
    {
        ShowButtons(FileBasedPrefs.GetInt("editor_hiddenButtons", -1));
    }

    public void ShowButtons(int index)
    {
        // The width is read on each call, so a resize only matters at the next ShowButtons call;
        // the close-all button appears only on narrow screens.
        bool cond = Screen.width < 1600;
        btn_CloseAllButtons.SetActive(cond);
        for(int i = 0; i < buttons.Count; i++)
        {
            if (cond)
            {
                buttons[i].ShowButtons(index == i);
            }
            else
            {
                buttons[i].ShowButtons(true);
            }
        }
        FileBasedPrefs.SetInt("editor_hiddenButtons", index);
    }
}

[System.Serializable]
public class HideButtons
{
    public UnityEngine.UI.Button globalButton;
    public UnityEngine.UI.Button[] hideButtons;

    public void ShowButtons(bool show)
    {
        // The global button and its group's buttons are exclusive: opening the group hides the
        // global button.
        globalButton.gameObject.SetActive(!show);
        foreach (UnityEngine.UI.Button b in hideButtons)
        {
            b.gameObject.SetActive(show);
        }
    }
}
