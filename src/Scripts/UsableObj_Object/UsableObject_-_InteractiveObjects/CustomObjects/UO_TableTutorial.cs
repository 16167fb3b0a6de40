/*
 * Tutorial table where custom text wins when customTxt_EN is non-empty, with lang 0 choosing the
 * English text. With neither tutorialID nor custom text, Initialize picks a random fallback id.
 * The first use then shows the randomTutorials entry at the saved tutIndx and advances it, while
 * later uses, or an exhausted tutIndx, show the fallback.
 */
using UnityEngine;

/// <summary>
/// Стол с обучением.
/// </summary>
public class UO_TableTutorial : IUO
{
    public string tutorialID;
    public string[] randomTutorials;
    [TextArea(3, 6)] public string customTxt_RU;
    [TextArea(3, 6)] public string customTxt_EN;

    private bool inRange, useRandomText;
    public override void Initialize()
    {
        if (tutorialID == "" && customTxt_EN == "")
        {
            tutorialID = randomTutorials[Random.Range(0, randomTutorials.Length)];
            useRandomText = true;
        }
    }
    public override void OnUse()
    {
        if (customTxt_EN != "")
            GameManager.Instance.HelpShowCustom(FileBasedPrefs.GetInt("lang", 0) == 0 ? customTxt_EN : customTxt_RU);
        else if (useRandomText && PlayerPrefs.GetInt("tutIndx", 0) < randomTutorials.Length)
        {
            GameManager.Instance.HelpShow(randomTutorials[PlayerPrefs.GetInt("tutIndx", 0)]);
            PlayerPrefs.SetInt("tutIndx", PlayerPrefs.GetInt("tutIndx") + 1);
            useRandomText = false;
        }
        else
            GameManager.Instance.HelpShow(tutorialID);
    }
}
