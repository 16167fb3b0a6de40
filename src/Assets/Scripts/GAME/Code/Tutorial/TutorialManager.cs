/*
 * Shows one-time tutorial pages in a UI Text and pauses the game while they are up. ShowTutorial
 * looks up a tutorial by ID, which also sets the curTutIndex that ChangeText and TutorialTap read.
 * TutorialTap either triggers the animator's Update step or, after the last page, resumes time,
 * hides the panel and stores the ID as seen in FileBasedPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Tutorial
{
    public string tutID;
    
    [TextArea(2, 5)]
    public string[] tutTexts;
}

public class TutorialManager : MonoBehaviour {
    public Text tutorialTextObj;
    public Tutorial[] tuts;
    public bool show;
    private int curTutIndex;
    private int curStringIndex;
    private Animator anim;
    
    void Awake()
    {
        anim = GetComponent<Animator>();
        // A stored lang of 0 selects en-US; any other value selects ru-RU.
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "en-US" : "ru-RU");
    }

    public void ShowTutorial(string tutID)
    {
        if (!show)
            return;
        // GetTutorial must succeed first because it sets curTutIndex. An ID stored as 1 has
        // already been shown and is skipped.
        if(GetTutorial(tutID) && FileBasedPrefs.GetInt(tutID, 0) == 0)
        {
            Time.timeScale = 0f;
            anim.SetTrigger("Show");
            curStringIndex = 0;
            if (SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "en-US")
            {
                // The en-US text comes from the key "tuts_" plus the ID plus the page index, so ID
                // jump at page 0 reads tuts_jump0. Other languages read tutTexts directly.
                tutorialTextObj.text = SmartLocalization.LanguageManager.Instance.GetTextValue("tuts_" + tuts[curTutIndex].tutID + curStringIndex.ToString());
            }
            else
            {
                tutorialTextObj.text = tuts[curTutIndex].tutTexts[curStringIndex];
            }
        }
    }

    public void ChangeText()
    {
        curStringIndex++;
        if (SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "en-US")
        {
            tutorialTextObj.text = SmartLocalization.LanguageManager.Instance.GetTextValue("tuts_" + tuts[curTutIndex].tutID + curStringIndex.ToString());
        }
        else
        {
            tutorialTextObj.text = tuts[curTutIndex].tutTexts[curStringIndex];
        }
    }

    public void TutorialTap()
    {
        // The page count always comes from tutTexts.Length, also on the en-US path. With 3 texts,
        // taps on pages 0 and 1 advance, and the tap on page 2 closes the tutorial.
        if (curStringIndex < tuts[curTutIndex].tutTexts.Length - 1)
            anim.SetTrigger("Update");
        else
        {
            Time.timeScale = 1f;

            anim.SetTrigger("Hide");
            FileBasedPrefs.SetInt(tuts[curTutIndex].tutID, 1);
        }
    }

    public void UpdateRaycast(int canRaycast)
    {
        // A value of 1 enables raycasts on the text; any other value disables them.
        tutorialTextObj.raycastTarget = canRaycast == 1 ? true : false;
    }

    bool GetTutorial(string tutID)
    {
        for(int i = 0; i < tuts.Length; i++)
        {
            if(tuts[i].tutID == tutID)
            {
                curTutIndex = i;
                return true;
            }
        }

        return false;
    }
}
