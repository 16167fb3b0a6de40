/*
 * Fills one quest row with an icon, a localized type title, a description and a reward. The
 * description works as a bestiary button for kill quests once the bestiary building is above level
 * 1 and the target has been counted.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldMap_QuestItem : MonoBehaviour
{
    [Tooltip("KILLING_MONSTERS, KILLING_MONSTERS_CLASS, FIND_ITEM, MOVE_TO_FLOOR, TELL_WITH_NPC")]
    public Sprite[] defaultIcons = new Sprite[5];


    public Image icon;
    public Text title, description, reward;

    private Quest tempQuest;


    public void Set(Quest quest)
    {
        tempQuest = quest;

        icon.sprite = defaultIcons[(int)quest.QType];
        title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("questType_" + quest.QType.ToString());
        description.text = quest.DescriptionID();

        description.GetComponent<Button>().interactable = quest.QType == QuestTypes.KILLING_MONSTERS &&
            FileBasedPrefs.GetInt("bld_bestiary") > 1 && FileBasedPrefs.GetInt("besty_count_" + quest.conditionString) > 0;

        reward.text = "+" + quest.rewardValue.ToString();
    }

    /// <summary>
    /// Uses the quest from the most recent Set call.
    /// </summary>
    public void ShowBesty()
        {
        BestiaryUI.Instance.ShowBestiary(tempQuest.conditionString);
        }

    }
