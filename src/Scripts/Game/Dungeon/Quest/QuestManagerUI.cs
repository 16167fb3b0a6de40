/*
 * Builds the quest screen: it fills two button lists from a QuestList, shows the details of the
 * chosen quest, and lets the player follow up to three quests in a tracked panel. Start needs a
 * fixed order: it loads the lists, matches the saved followed-quest IDs against them, clears the
 * detail panel, then draws the followed slots. The followed quests live in three slots of
 * questItems, mirrored in FileBasedPrefs under questInList0 to questInList2, where an empty string
 * marks a free slot. SelectQuest and ButtonFollowThisQuest both end in UpdateFollowedQuests, which
 * redraws the slots and sets the follow button's label and the bestiary button from the current
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System;

public class QuestManagerUI : MonoBehaviour
{
    //Referencia:
    public static QuestManagerUI Instance;

    //Variables:
    [Header("UI - Objects")]
    public Transform MainQuestsContainer;
    public Transform RadiantQuestsContainer;
    /// <summary>
    /// Each instance must carry a QuestButton component, because LoadQuestsUI calls
    /// GetComponent&lt;QuestButton&gt;().SetQuest on it straight after instantiating.
    /// </summary>
    public GameObject QuestButton_Prefab;
    public GameObject QuestListItem_Prefab;

    [Header("UI - Quest Description")]
    public Text QuestTitle;
    public Text QuestGoal;
    public Text QuestReward;
    public Text QuestDescription;
    public GameObject FollowButton;
    public GameObject BestyButton;

    public QuestList QL;

    /// <summary>
    /// Holds the last non-null quest given to SelectQuest; SelectQuest(null) blanks the panel but
    /// leaves this value as it was.
    /// </summary>
    public Quest selected;

    /// <summary>
    /// ButtonFollowThisQuest sets this to true when it fills or frees a slot, and false when none
    /// of the three slots changed.
    /// </summary>
    private bool isEmpty = false;

    [Header("UI - Followed Quests")]
    [SerializeField] private Text[] questTexts= new Text[3];
    private Quest[] questItems=new Quest[3];

    private void Awake()
    {
        // Set in Awake so other scripts can reach this panel through Instance before any Start
        // runs.
        Instance = this;
    }
    private void Start()
    {
        questItems = new Quest[3];
        if (QL == null)
        {
            QL = FindObjectOfType<QuestList>();
        }
        // The quest lists must be filled before LoadFollowedQuests, because the saved IDs are
        // matched only against quests already in QL.questsMain and QL.questsRadiant.
        LoadQuestsUI();
        LoadFollowedQuests();
        SelectQuest(null);
        UpdateFollowedQuests();
    }
    private void LoadQuestsUI()
    {
        //get dailies:
        QL.LoadRadiantQuests();

        //clear UI
        //clear main
        if (MainQuestsContainer.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // the loop and every index stays valid.
            for (int i = MainQuestsContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(MainQuestsContainer.GetChild(i).gameObject);
            }
        }
        if (RadiantQuestsContainer.childCount > 0)
        {
            for (int i = RadiantQuestsContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(RadiantQuestsContainer.GetChild(i).gameObject);
            }
        }

        //load quests to UI
        if (QL.questsMain.Count > 0)
        {
            foreach (Quest q in QL.questsMain)
            {
                Instantiate(QuestButton_Prefab, MainQuestsContainer).GetComponent<QuestButton>().SetQuest(q);
            }
        }
        //load radiant
        if (QL.questsRadiant.Count > 0)
        {
            foreach (Quest q in QL.questsRadiant)
            {
                Instantiate(QuestButton_Prefab, RadiantQuestsContainer).GetComponent<QuestButton>().SetQuest(q);
            }
        }
    }

    private void LoadFollowedQuests()
    {
        foreach (Quest q in QL.questsMain)
        {
            // Each quest is tested against the three saved IDs in turn, and the else-if chain puts
            // it into at most one slot per pass. An empty saved ID never matches, so free slots
            // stay null.
            if(FileBasedPrefs.GetString("questInList0") != "" && FileBasedPrefs.GetString("questInList0") == q.questID)
            {
                questItems[0] = q;
            }
            else if(FileBasedPrefs.GetString("questInList1") != "" && FileBasedPrefs.GetString("questInList1") == q.questID)
            {
                questItems[1] = q;
            }
            else if(FileBasedPrefs.GetString("questInList2") != "" && FileBasedPrefs.GetString("questInList2") == q.questID)
            {
                questItems[2] = q;
            }
        }
        // Radiant quests are matched the same way after the main quests, so a radiant match
        // overwrites a main quest already put in the same slot.
        foreach (Quest q in QL.questsRadiant)
        {
            if (FileBasedPrefs.GetString("questInList0") != "" && FileBasedPrefs.GetString("questInList0") == q.questID)
            {
                questItems[0] = q;
            }
            else if (FileBasedPrefs.GetString("questInList1") != "" && FileBasedPrefs.GetString("questInList1") == q.questID)
            {
                questItems[1] = q;
            }
            else if (FileBasedPrefs.GetString("questInList2") != "" && FileBasedPrefs.GetString("questInList2") == q.questID)
            {
                questItems[2] = q;
            }
        }
    }

    //----------------------------------------------------------

    /// <summary>
    /// Метод следования выбранного задания
    /// </summary>
    public void ButtonFollowThisQuest()
    {
        isEmpty = false;
        //проверить поочерёдно наличие свободного места под новое задание, или добавляет и сохраняет
        for (int i = 0; i < 3; i++)
        {
            // Slots are scanned from 0 to 2. Example: if slot 0 is empty and the selected quest
            // sits in slot 1, slot 0 is skipped because FollowedContains is true, and slot 1 is
            // then cleared. A quest that is not followed goes into the first empty slot. If all
            // three slots hold other quests, nothing changes.
            if (questItems[i] == null && !FollowedContains(selected))
            {
                questItems[i] = selected;
                // The slot change is saved right away, so LoadFollowedQuests restores it in the
                // next session.
                FileBasedPrefs.SetString("questInList"+i.ToString(), questItems[i].questID);
            }
            else if(questItems[i] != null && string.Equals(questItems[i].questID, selected.questID))
            {
                questItems[i] = null;
                FileBasedPrefs.SetString("questInList" + i.ToString(), "");
            }
            else
            {
                continue;
            }
            // Only reached after a slot is filled or freed, so at most one slot changes per click.
            isEmpty = true;
            break;
        }

        UpdateFollowedQuests();
    }

    /// <summary>
    /// Метод обновления списка отслеживаемых квестов
    /// </summary>
    public void UpdateFollowedQuests()
    {
        for (int i = 0; i < questItems.Length; i++)
        {
            // A slot's row is visible exactly when the slot holds a quest, so rows of empty slots
            // are hidden.
            questTexts[i].transform.parent.gameObject.SetActive(questItems[i] != null);
            if (questItems[i] != null)
            {
                questTexts[i].text = questItems[i].DescriptionID(true);
                // Turns on the ready marker when the quest's IsReady is true.
                questTexts[i].transform.parent.GetChild(0).GetChild(0).gameObject.SetActive(questItems[i].IsReady);
            }
        }

        // The follow button's label switches between the localized unfollow and follow texts,
        // depending on whether the selection is already tracked.
        if (FollowedContains(selected))
        {
            FollowButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("questFollowOFF");
        }
        else
        {
            FollowButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("questFollowON");
        }

        // The bestiary button shows only for a monster-killing quest when bld_bestiary is above 1
        // and the bestiary count stored for that quest's conditionString is above 0.
        BestyButton.gameObject.SetActive( selected && selected.QType == QuestTypes.KILLING_MONSTERS && FileBasedPrefs.GetInt("bld_bestiary") > 1 && FileBasedPrefs.GetInt("besty_count_" + selected.conditionString) > 0);
    }

    /// <summary>
    /// Метод проверки наличия на отслеживании выбранного квеста
    /// </summary>
    /// <param name="q"></param>
    /// <returns></returns>
    private bool FollowedContains(Quest q)
    {
        if (q != null)
        {
            for (int i = 0; i < questItems.Length; i++)
            {
                if (questItems[i] != null && questItems[i].questID == q.questID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Метод выбора задания
    /// </summary>
    /// <param name="q"></param>
    public void SelectQuest(Quest q)
    {
        // A null quest empties all four texts and hides both buttons. It skips
        // UpdateFollowedQuests, so the follow slots are not redrawn here.
        if(q == null)
        {
            QuestTitle.text = "";
            QuestGoal.text = "";
            QuestReward.text = "";
            QuestDescription.text = "";
            FollowButton.SetActive(false);
            BestyButton.SetActive(false);
            return;
        }

        QuestTitle.text = LanguageManager.Instance.GetTextValue("questType_"+q.QType.ToString());
        QuestGoal.text = "<color=#FFB900FF>"+LanguageManager.Instance.GetTextValue("quest_GOAL") + "</color>" + q.DescriptionID(false);
        QuestReward.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_REWARD") + "</color> +" +q.rewardValue + " " + LanguageManager.Instance.GetTextValue("ui_" + q.rewardStr);
        if (q.daily)
        {
            // For a daily quest, the hours left until midnight are 24 minus the current hour.
            // Example: at 15:40 it shows 9.
            QuestDescription.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_DESCRIPTION") + "</color>" + LanguageManager.Instance.GetTextValue("quest_DAILY") + " " + (24-DateTime.Now.Hour)  +" "+ LanguageManager.Instance.GetTextValue("ui_hours") + ")";
        }
        else
        {
            QuestDescription.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_DESCRIPTION") + "</color>" + q.ToString();
        }
        FollowButton.SetActive(true);
        selected = q;
        BestyButton.gameObject.SetActive(selected && selected.QType == QuestTypes.KILLING_MONSTERS && FileBasedPrefs.GetInt("bld_bestiary") > 1 && FileBasedPrefs.GetInt("besty_count_" + selected.conditionString) > 0);

        // Redraws the slots and, above all, the follow button's label for the quest just selected.
        UpdateFollowedQuests();
    }

    public void ShowBesty()
    {
        // Does nothing until some quest has been selected at least once.
        if(selected)
        {
            BestiaryUI.Instance.ShowBestiary(selected.conditionString);
        }
    }
}
