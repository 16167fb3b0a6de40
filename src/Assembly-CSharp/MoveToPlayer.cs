/*
 * While the first PlayerController found is within 2 units, moves this object's parent toward it
 * each physics step, faster the farther it is.
 */
using UnityEngine;

public class MoveToPlayer : MonoBehaviour
{
	private float distance;

	private Transform target;

	private void FixedUpdate()
	{
		if (!target)
		{
			target = Object.FindObjectOfType<PlayerController>().transform;
		}
		distance = (target.transform.position - base.transform.position).sqrMagnitude;
		if (distance < 4f)
		{
			base.transform.parent.Translate((target.transform.position - base.transform.position) * Time.deltaTime);
		}
	}
}
