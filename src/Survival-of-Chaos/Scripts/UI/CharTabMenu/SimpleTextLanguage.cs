/*
 * Holds Russian and English versions of a Text label and, on enable, writes the one chosen by the
 * "lang" setting. If no Russian text is set, the label's current text is taken as the Russian
 * version.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleTextLanguage : MonoBehaviour {
    [TextArea(2, 6)]
    public string txt_RU;
    [TextArea(2, 6)]
    public string txt_EN;
    private void OnEnable() {
        if (string.IsNullOrEmpty(txt_RU) && !string.IsNullOrEmpty(gameObject.GetComponent<Text>().text)) {
            txt_RU = gameObject.GetComponent<Text>().text;
        }
        // In the editor outside play mode only the capture runs, so the label is not overwritten.
        if (!Application.isEditor || Application.isPlaying) {
            ChangeLanguage();
        }

    }

    public void ChangeLanguage()
    {
        // lang 0 selects English; every other value selects Russian.
        gameObject.GetComponent<Text>().text = FileBasedPrefs.GetInt("lang") == 0
            ? txt_EN
            : txt_RU;
    }
}
