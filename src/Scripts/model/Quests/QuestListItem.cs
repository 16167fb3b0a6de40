/*
 * Component whose Start and Update are empty, so it adds no behavior.
 */
using UnityEngine;

public class QuestListItem : MonoBehaviour {

	void Start ()
	{
	}

	void Update ()
	{
	}
}
