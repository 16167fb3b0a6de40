/*
 * Keeps the main and daily (radiant) quest lists and records in FileBasedPrefs, keyed by questID,
 * which quests were handed out. AddQuest gives a quest only once, LoadRadiantQuests merges today's
 * saved daily quests, and CheckQuestsList places quests into three display slots.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

public class QuestList : MonoBehaviour
{
  public List<Quest> questsMain;
  public List<Quest> questsRadiant;

  public List<Quest> questsMainList;

  [Header("Effects")]
  public AudioClip GetMainQuest;
  public AudioClip GetRadiantQuest;

  /// <summary>
  /// Telepór pro snadné přidávání questů. Kvest automaticky pozná ke kterému listu patří.
  /// </summary>
  /// <param name="q">Quest ScriptableObject</param>
  public void AddQuest(Quest q)
  {
    // A nonzero value means the quest was already given: daily quests store their target count
    // here, and main quests store 1.
    int v = FileBasedPrefs.GetInt(q.questID, 0);

    if(v == 0)
    {
      if(q.daily)
      {
        questsRadiant.Add(q);

        FileBasedPrefs.SetInt(q.questID, q.conditionValue);
        FileBasedPrefs.SetInt(q.questID + "_reward", q.rewardValue);

        GameManager.Instance.ShowMessage(LanguageManager.Instance.GetTextValue("questGet1") +
          " \"" + q.DescriptionID(true) + "\"", GetRadiantQuest);
      }
      else
      {
        questsMain.Add(q);
        FileBasedPrefs.SetInt(q.questID, 1);

       GameManager.Instance.ShowMessage(LanguageManager.Instance.GetTextValue("questGet1") +
          " \"" + LanguageManager.Instance.GetTextValue(q.questID) + "\"", GetMainQuest);
      }
    }
  }

  public void CheckQuests(ref List<Quest> main, ref List<Quest> radiant)
  {
    foreach (Quest item in questsMain)
    {
      if (FileBasedPrefs.GetInt(item.questID, 0) > 0)
      {
        // Daily targets are restored from prefs, where they were saved when the quest was given.
        if (item.daily)
          item.conditionValue = FileBasedPrefs.GetInt(item.questID, 0);
        main.Add(item);
      }
    }
  }

  public void LoadRadiantQuests()
  {
    if (FileBasedPrefs.GetString("radiantToday", "") != "")
    {
      List<Quest> dailyQuests = QuestManager.Instance.GetRadiantQuestsList();

      foreach (var item in dailyQuests)
      {
        // True means no quest with this questID is in questsRadiant yet, so the rebuilt copy is
        // appended; matching IDs are skipped.
        bool inList = true;

        foreach (var item2 in questsRadiant)
        {
          if (item.questID == item2.questID)
          {
            inList = false;
            break;
          }
        }

        if (inList)
          questsRadiant.Add(item);
      }
    }
  }

  public Quest[] CheckQuestsList(List<Quest> main, List<Quest> radiant)
  {
    // Slot n-1 takes the quest whose "_inList" value is n. Later matches overwrite earlier ones,
    // so radiant quests win over main ones, and unmatched slots stay null.
    Quest[] quests = new Quest[3];
    int value = 0;
    foreach (var item in main)
    {
      value = FileBasedPrefs.GetInt(item.questID + "_inList", 0);

      if (value == 1)
        quests[0] = item;
      else if (value == 2)
        quests[1] = item;
      else if (value == 3)
        quests[2] = item;
    }

    foreach (var item in radiant)
    {
      value = FileBasedPrefs.GetInt(item.questID + "_inList", 0);

      if (value == 1)
        quests[0] = item;
      else if (value == 2)
        quests[1] = item;
      else if (value == 3)
        quests[2] = item;
    }

    return quests;
  }
}
