/*
 * Handles a creature's movement-side reactions: short knockback pushes, turning, choosing the
 * nearest enemy as target, a turn-rate multiplier, and cleanup and contact effects. Push requests
 * pass through PushMeFromPoint's guards into PushMeFromPointRPC, which keeps one push coroutine at
 * a time. While a push runs, canMove is false, and RotateToTarget and Rotate do nothing. SetTarget
 * scans nearby colliders and stores the closest reachable enemy in target. For the Player-tagged
 * object it also stores that enemy in playerTarget, moves the Mob highlight and sets
 * PlayerController.lockTarget. UpdTarget turns that lock into a toggle.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Controller : MonoBehaviour
{
	/// <summary>
	/// Multiplier on the turn rate in Rotate, set by Staing; 0 stops turning there.
	/// </summary>
	public float staing = 1f;

	public float speed_mod = 1f;

	public float speed_modFloor = 1f;

	public float speed_modSlowly = 1f;

	public float speed_move = 8f;

	public float speed_rotate = 10f;

	public float attackRotateRange = 2f;

	public float animSpeed = 1f;

	protected int multiArch = 1;

	private bool wizPoison = true;

	protected List<GameObject> SpawnedMobs = new List<GameObject>();

	protected List<GameObject> Pets = new List<GameObject>();

	public LayerMask destrObstaclesLayer = 33554432;

	public float explRadius = 1.5f;

	protected float attackDamageMod = 1f;

	protected float attackStunningMod = 1f;

	protected float rangeMod = 1f;

	protected float attackDistanceMod = 1f;

	private float stealthDamageMod = 1f;

	private int arrowThroughs = 1;

	protected float attackSpeedMod = 1f;

	/// <summary>
	/// When false, Rotate ignores every direction it is given.
	/// </summary>
	private bool canRotate = true;

	/// <summary>
	/// True whenever a Bolt session is connected, whatever this object is.
	/// </summary>
	public static bool photonArrowSpawn { get { return BoltNetwork.IsConnected; } }

	/// <summary>
	/// Serialized so each prefab can set its own value; every one of these multipliers defaults to
	/// 1.
	/// </summary>
	[SerializeField]
	private float warSpAtck1 = 1f;

	[SerializeField]
	private float warSpAtck2 = 1f;

	[SerializeField]
	private float warSpAtck3 = 1f;

	[SerializeField]
	private float warStrAtck1 = 1f;

	[SerializeField]
	private float warStrAtck2 = 1f;

	[SerializeField]
	private float warStrAtck3 = 1f;

	[SerializeField]
	private float warSpec3 = 1f;

	[SerializeField]
	private float archSpAtck1 = 1f;

	[SerializeField]
	private float archSpAtck2 = 1f;

	[SerializeField]
	private float archSpAtck3 = 1f;

	[SerializeField]
	private float archStrAtck1 = 1f;

	[SerializeField]
	private float archStrAtck2 = 1f;

	[SerializeField]
	private float archStrAtck3 = 1f;

	[SerializeField]
	private float archSpec1 = 1f;

	[SerializeField]
	private float archSpec2 = 1f;

	[SerializeField]
	private float archSpec3 = 1f;

	[SerializeField]
	private float wizSpAtck1 = 1f;

	[SerializeField]
	private float wizSpAtck2 = 1f;

	[SerializeField]
	private float wizSpAtck3 = 1f;

	[SerializeField]
	private float wizStrAtck1 = 1f;

	[SerializeField]
	private float wizStrAtck2 = 1f;

	[SerializeField]
	private float wizStrAtck3 = 1f;

	[SerializeField]
	private float wizSpec1 = 1f;

	[SerializeField]
	private float wizSpec2 = 1f;

	[SerializeField]
	private float huntSpAtck1 = 1f;

	[SerializeField]
	private float huntSpAtck2 = 1f;

	[SerializeField]
	private float huntSpAtck3 = 1f;

	[SerializeField]
	private float huntStrAtck1 = 1f;

	[SerializeField]
	private float huntStrAtck2 = 1f;

	[SerializeField]
	private float huntStrAtck3 = 1f;

	[SerializeField]
	private float huntSpec1 = 1f;

	[SerializeField]
	private float huntSpec2 = 1f;

	[SerializeField]
	private float huntSpec3 = 1f;

	[SerializeField]
	private float bersSpAtck1 = 1f;

	[SerializeField]
	private float bersSpAtck2 = 1f;

	[SerializeField]
	private float bersSpAtck3 = 1f;

	[SerializeField]
	private float bersStrAtck1 = 1f;

	[SerializeField]
	private float bersStrAtck2 = 1f;

	[SerializeField]
	private float bersStrAtck3 = 1f;

	[SerializeField]
	private float bersSpec1 = 1f;

	[SerializeField]
	private float bersSpec2 = 1f;

	[SerializeField]
	private float bersSpec3 = 1f;

	[SerializeField]
	private float necrSpAtck1 = 1f;

	[SerializeField]
	private float necrSpAtck2 = 1f;

	[SerializeField]
	private float necrSpAtck3 = 1f;

	[SerializeField]
	private float necrStrAtck1 = 1f;

	[SerializeField]
	private float necrStrAtck2 = 1f;

	[SerializeField]
	private float necrStrAtck3 = 1f;

	[SerializeField]
	private float necrSpec1 = 1f;

	[SerializeField]
	private float necrSpec2 = 1f;

	[SerializeField]
	private float necrSpec3 = 1f;

	private Vector4 key = Vector4.zero;

	private Vector2 source = Vector2.zero;

	private bool debugController = true;

	protected float runSpeed = 1f;

	private float stepTimeParticles = 0.3f;

	private float stepTime = 0.45f;

	/// <summary>
	/// Cleared for the length of a push, and checked by RotateToTarget and Rotate.
	/// </summary>
	public bool canMove = true;

	/// <summary>
	/// Drives the body along its backward local x axis at a fixed speed of 5 for about 0.12
	/// seconds, blocking movement meanwhile.
	/// </summary>
	private System.Collections.IEnumerator PushCoroutine(float str)
	{
		canMove = false;
		float time = 0f;
		while (time < 0.12f)
		{
			rigid.velocity = 5f * -base.transform.right;
			time += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		canMove = true;
	}

	public void PushMeFromPoint(Vector2 point, float str = 1f)
	{
		// Skips bodies that physics doesn't move, inactive objects, dead creatures and BossAI.
		if (rigid.bodyType == RigidbodyType2D.Dynamic && base.gameObject.activeInHierarchy && _creature.HP_cur > 0f && !(this is BossAI))
		{
			PushMeFromPointRPC(point, str);
		}
	}

	public void PushMeFromPointRPC(Vector2 point, float str)
	{
		// Stopping the previous push leaves one coroutine writing velocity; the new one restores
		// canMove when it ends.
		if (PushCoroutineTemp != null)
		{
			StopCoroutine(PushCoroutineTemp);
		}
		PushCoroutineTemp = PushPointCoroutine(point, str);
		StartCoroutine(PushCoroutineTemp);
	}

	private System.Collections.IEnumerator PushPointCoroutine(Vector2 point, float str)
	{
		canMove = false;
		float time = 0f;
		while (time < 0.12f)
		{
			// Velocity grows with distance from point and is reapplied every frame. Example: one
			// unit to the right of point with str 0.5 gives 0.5 units per second to the right.
			// Standing exactly on point gives none.
			rigid.velocity = str * (Vector2)(base.transform.position - new Vector3(point.x, point.y, 0f));
			time += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		canMove = true;
	}

	protected void RotateToTarget(bool rotate = true)
	{
		if (Time.timeScale == 0f || !canMove)
		{
			return;
		}
		// Players with auto-targeting pick a fresh nearest enemy before each turn.
		if (this is PlayerController && GameManager.Instance.autoTarget)
		{
			SetTarget(Vector2.zero);
		}
		if (rotate && target)
		{
			direction = (target.position - myTransform.position).normalized;
			// Snaps without easing so the local x axis points at the target; 57.29578 converts
			// radians to degrees.
			myTransform.rotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * 57.29578f, Vector3.forward);
		}
	}

	public void UpdTarget(Vector2 offset = default)
	{
		// Works as a toggle: a locked player target is released and unhighlighted. Otherwise a new
		// target is searched around the offset point.
		if (playerTarget && this is PlayerController && ((PlayerController)this).lockTarget)
		{
			if (playerTarget is Mob)
			{
				((Mob)playerTarget).UpdateTargetProperties(false, false);
			}
			if (this is PlayerController)
			{
				((PlayerController)this).lockTarget = false;
			}
			playerTarget = null;
		}
		else
		{
			SetTarget(offset);
		}
	}

	public void SetTarget(Vector2 offset)
	{
		// The scan radius is 1.3 times attackRotateRange, centred on the position shifted by
		// offset.
		colls = Physics2D.OverlapCircleAll(myTransform.position + (Vector3)offset, attackRotateRange * 1.3f, targets);
		// Squared-distance cap: candidates must lie closer than about 9.95 units. Each accepted
		// one lowers the cap to its own squared distance, so the last one kept is the nearest.
		minRange = 99f;
		target = null;
		Collider2D[] array = colls;
		foreach (Collider2D collider2D in array)
		{
			if (collider2D.GetComponent<Creature>() && collider2D.GetComponent<Creature>().lockAsTarget && collider2D.GetComponent<Creature>().faction != _creature.faction && (myTransform.position + new Vector3(offset.x, offset.y, 0f) - collider2D.transform.position).sqrMagnitude < minRange && !ObstacleToTarget(collider2D.transform.position, true))
			{
				minRange = (myTransform.position + new Vector3(offset.x, offset.y, 0f) - collider2D.transform.position).sqrMagnitude;
				target = collider2D.transform;
			}
		}
		// The old highlight is cleared before the new choice. If the same Mob is picked again, it
		// gets the highlight back below.
		if (playerTarget && playerTarget is Mob)
		{
			((Mob)playerTarget).UpdateTargetProperties(false, false);
		}
		if (target != null)
		{
			// Only the Player-tagged object stores playerTarget and highlights it, passing its
			// torch state along.
			if (CompareTag("Player"))
			{
				playerTarget = target.GetComponent<Creature>();
				if (playerTarget is Mob)
				{
					((Mob)playerTarget).UpdateTargetProperties(true, _creature.torch);
				}
			}
		}
		else if (CompareTag("Player"))
		{
			playerTarget = null;
		}
		// lockTarget follows whether a player target now exists.
		if (this is PlayerController)
		{
			((PlayerController)this).lockTarget = playerTarget != null;
		}
	}

	public void Rotate(Vector2 direction, bool nonDirection = false)
	{
		if (direction != Vector2.zero && canRotate)
		{
			// Serves as the Slerp fraction per call. With defaults, 1 * 10 * 0.05 = 0.5 turns
			// halfway each call; a value of 1 or more snaps at once.
			float num = staing * speed_rotate * 0.05f;
			// AIs whose _ai has enableRotation are not turned here.
			if (this is AIController && (this as AIController)._ai != null && (this as AIController)._ai.enableRotation)
			{
				return;
			}
			if (!(Time.timeScale == 0f || !canMove || num == 0f))
			{
				if (direction.magnitude > 1f)
				{
					direction = direction.normalized;
				}
				float num2 = Mathf.Atan2(direction.y, direction.x) * 57.29578f;
				myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.AngleAxis(num2, Vector3.forward), num);
			}
		}
	}

	public void Staing(float mod = 0f)
	{
		// Does nothing unless _creature.BoltConfirm holds.
		if (_creature.BoltConfirm)
		{
			// The default 0 stops turning in Rotate and, for an AIController, also clears
			// _ai.canMove; any positive value turns both back on.
			staing = mod;
			if (this is AIController && (this as AIController)._ai)
			{
				(this as AIController)._ai.canMove = mod > 0f;
			}
		}
	}

	private void OnDestroy()
	{
		// Refreshes SpawnedMobs first so the loop works on the current list; spawned mobs and pets
		// are destroyed along with this controller.
		UpdateSpawnedMobsList();
		if (SpawnedMobs != null && SpawnedMobs.Count > 0)
		{
			for (int num = SpawnedMobs.Count - 1; num >= 0; num--)
			{
				Object.Destroy(SpawnedMobs[num]);
			}
		}
		if (Pets != null && Pets.Count > 0)
		{
			for (int num2 = Pets.Count - 1; num2 >= 0; num2--)
			{
				Object.Destroy(Pets[num2]);
			}
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		// Objects without damageOnColliderEnter ignore contacts entirely.
		if (!damageOnColliderEnter)
		{
			return;
		}
		// Enemy creatures are knocked away from this object with strength 0.5. Otherwise a
		// visible, trap-breakable Container takes 1 damage, credited to this creature's Bolt
		// entity when it has one.
		if (collision.gameObject.GetComponent<Creature>() && collision.gameObject.GetComponent<Creature>().faction != _creature.faction)
		{
			collision.gameObject.GetComponent<Creature>().ctrl.PushMeFromPoint(myTransform.position, 0.5f);
		}
		else if (collision.gameObject.GetComponent<Container>() && !collision.gameObject.GetComponent<Container>().hide && collision.gameObject.GetComponent<Container>().canBeDestroyedByTrap)
		{
			collision.gameObject.GetComponent<Container>().SetDamage(1f, false, false, _creature.BoltEntityCreature?.entity);
		}
		// Walls and Boss-tagged objects reset the animator whichever branch above ran.
		if (collision.gameObject.CompareTag("Wall") || collision.gameObject.CompareTag("Boss"))
		{
			anim.SetTrigger("Reset");
		}
	}
}
