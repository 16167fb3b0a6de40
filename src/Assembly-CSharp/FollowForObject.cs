/*
 * Keeps this object at target's position plus offset. Once target is gone it destroys itself, or
 * its whole root when destroyRoot is set, unless destroyWithoutTarget is off.
 */
using UnityEngine;

public class FollowForObject : MonoBehaviour
{
	public Transform target;

	public Vector3 offset = Vector2.zero;

	public bool destroyWithoutTarget = true;

	public bool destroyRoot = true;

	private Transform myTransform;

	private void Awake()
	{
		myTransform = base.transform;
	}

	private void Update()
	{
		if (target == null)
		{
			if (destroyWithoutTarget)
			{
				Object.Destroy(destroyRoot ? myTransform.root.gameObject : base.gameObject);
			}
		}
		else
		{
			myTransform.position = target.position + offset;
		}
	}
}
