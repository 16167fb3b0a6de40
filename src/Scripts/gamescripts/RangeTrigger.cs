/*
 * Keeps a list of creatures from other factions inside this trigger. The faction comes from a
 * parent Creature; failing that, Start waits fixed steps until the ArrowController is inited and
 * copies its parent. Trigger events are ignored until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using c;

public class RangeTrigger : MonoBehaviour
{
	public List<Creature> targetsList = new List<Creature>();
	public ArrowController AC;
	public c.Factions faction;

	IEnumerator Start()
	{
		if (GetComponentInParent<Creature>())
			faction = GetComponentInParent<Creature>().faction;
		else if(AC)
		{
			while (!AC.inited)
				yield return new WaitForFixedUpdate();

			faction = AC.parent;
		}
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if (AC && !AC.inited)
			return;

		Creature creat;

		if (!coll.TryGetComponent(out creat))
			return;

		// Duplicates and same-faction creatures are skipped, and every entry prunes dead entries.
		if (!targetsList.Contains(creat) && creat.faction != faction)
			targetsList.Add(creat);

		UpdateList();
	}

	void OnTriggerExit2D(Collider2D coll)
	{
		if (AC && !AC.inited)
			return;

		Creature creat;

		if (coll.TryGetComponent(out creat))
		{
			if (targetsList.Contains(creat))
			{
				targetsList.Remove(creat);
				UpdateList();
			}
		}
	}

	public void UpdateList()
	{
		if (targetsList.Count > 0)
		{
			// Iterates backward so RemoveAt doesn't shift unvisited entries.
			for (int i = targetsList.Count - 1; i >= 0; i--)
			{
				// Destroyed or inactive creatures are dropped even without an exit event.
				if (targetsList[i] == null || !targetsList[i].gameObject.activeInHierarchy)
				{
					targetsList.RemoveAt(i);
				}
			}
		}
	}
}
