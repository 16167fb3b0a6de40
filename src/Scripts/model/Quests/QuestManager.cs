/*
 * Singleton that creates random daily quests, rebuilds them from the saved "radiantToday" ID
 * string, and routes game events into quest progress. GenerateQuest rolls a type, a target and a
 * gem reward, then saves the target, zero progress and the reward under the quest ID;
 * GetRadiantQuestsList reads those keys back. SendCondition advances matching unfinished quests in
 * both of QL's lists, announces completions, grants XP for radiant ones and refreshes the
 * followed-quest UI.
 */
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

public class QuestManager : MonoBehaviour
{
  public static QuestManager Instance;

  [Header("Data")]
  public List<Mob> mobsNames;
  public List<Mob.MobClassess> mobClasses;
  public List<Locations> locationsArray;

  [Header("Audio")]
  public AudioClip QuestDoneSound;

  public QuestList QL;

  Character Char;

  /// <summary>
  /// Item keys for FIND_ITEM quests, which InitBaseDescr localizes with the "trash_" prefix.
  /// </summary>
  string[] findItems = new string[] { "torch", "agate", "silverCoin", "opal", "meat", "bread", "mushroom", "cheese", "ruby", "sapphire" };

  [Range(0.05f, 0.95f)]
  public float mobsName_mobClassesCHANCE = 0.5f;

  /// <summary>
  /// Pools of base target counts, where repeated values are likelier. Kills3 serves elite
  /// creatures, Kills2 creatures with normalLvl 10 or more, and Kills1 all other kill quests. The
  /// Floor pools split at location values 5 and 7.
  /// </summary>
  int[] countsEnumKills1 = new int[] { 7, 7, 7, 7, 8, 8, 8, 10, 10, 12, 12, 12, 15, 15 };
  int[] countsEnumKills2 = new int[] { 8, 8, 8, 8, 8, 10, 10, 10, 10, 12, 12, 12, 15, 15, 18, 20 };
  int[] countsEnumKills3 = new int[] { 3, 4, 4, 5, 5, 5, 6, 6, 6, 8 };
  int[] countsEnumItems1 = new int[] { 3, 3, 4, 4, 5, 5, 5, 5 };
  int[] countsEnumItems2 = new int[] { 2, 2, 3, 3, 3, 3, 4, 4, 4 };
  int[] countsEnumItems3 = new int[] { 1, 1, 1, 2, 2, 2, 2, 2, 3, 3 };
  int[] countsEnumFloor1 = new int[] { 4, 4, 5, 5, 5, 6, 6, 6, 6, 7, 7, 7, 8, 8 };
  int[] countsEnumFloor2 = new int[] { 3, 3, 3, 4, 4, 5, 5, 5, 6, 6, 6 };
  int[] countsEnumFloor3 = new int[] { 2, 3, 3, 3, 3, 4, 4, 4, 4, 5 };

  void Awake()
  {
    Instance = this;

    // Char is cached only if GameManager exists at this point; SendCondition fetches it again
    // while it is missing.
    if (GameManager.Instance)
      Char = GameManager.Instance.Player_Mine(true);

    if (!QL)
      QL = GetComponent<QuestList>();
  }

