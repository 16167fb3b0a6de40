/*
 * Each frame, moves this object to the local player's position plus offset, optionally clamped
 * into a rectangle; stop or a paused timescale holds it still.
 */
using UnityEngine;

public class FollowForCharacter : MonoBehaviour
{
	public bool useBorder;

	public Vector3 offset;

	public Vector2 minBorder;

	public Vector2 maxBorder;

	private Transform target;

	private Vector2 targetPos;

	public bool stop;

	private void Update()
	{
		if (GameManager.Instance.Player_Mine(true) == null)
		{
			return;
		}
		if (!target && GameManager.Instance.Player_Mine(true) != null)
		{
			// Caches the player's transform so later frames skip the lookup.
			target = GameManager.Instance.Player_Mine(true).transform;
		}
		if (!(target == null) && Time.timeScale != 0f && !stop)
		{
			targetPos = target.position + offset;
			if (useBorder)
			{
				targetPos.x = Mathf.Clamp(targetPos.x, minBorder.x, maxBorder.x);
				targetPos.y = Mathf.Clamp(targetPos.y, minBorder.y, maxBorder.y);
			}
			base.transform.position = targetPos;
		}
	}
}
