/*
 * Holds one quest's settings and keeps its progress in FileBasedPrefs under questID + "_value", so
 * every instance with the same questID shares one counter. InitBaseDescr builds the localized
 * description once, and DescriptionID then adds the live progress to it. SetValue and PlusOne
 * write progress and refresh any attached followed list item, and readiness means stored progress
 * has reached conditionValue.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;


[CreateAssetMenu(menuName = "Quests/-QuestObj")]
public class Quest : ScriptableObject
{
  [Header("Description")]
  public string questID;
  public Sprite icon;
  public QuestTypes QType;

  [Header("Condition")]
  public string conditionString;
  public int conditionValue;
  public bool daily;
  [Header("Reward")]
  public bool instantReward;
  public string rewardStr;
  public int rewardValue;

  public GameObject followedListItem;

  /// <summary>
  /// Both stay unset until InitBaseDescr runs, so DescriptionID must come after it.
  /// KILLING_MONSTERS gives clearDescr a plain quoted name where baseDescr may carry color markup,
  /// and TELL_WITH_NPC never sets clearDescr.
  /// </summary>
  string baseDescr;
  string clearDescr;

  public string DescriptionID(bool getClear = false)
  {
    string descrStr = baseDescr;

    if (getClear)
      descrStr = clearDescr;

    // Adds a counter such as " (3/8)" for stored progress 3 and conditionValue 8; floor and NPC
    // quests show no counter.
    if (QType != QuestTypes.MOVE_TO_FLOOR && QType != QuestTypes.TELL_WITH_NPC)
      descrStr += " (" + CurrentValue + "/" + conditionValue + ")";

    return descrStr;
  }

  public void InitBaseDescr()
  {
    baseDescr = "";

    // Text is the localized "questUI_<type>1" piece, a space, conditionValue, then the
    // "questUI_<type>2" piece, with the quoted target appended by the switch below.
    baseDescr += LanguageManager.Instance.GetTextValue("questUI_" + QType.ToString() + "1");
    baseDescr += " " + conditionValue + LanguageManager.Instance.GetTextValue("questUI_" + QType.ToString() + "2");

    if (QType != QuestTypes.MOVE_TO_FLOOR)
      baseDescr += " ";

    switch (QType)
    {
      case QuestTypes.KILLING_MONSTERS:
        clearDescr = baseDescr + "\"" + LanguageManager.Instance.GetTextValue("mobName_" + conditionString) + "\"";

        // The name is orange and single-quoted only when the bestiary setting is above 1 and this
        // creature has a nonzero bestiary count; otherwise it uses double quotes, the same as
        // clearDescr.
        if (FileBasedPrefs.GetInt("bld_bestiary", 0) > 1)
        {
          if (FileBasedPrefs.GetInt("besty_count_" + conditionString, 0) > 0)
          {
            baseDescr += "'<color=orange>" + LanguageManager.Instance.GetTextValue("mobName_" + conditionString) + "</color>'";
          }
          else
          {
            baseDescr += "\"" + LanguageManager.Instance.GetTextValue("mobName_" + conditionString) + "\"";
          }
        }
        else
        {
          baseDescr += "\"" + LanguageManager.Instance.GetTextValue("mobName_" + conditionString) + "\"";
        }
        break;

      case QuestTypes.KILLING_MONSTERS_CLASS:
        // The chained assignment appends the quoted name to baseDescr and copies the result into
        // clearDescr, so both match.
        clearDescr = baseDescr += "\"" + LanguageManager.Instance.GetTextValue("mobClass_" + conditionString) + "\"";
        break;

      case QuestTypes.FIND_ITEM:
        clearDescr = baseDescr += "\"" + LanguageManager.Instance.GetTextValue("trash_" + conditionString) + "\"";
        break;

      case QuestTypes.MOVE_TO_FLOOR:
        clearDescr = baseDescr += "\"" + LanguageManager.Instance.GetTextValue("locations_" + conditionString) + "\"";
        break;

      case QuestTypes.TELL_WITH_NPC:
        break;

      default:
        break;
    }
  }

  public int CurrentValue
  {
    get
    {
      return FileBasedPrefs.GetInt(questID + "_value", 0);
    }
  }

  public string Reward
  {
    get
    {
      return "";
    }
  }

  public bool IsReady
  {
    get
    {
      if (CurrentValue >= conditionValue)
        return true;

      return false;
    }
  }

  /// <summary>
  /// Adds rewardValue to the prefs integer named by rewardStr only when the quest is ready and
  /// instantReward is set; each call made while ready adds it once more.
  /// </summary>
  public void CheckQuest()
  {
    if (CurrentValue >= conditionValue)
    {
      if (instantReward)
      {
        FileBasedPrefs.SetInt(rewardStr, FileBasedPrefs.GetInt(rewardStr, 0) + rewardValue);
      }
    }
  }

  public void SetValue(int value)
  {
    FileBasedPrefs.SetInt(questID + "_value", value);
    UpdateFollowed();
  }

  public void PlusOne()
  {
    FileBasedPrefs.SetInt(questID + "_value", FileBasedPrefs.GetInt(questID + "_value", 0) + 1);
    UpdateFollowed();
  }

  public void UpdateFollowed()
  {
    // Expects a Text somewhere below the item and a ready marker at child 0 of child 0, which is
    // shown while IsReady holds.
    if(followedListItem)
    {
      followedListItem.GetComponentInChildren<Text>().text = DescriptionID();
      followedListItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(IsReady);
    }
  }

  public void DeleteQuest()
  {
  }

  public override string ToString()
  {
    return string.Format("QUEST {0} (type: {1}, condString: {2}, condValue: {3})", questID, QType.ToString(), conditionString, conditionValue);
  }
}
