/*
 * Rebuilds the world-map quest list from QuestManager's radiant quests. It destroys all existing
 * rows, then adds a row for each quest whose IsReady is false.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldMap_QuestList : MonoBehaviour {   

	public GameObject QuestItem_Prefab;
	public Transform QuestList_Parent;

	private List<Quest> quests;

    public void Start() {
		Initialize ();
	}

	public void Initialize () {

		quests = new List<Quest> ();
        quests = FindObjectOfType<QuestManager>().GetRadiantQuestsList();

		if (QuestList_Parent.childCount > 0) {
			for (int i = QuestList_Parent.childCount - 1; i >= 0; --i) {
				Destroy (QuestList_Parent.GetChild (i).gameObject);
				}
			}

		foreach (Quest quest in quests) {
			if (quest.IsReady == false) {
				GameObject g = Instantiate (QuestItem_Prefab, QuestList_Parent) as GameObject;
				g.GetComponent<WorldMap_QuestItem> ().Set (quest);
				}
			}
		}

	}
