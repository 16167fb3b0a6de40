/*
 * Runs NPC conversations. StartDialogue picks the nearest NPC within radius 2 of the player and
 * opens at one of its nodes. NextDialogueNode fills the name, text and answer buttons for a node,
 * and each DialogueButton press feeds the chosen answer's next node back into NextDialogueNode; a
 * null node or one with no answers closes the panel. Update turns number keys or gamepad actions
 * into button presses, and FixedUpdate closes the dialogue once the player is more than 2 units
 * from the target. The show flag drives both the Animator and the camera's dialogue offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogueSystem : MonoBehaviour
{
	public bool show;

	private Animator anim;

	private CameraController CC;

	public static DialogueSystem Instance;

	[Header("UI")]
	public Text NPC_Name;

	public Text NPC_Text;

	public Transform AnswersContainer;

	public GameObject AnswerButtonPrefab;

	public AudioClip clickSound;

	[Header("Data")]
	public NPC target;

	public Transform player;

	public bool ResetAllConditions;

	public string[] ConditionsToReset;

	private int selectedGamepadIndex;

	private bool updAnswersList;

	[HideInInspector]
	public DialogueNode currentNode;

	private List<DialogueButton> currentButtons = new List<DialogueButton>();

	private void Awake()
	{
		anim = GetComponent<Animator>();
		// When set, each listed prefs key is deleted on load, so answer conditions that read those
		// keys start from unset values.
		if (ResetAllConditions)
		{
			string[] conditionsToReset = ConditionsToReset;
			foreach (string key in conditionsToReset)
			{
				FileBasedPrefs.DeleteKey(key);
			}
		}
		if (Camera.main)
		{
			CC = Camera.main.GetComponent<CameraController>();
		}
		Instance = this;
	}

	private IEnumerator Start()
	{
		// Waits one fixed step at a time until GameManager reports the local player, then caches
		// its transform for the distance checks.
		while (GameManager.Instance.Player_Mine() == null)
		{
			yield return new WaitForFixedUpdate();
		}
		player = GameManager.Instance.Player_Mine().transform;
	}

	private void Update()
	{
		if (!show || currentButtons == null || currentButtons.Count <= 0)
		{
			return;
		}
		if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
		{
			for (int j = 0; j < currentButtons.Count; j++)
			{
				// KeyCode 49 is Alpha1, so button j responds to digit key j+1, matching the
				// 1-based numbers SetNode prints.
				if (Input.GetKeyDown((KeyCode)(49 + j)))
				{
					currentButtons[j].OnPressAnswer();
				}
			}
		}
		else
		{
			if (SettingsManager.Instance.input_type != GameManager.InputTypes.GAMEPAD)
			{
				return;
			}
			Debug.Log("Gamepad Index: " + selectedGamepadIndex);
			if (KeyBinding.Instance.playerActions.Confirm.WasPressed)
			{
				currentButtons[selectedGamepadIndex].OnPressAnswer();
				return;
			}
			if (KeyBinding.Instance.playerActions.UseItem.WasPressed || KeyBinding.Instance.playerActions.PrevSlot.WasPressed)
			{
				selectedGamepadIndex--;
				updAnswersList = true;
			}
			else if (KeyBinding.Instance.playerActions.NextRightMenu.WasPressed || KeyBinding.Instance.playerActions.NextSlot.WasPressed)
			{
				selectedGamepadIndex++;
				updAnswersList = true;
			}
			if (!updAnswersList)
			{
				return;
			}
			// The index is clamped, not wrapped: with 3 buttons, Next at index 2 gives 3, which is
			// clamped back to 2, and Prev at 0 stays 0. Then only the selected button is tinted
			// white and the rest grey.
			if (selectedGamepadIndex < 0)
			{
				selectedGamepadIndex = 0;
			}
			else if (selectedGamepadIndex > currentButtons.Count - 1)
			{
				selectedGamepadIndex = currentButtons.Count - 1;
			}
			for (int k = 0; k < currentButtons.Count; k++)
			{
				if (k == selectedGamepadIndex)
				{
					currentButtons[k].GetComponent<Image>().color = Color.white;
				}
				else
				{
					currentButtons[k].GetComponent<Image>().color = Color.grey;
				}
			}
			updAnswersList = false;
		}
	}

	public void FixedUpdate()
	{
		// sqrMagnitude above 4 means a distance above 2, the same radius StartDialogue searches.
		if (show && target && (player.position - target.transform.position).sqrMagnitude > 4f)
		{
			CloseDialog();
		}
	}

	public void StartDialogue()
	{
		Collider2D[] array = Physics2D.OverlapCircleAll(player.position, 2f);
		// Keeps the NPC whose position has the smallest squared distance to the player. target is
		// not reset first, so with no NPC in range the previous target remains.
		float num = 99f;
		Collider2D[] array2 = array;
		foreach (Collider2D collider2D in array2)
		{
			if (collider2D.GetComponent<NPC>() && (player.position - collider2D.transform.position).sqrMagnitude < num)
			{
				target = collider2D.GetComponent<NPC>();
				num = (player.position - collider2D.transform.position).sqrMagnitude;
			}
		}
		if (target == null || target.Dialogue == null)
		{
			return;
		}
		// Opens at Nodes[dialogueIndex]. If that node is null or has no answers, NextDialogueNode
		// has already closed the panel, and the method stops before showing it.
		if (target.Nodes != null && target.Nodes.Length != 0)
		{
			DialogueNode firstNode = target.Nodes[target.dialogueIndex];
			NextDialogueNode(firstNode, target);
			if (firstNode == null || firstNode.answersList.Count == 0)
			{
				return;
			}
		}
		show = true;
		anim.SetBool("show", show);
		anim.SetTrigger("changeState");
		if (CC == null)
		{
			CC = Camera.main.GetComponent<CameraController>();
		}
		CC.dialogueOffset = show;
	}

	public void CloseDialog()
	{
		show = false;
		anim.SetBool("show", show);
		anim.SetTrigger("changeState");
		CC.dialogueOffset = show;
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
	}

	public void CloseDialog(NPC target)
	{
		if (target == this.target && show)
		{
			CloseDialog();
		}
	}

	public void NextDialogueNode(DialogueNode node, NPC target = null)
	{
		if (target == null)
		{
			target = this.target;
		}
		if (node == null || node.answersList.Count == 0)
		{
			CloseDialog();
			return;
		}
		currentNode = node;
		NPC_Name.text = SmartLocalization.LanguageManager.Instance.GetTextValue("NPC_" + target.creatureID);
		if (FileBasedPrefs.GetInt("lang") == 1)
		{
			NPC_Text.text = node.dialogueRU;
		}
		else
		{
			NPC_Text.text = node.dialogueEN;
		}
		// Destroy takes effect only at the end of the frame, so the container's children can't be
		// used to count the new buttons; currentButtons is cleared and rebuilt instead.
		if (AnswersContainer.childCount > 0)
		{
			for (int num = AnswersContainer.childCount - 1; num >= 0; num--)
			{
				Object.Destroy(AnswersContainer.GetChild(num).gameObject);
			}
		}
		currentButtons.Clear();
		for (int i = 0; i < node.answersList.Count; i++)
		{
			// An answer is shown when its condition variable is empty or its prefs value equals
			// condition.value; for example, variable "k" with value 1 appears only while the pref
			// k reads 1.
			if (!(node.answersList[i].condition.variable == "") && !(node.answersList[i].condition.variable != "" && FileBasedPrefs.GetInt(node.answersList[i].condition.variable) == node.answersList[i].condition.value))
			{
				continue;
			}
			DialogueButton component = Object.Instantiate(AnswerButtonPrefab, AnswersContainer).GetComponent<DialogueButton>();
			component.clickSound = clickSound;
			// Numbering uses the count of visible buttons, so hidden answers leave no gap: if
			// answers 1 and 3 are shown, they become "1." and "2.".
			component.SetNode(node.answersList[i], currentButtons.Count + 1);
			currentButtons.Add(component);
			if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD)
			{
				if (currentButtons.Count == 1)
				{
					selectedGamepadIndex = 0;
					component.GetComponent<Image>().color = Color.white;
				}
				else
				{
					component.GetComponent<Image>().color = Color.grey;
				}
			}
		}
	}
}
