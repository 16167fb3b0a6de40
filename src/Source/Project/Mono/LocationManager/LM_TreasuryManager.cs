/*
 * Builds a title for the treasury from the saved location key and the localized treasury label.
 * After a one-second wait, it shows that title through GameManager with the level-cleared sound.
 * The two public methods clear the key requirement on the left or right door.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LM_TreasuryManager : MonoBehaviour
{
    public UO_Door doorLeft;
    public UO_Door doorRight;

    IEnumerator Start()
    {
        string loc = "";
        
        Debug.Log(FileBasedPrefs.GetString("loc", ""));
        List<char> loc_ = new List<char>(FileBasedPrefs.GetString("loc", ""));
        // The key must be longer than six characters so that stripping its first six leaves
        // something, e.g. "floor_prison" becomes "prison" and is looked up as "locations_prison".
        if (!string.IsNullOrEmpty(FileBasedPrefs.GetString("loc", "")) && loc_.Count > 6)
        {
            for (int i = 0; i < 6; i++)
            {
                loc_.RemoveAt(0);
            }
            loc = new string(loc_.ToArray());
            loc = SmartLocalization.LanguageManager.Instance.GetTextValue("locations_" + loc);
            // If the localized location name is empty, no separator is added and only the treasury
            // label is shown.
            if (!string.IsNullOrEmpty(loc))
            {
                loc += ": \n";
            }
        }
        loc += SmartLocalization.LanguageManager.Instance.GetTextValue("locations__treasury");

        // The message appears one second after Start begins.
        yield return new WaitForSeconds(1);
        GameManager.Instance.ShowMessage(loc, GameManager.Instance.ShowLevelClearedSound);
    }

    public void OpenDoorLeft()
    {
        doorLeft.ChangeNeedKeyState(false);
    }

    public void OpenDoorRight()
    {
        doorRight.ChangeNeedKeyState(false);
    }
}
