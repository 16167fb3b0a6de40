/*
 * Shows one answer on a UI button. When pressed, it applies the answer's variable assignment,
 * messages its target object and plays a sound. It then passes the answer's next node to
 * DialogueSystem, which either rebuilds the panel or closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueButton : MonoBehaviour
{
	public Text answerText;

	private DialogueAnswerNode AnswerNode;

	public AudioClip clickSound;

	public void SetNode(DialogueAnswerNode node, int index = -1)
	{
		AnswerNode = node;
		answerText.text = "";
		if (index != -1)
		{
			// DialogueSystem passes a 1-based index, so 2 gives "2. " before the text; the default
			// -1 shows no number.
			answerText.text = index + ". ";
		}
		if (FileBasedPrefs.GetInt("lang") == 1)
		{
			answerText.text += AnswerNode.answerRU;
		}
		else
		{
			answerText.text += AnswerNode.answerEN;
		}
	}

	public void OnPressAnswer()
	{
		if (AnswerNode.value.variable != "")
		{
			FileBasedPrefs.SetInt(AnswerNode.value.variable, AnswerNode.value.value);
		}
		if (!string.IsNullOrEmpty(AnswerNode.targetObjectName))
		{
			AnswerNode.targetObject.SendMessage(AnswerNode.targetObjectEvent);
		}
		SFXController.Instance.PlaySFX(SFXController.Instance.DefMenuSound);
		UnityEngine.Object.FindObjectOfType<DialogueSystem>().NextDialogueNode(AnswerNode.nextNode);
	}
}