  public Quest GenerateQuest(int day)
  {
    Quest quest = ScriptableObject.CreateInstance<Quest>();
    quest.rewardStr = "gems";

    float reward;
    int attempts = 0;
    float multiplier;

    // Days 0 to 8 give 0.5 plus 0.25 per day, so day 4 gives 1.5; any other day, negative
    // included, gives 3.
    switch (day)
    {
      case 0:
        multiplier = 0.5f;
        break;
      case 1:
        multiplier = 0.75f;
        break;
      case 2:
        multiplier = 1f;
        break;
      case 3:
        multiplier = 1.25f;
        break;
      case 4:
        multiplier = 1.5f;
        break;
      case 5:
        multiplier = 1.75f;
        break;
      case 6:
        multiplier = 2f;
        break;
      case 7:
        multiplier = 2.25f;
        break;
      case 8:
        multiplier = 2.5f;
        break;
      default:
        multiplier = 3f;
        break;
    }

    while (true)
    {
      int index;
      float roll = Random.value;

      // Values below 0.8 make a kill quest (80%), below 0.94 a floor quest (14%), and the rest an
      // item quest (6%).
      if (roll < 0.8f)
      {
        if (Random.value < mobsName_mobClassesCHANCE)
        {
          index = Random.Range(0, mobsNames.Count);
          quest.QType = QuestTypes.KILLING_MONSTERS;
          quest.conditionString = mobsNames[index].creatureID;
        }
        else
        {
          index = Random.Range(0, mobClasses.Count);
          quest.QType = QuestTypes.KILLING_MONSTERS_CLASS;
          quest.conditionString = mobClasses[index].ToString();
        }

        if (quest.QType == QuestTypes.KILLING_MONSTERS && mobsNames[index].mobPriority == Mob.MobPriority.elite)
          quest.conditionValue = countsEnumKills3[Random.Range(0, countsEnumKills3.Length)];
        else if (quest.QType == QuestTypes.KILLING_MONSTERS && mobsNames[index].normalLvl >= 10)
          quest.conditionValue = countsEnumKills2[Random.Range(0, countsEnumKills2.Length)];
        else
          quest.conditionValue = countsEnumKills1[Random.Range(0, countsEnumKills1.Length)];

        if (quest.QType == QuestTypes.KILLING_MONSTERS_CLASS && (index == 3 || index == 4))
          quest.conditionValue = Mathf.Clamp(quest.conditionValue, 1, 8);

        quest.conditionValue = Mathf.FloorToInt(quest.conditionValue * multiplier);
        // Random.Range with integers excludes the upper bound, so this factor is 2 or 3, floors
        // use 2 to 4, and items use 3 or 4.
        reward = quest.conditionValue * Random.Range(2, 4);
      }
      else if (roll < 0.94f)
      {
        index = Random.Range(0, locationsArray.Count);
        quest.QType = QuestTypes.MOVE_TO_FLOOR;
        quest.conditionString = locationsArray[index].ToString();

        if ((int)locationsArray[index] < 5)
          quest.conditionValue = countsEnumFloor1[Random.Range(0, countsEnumFloor1.Length)];
        else if ((int)locationsArray[index] < 7)
          quest.conditionValue = countsEnumFloor2[Random.Range(0, countsEnumFloor2.Length)];
        else
          quest.conditionValue = countsEnumFloor3[Random.Range(0, countsEnumFloor3.Length)];

        int endlessBonus = 0;

        if (FileBasedPrefs.GetInt("Ultimate", 0) == 1)
        {
          // The saved endless progress is rounded down to 0, 5, 10, 25 or 50, so 30 gives 25.
          endlessBonus = FileBasedPrefs.GetInt(locationsArray[index].ToString() + "Endless", 0);

          if (endlessBonus >= 50)
            endlessBonus = 50;
          else if (endlessBonus >= 25)
            endlessBonus = 25;
          else if (endlessBonus >= 10)
            endlessBonus = 10;
          else if (endlessBonus >= 5)
            endlessBonus = 5;
          else
            endlessBonus = 0;
        }

        // Targets above 6 are never scaled below 1, so base 7 on day 0 stays 7; the endless bonus
        // is then added and the result is raised to at least 3.
        float floorMultiplier = quest.conditionValue <= 6 ? multiplier : Mathf.Clamp(multiplier, 1f, 3f);
        quest.conditionValue = Mathf.FloorToInt(quest.conditionValue * floorMultiplier) + endlessBonus;

        if (quest.conditionValue < 3)
          quest.conditionValue = 3;

        reward = quest.conditionValue * Random.Range(2, 5);
      }
      else
      {
        index = Random.Range(0, findItems.Length);
        quest.QType = QuestTypes.FIND_ITEM;
        quest.conditionString = findItems[index];
        quest.conditionValue = countsEnumItems1[Random.Range(0, countsEnumItems1.Length)];
        quest.conditionValue = Mathf.FloorToInt(quest.conditionValue * multiplier);
        reward = quest.conditionValue * Random.Range(3, 5);
      }

      // The ID has the form "<type number>~<condition>", which GetRadiantQuestsList splits on '~'.
      quest.questID = ((int)quest.QType).ToString() + "~" + quest.conditionString;

      attempts++;
      // After 100 rolls the last roll is kept even if it would fail the checks below.
      if (attempts >= 100)
        break;

      // A roll is accepted only if its ID has no positive saved target. Single-creature kills also
      // need a bestiary count, and floor quests never pass this check, so they come out only
      // through the attempt limit.
      if (FileBasedPrefs.GetInt(quest.questID, 0) <= 0)
      {
        if (quest.QType == QuestTypes.KILLING_MONSTERS
          && FileBasedPrefs.GetInt("besty_count_" + mobsNames[index].creatureID, 0) == 0)
          continue;

        if (quest.QType != QuestTypes.MOVE_TO_FLOOR)
          break;
      }
    }

    // The reward is rounded down to a multiple of 2.5, and single-creature kills then take a
    // third, with a minimum of target plus 4. For example, target 8 with factor 3 gives 24, then
    // 22.5, then 7.5, which is raised to 12.
    reward = Mathf.FloorToInt(reward / 2.5f);
    reward *= 2.5f;

    if (quest.QType == QuestTypes.KILLING_MONSTERS)
    {
      reward /= 3f;

      if (reward < quest.conditionValue + 4)
        reward = quest.conditionValue + 4;
    }

    reward = Mathf.Ceil(reward);
    // The cap uses the truncated multiplier, so 1.75 gives 30 + 10 = 40; the minimum is 5, and
    // "Ultimate" adds 20% rounded up.
    quest.rewardValue = Mathf.Clamp((int)reward, 5, 30 + (int)multiplier * 10);

    if (FileBasedPrefs.GetInt("Ultimate", 0) == 1)
      quest.rewardValue = Mathf.CeilToInt(quest.rewardValue * 1.2f);

    quest.InitBaseDescr();

    // A nonzero target under questID marks the quest active, and both the duplicate check above
    // and AddQuest read it.
    FileBasedPrefs.SetInt(quest.questID, quest.conditionValue);
    FileBasedPrefs.SetInt(quest.questID + "_value", 0);
    FileBasedPrefs.SetInt(quest.questID + "_reward", quest.rewardValue);

    return quest;
  }

