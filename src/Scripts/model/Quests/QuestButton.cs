/*
 * Shows a quest's icon, title and description in a button and hands the quest to QuestManagerUI
 * when selected, refreshing its text on enable and on SetQuest.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestButton : MonoBehaviour
{
  /// <summary>
  /// The array is indexed by (int)QType, so its entries must follow the enum order that the tooltip
  /// lists.
  /// </summary>
  [Tooltip("KILLING_MONSTERS, KILLING_MONSTERS_CLASS, FIND_ITEM, MOVE_TO_FLOOR, TELL_WITH_NPC")]
  public Sprite[] defaultIcons = new Sprite[5] ;

  public Image Icon;
  public Text Title;
  public Text Description;

  public Quest quest;

  void OnEnable()
  {
    UpdateDescription();
  }

  public void SetQuest(Quest q)
  {
    quest = q;

    UpdateDescription();
  }

  void UpdateDescription()
  {
    if (quest)
    {
      if (quest.daily == true)
      {
        Icon.sprite = defaultIcons[(int)quest.QType];
        Title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("questType_" + quest.QType.ToString());
      }
      else
      {
        Icon.sprite = quest.icon;
        Title.text = "NO TRANSLATE";
      }

      // Ready quests show the localized "questDONE" text instead of their progress.
      if (quest.IsReady)
        Description.text = SmartLocalization.LanguageManager.Instance.GetTextValue("questDONE");
      else
        Description.text = quest.DescriptionID();
    }
  }

  public void SelectQuestButton()
  {
    QuestManagerUI.Instance.SelectQuest(quest);
  }
}
