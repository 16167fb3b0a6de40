/*
 * Runs a portal to another scene. Initialize removes the portal when a saved counter named by
 * condition_str is below condition_int. Going forward saves the game state and the current floor,
 * loads the target scene and records the scene being left. Going back loads that recorded scene in
 * restore mode.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UO_Move_to_Location : IUO
{
    public string targetSceneID;
    public bool _returnToDungeon;

    public string condition_str;
    public int condition_int;

    public bool removeAfterUse = false;

    public override void Initialize()
    {
        // For example, with condition_int 2 and a stored value of 1, the portal is destroyed; an
        // empty condition_str keeps it.
        if (!string.IsNullOrEmpty(condition_str) && FileBasedPrefs.GetInt(condition_str, 0) < condition_int)
        {
            Destroy(gameObject);
            return;
        }

        base.Initialize();
    }

    public override void OnUse()
    {
        if(removeAfterUse)
        {
            // Marks the saved object inactive instead of destroying it right away.
            if(GetComponent<SavingObject>())
                GetComponent<SavingObject>().active = false;
        }

        if (!_returnToDungeon)
        {
            PlayerPrefs.SetInt("helloFromGates", 1);
            GameManager.Instance.SavePrefs();
            FileBasedPrefs.SetInt("NeedLoading", 1);
            GameManager.Instance.GetComponent<DungeonSaving>().SaveFloor(doClearOnly: false);
            Fading.LoadScene(targetSceneID);
            // Records the scene being left, which the return branch reads back.
            PlayerPrefs.SetString("prevLocation", SceneManager.GetActiveScene().name);
        }
        else
        {
            Fading.LoadScene(PlayerPrefs.GetString("prevLocation"), isRestore: true);
            PlayerPrefs.SetInt("helloFromGates", 0);
        }
    }
}