  public List<Quest> GetRadiantQuestsList()
  {
    List<Quest> quests = new List<Quest>();

    string saved = FileBasedPrefs.GetString("radiantToday", "");

    if (saved != "")
    {
      // Empty pieces are skipped. int.Parse throws on a non-numeric first part, and an ID without
      // '~' throws when parts[1] is read.
      foreach (string item in saved.Split('*'))
      {
        if (item != "")
        {
          string[] parts = item.Split('~');

          Quest q = ScriptableObject.CreateInstance<Quest>();
          q.questID = item;
          q.QType = (QuestTypes)int.Parse(parts[0]);
          q.conditionString = parts[1];
          q.conditionValue = FileBasedPrefs.GetInt(item, 0);
          q.rewardStr = "gems";
          q.rewardValue = FileBasedPrefs.GetInt(item + "_reward", 0);
          q.daily = true;
          q.InitBaseDescr();

          quests.Add(q);
        }
      }
    }

    return quests;
  }

  public void SendMainQuest(int index)
  {
    // Only indexes past the saved "questMainIndex" are sent, and an index outside questsMainList
    // throws.
    if (index > FileBasedPrefs.GetInt("questMainIndex", 0))
      QL.AddQuest(QL.questsMainList[index]);
  }

  public void SendCondition(QuestTypes type, string value, int valueINT = 0)
  {
    if (!GameManager.Instance || !GameManager.Instance.Player_Mine(true))
      return;

    if (!Char)
      Char = GameManager.Instance.Player_Mine(true);

    if (QL.questsMain.Count > 0)
    {
      foreach (Quest q in QL.questsMain)
      {
        // Ready quests are skipped, so each completion is announced once. A nonzero valueINT sets
        // progress outright, while zero adds one.
        if (q.QType == type && q.conditionString == value && !q.IsReady)
        {
          if (valueINT != 0)
            q.SetValue(valueINT);
          else
            q.PlusOne();

          if (q.IsReady)
          {
            GameManager.Instance.ShowMessage(LanguageManager.Instance.GetTextValue("quest") + " \""
              + LanguageManager.Instance.GetTextValue("questType_" + q.QType.ToString()) + "\" "
              + LanguageManager.Instance.GetTextValue("questReady"), QuestDoneSound);
          }
        }
      }
    }

    if (QL.questsRadiant.Count > 0)
    {
      foreach (Quest q in QL.questsRadiant)
      {
        if (q.QType == type && q.conditionString == value && !q.IsReady)
        {
          if (valueINT != 0)
            q.SetValue(valueINT);
          else
            q.PlusOne();

          if (q.IsReady)
          {
            GameManager.Instance.ShowMessage(LanguageManager.Instance.GetTextValue("quest") + " \""
              + LanguageManager.Instance.GetTextValue("questType_" + q.QType.ToString()) + "\" "
              + LanguageManager.Instance.GetTextValue("questReady"), QuestDoneSound);

            // XP is ten times rewardValue. The day-of-year and streak are saved only when the
            // daily completed counter reaches exactly 2.
            Char.AddXP(q.rewardValue * 10, true, null);

            if (q.daily)
            {
              FileBasedPrefs.SetInt("todayCompleted", FileBasedPrefs.GetInt("todayCompleted", 0) + 1);

              if (FileBasedPrefs.GetInt("todayCompleted", 0) == 2)
              {
                FileBasedPrefs.SetInt("radiantQuest_DAY_COMPLETED", System.DateTime.Now.DayOfYear);
                FileBasedPrefs.SetInt("consecutive", FileBasedPrefs.GetInt("consecutive", 0) + 1);
              }
            }
          }
        }
      }
    }

    // Followed quests are refreshed after every event, whether or not any quest matched.
    if (QuestManagerUI.Instance)
      QuestManagerUI.Instance.UpdateFollowedQuests();
  }
}
