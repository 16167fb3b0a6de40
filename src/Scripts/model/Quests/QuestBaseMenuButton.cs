/*
 * Fills one quest row in a menu from a Quest: ready quests get a checkmark, a reward button and a
 * narrower description, and single-creature kill quests open the bestiary when clicked. GetReward
 * removes the quest's ID from the saved "radiantToday" list, spawns gem effects and destroys the
 * row, optionally asking BaseManager to rebuild today's list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class QuestBaseMenuButton : MonoBehaviour
{
  public GameObject checkmark;
  public Text questDescription;
  public GameObject getRewardButton;
  public Text rewardValue;
  public Image rewardIcon;

  Quest q;

  public Vector2 minDescrPosition;
  public Vector2 maxDescrPosition;

  public GameObject FloatGemPREFAB;

  public void Initialize(Quest q)
  {
    if (q.IsReady)
    {
      checkmark.SetActive(true);
      getRewardButton.SetActive(true);

      // The x of the chosen Vector2 becomes the left offset and y becomes the width, so
      // minDescrPosition can leave room for the reward button.
      questDescription.rectTransform.offsetMin = new Vector2(minDescrPosition.x, questDescription.rectTransform.offsetMin.y);
      questDescription.rectTransform.sizeDelta = new Vector2(minDescrPosition.y, questDescription.rectTransform.sizeDelta.y);
    }
    else
    {
      checkmark.SetActive(false);
      getRewardButton.SetActive(false);

      questDescription.rectTransform.offsetMin = new Vector2(maxDescrPosition.x, questDescription.rectTransform.offsetMin.y);
      questDescription.rectTransform.sizeDelta = new Vector2(maxDescrPosition.y, questDescription.rectTransform.sizeDelta.y);
    }

    questDescription.text = q.DescriptionID();

    if (q.QType == QuestTypes.KILLING_MONSTERS
      && FileBasedPrefs.GetInt("bld_bestiary", 0) > 1
      && FileBasedPrefs.GetInt("besty_count_" + q.conditionString, 0) > 0)
    {
      GetComponent<Button>().interactable = true;
    }
    else
    {
      GetComponent<Button>().interactable = false;
    }

    rewardValue.text = "+" + q.rewardValue.ToString();

    // This is set before activation because OnEnable hides any row whose quest is still null.
    this.q = q;

    gameObject.SetActive(true);
  }

  public void ShowBesty()
  {
    BestiaryUI.Instance.ShowBestiary(q.conditionString);
  }

  void OnEnable()
  {
    if (q == null)
      gameObject.SetActive(false);
  }

  public void GetReward(bool reload = true)
  {
    string s = FileBasedPrefs.GetString("radiantToday", "");

    // The rebuild appends '*' after every kept piece, so "a*b*" with "a" removed becomes "b**";
    // GetRadiantQuestsList skips the empty entries.
    string[] aa = s.Split('*');
    string nnn = "";

    foreach (string item in aa)
    {
      if (item != q.questID)
        nnn += item + "*";
    }

    FileBasedPrefs.SetString("radiantToday", nnn);

    //SPAWN PARTICLE GEMS
    BaseManager.Instance.GemsSpawn(FloatGemPREFAB, getRewardButton.GetComponent<RectTransform>().position, q.rewardValue);

    q.DeleteQuest();

    if (reload)
      BaseManager.Instance.Invoke("CheckTodayQuestsToList", 0.015f);

    Destroy(gameObject);
  }

  IEnumerator ReloadDailyQuests()
  {
    Debug.Log("hide");
    BaseManager.Instance.ShowDailyQuestsWithoutChangeState(false);

    yield return new WaitForSeconds(0.2f);

    Debug.Log("show");
    BaseManager.Instance.ShowDailyQuestsWithoutChangeState(true);
  }

  void ShowDailyQuestsWithoutChangeState()
  {
    BaseManager.Instance.ShowDailyQuestsWithoutChangeState(true);
  }
}
