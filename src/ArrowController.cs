/*
 * Drives a 2D projectile from launch to removal. Init stores damage, crit, stun and target
 * counters, then calls InitRPC, which sets the velocity to the direction times 12 times speedMod
 * and turns the object to face it. OnTriggerEnter2D sends each hit to the wall, creature or
 * container handler, or to a destroyable wall or ActivateOnAttack. The handlers lower maxTargets
 * and maxNeighbours, may damage every enemy within explRadius, and may relaunch through Init
 * toward the nearest enemy at 80% damage or back toward par, which FixedUpdate steers home.
 * DestroyDelay ends the projectile through Bolt when an attached entity exists, otherwise through
 * Object.Destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArrowController : MonoBehaviour
{
	/// <summary>
	/// Layers counted as walls; OnTriggerEnter2D tests them with a bit mask built from the
	/// collider's layer.
	/// </summary>
	public LayerMask obstacles;

	public float addPushOnHit;

	/// <summary>
	/// When set, each hit handler damages every enemy creature within explRadius that has a clear
	/// line to the arrow.
	/// </summary>
	public bool explOnDestr;

	public RangeTrigger findTargetTrigger;

	public GameObject explParticles;

	public GameObject wallParticles;

	/// <summary>
	/// Chain mode: after a hit the arrow relaunches toward the nearest enemy inside explRadius
	/// while maxNeighbours stays above zero.
	/// </summary>
	public bool findNeighbours;

	public Debuff debuff;

	public Debuff[] randomDebuffArray;

	/// <summary>
	/// A percentage compared with Random.value after dividing by 100, so 25 gives a one-in-four
	/// chance; debuff and randomDebuffArray each get their own roll.
	/// </summary>
	[Range(0f, 100f)]
	public float debuffChance;

	private float explRadius;

	public bool useDoubleDamage;

	/// <summary>
	/// When useDoubleDamage is set, mobs of this class take 1.5 times damage from a direct hit and
	/// 0.75 instead of 0.5 times from splash.
	/// </summary>
	public Mob.MobClassess doubleDamage;

	[Header("For manual input")]
	public c.Factions parent;

	public bool returnToFather;

	[SerializeField]
	public float dmg;

	[SerializeField]
	private float ignoreDefencePersent;

	/// <summary>
	/// Last heading; after retargeting in FixedUpdate it holds the raw offset to the target, not a
	/// unit vector.
	/// </summary>
	public Vector2 dir;

	private bool strAttack;

	public float speedMod = 1f;

	/// <summary>
	/// Hits left; each handled hit lowers it, and while it stays above zero the damage falls to
	/// 80%.
	/// </summary>
	private int maxTargets = 1;

	private int maxNeighbours = 1;

	private float stunMod = 1f;

	private float criticalChance = 1f;

	private float criticalMod = 1f;

	/// <summary>
	/// Init appends to this list rather than replacing it, and chained calls pass no effects, so
	/// the list survives relaunches.
	/// </summary>
	private List<ItemEffectWeapon> effects = new List<ItemEffectWeapon>();

	[Header("AUDIO")]
	public AudioClip StartSound;

	public AudioClip[] StartSoundAlt;

	public AudioClip HitSound;

	public AudioClip[] HitSoundAlt;

	public AudioClip HitWallSound;

	public AudioClip[] HitWallSoundAlt;

	public AudioClip HitContainterSound;

	public AudioClip[] HitContainterSoundAlt;

	private UnityEngine.Object source;

	private Transform par;

	private Rigidbody2D rigid;

	public BoltEntity BoltEntity;

	public bool inited;

	private bool once;

	private void Awake()
	{
		// Prefers an entity on this object and falls back to the parent's; rigid is cached here
		// because InitRPC uses it.
		if (base.GetComponent<BoltEntity>())
		{
			BoltEntity = base.GetComponent<BoltEntity>();
		}
		else if (base.transform.parent && base.transform.parent.GetComponent<BoltEntity>())
		{
			BoltEntity = base.transform.parent.GetComponent<BoltEntity>();
		}
		rigid = GetComponent<Rigidbody2D>();
	}

	private void Update()
	{
		// While connected with an entity that is not yet attached, the velocity is reset every
		// frame to one third of a unit per second along +x.
		if (BoltNetwork.IsConnected && BoltEntity && !BoltEntity.IsAttached)
		{
			GetComponent<Rigidbody2D>().velocity = Vector2.right / 3f;
		}
	}

	public void Init(Vector2 direction, c.Factions parent, float dmg, float stunMod = 1f, int maxTargets = 1, float criticalChance = 1f, float criticalMod = 1f, float explRadius = 0f, int maxNeighbours = 1, SFXController sfx = null, bool strAttack = false, UnityEngine.Object source = null, List<ItemEffectWeapon> effects = null)
	{
		if (source != null)
		{
			this.source = source;
		}
		// For chain arrows that return, maxNeighbours 0 is what the handlers pass when finishing,
		// so the given direction, often zero, is replaced by the offset to par scaled to length
		// 1.5, giving speed 18 at speedMod 1. source must be a Transform or MonoBehaviour here.
		if (findNeighbours && maxNeighbours == 0 && returnToFather)
		{
			if (source is Transform)
			{
				par = (Transform)source;
			}
			else
			{
				par = ((MonoBehaviour)source).transform;
			}
			direction = (par.position - base.transform.position).normalized * 1.5f;
		}
		if (GameManager.Instance.isConnected)
		{
			InitRPC(direction, parent);
		}
		else
		{
			InitRPC(direction, parent);
		}
		this.dmg = dmg;
		dir = direction;
		this.stunMod = stunMod;
		this.maxTargets = maxTargets;
		this.maxNeighbours = maxNeighbours;
		this.criticalChance = criticalChance;
		this.criticalMod = criticalMod;
		this.explRadius = explRadius;
		this.strAttack = strAttack;
		if (effects != null && effects.Count > 0)
		{
			this.effects.AddRange(effects.ToArray());
		}
		if (base.GetComponentInChildren<RangeTrigger>())
		{
			base.GetComponentInChildren<RangeTrigger>().faction = parent;
		}
		inited = true;
	}

	public void InitRPC(Vector2 direction, c.Factions parent)
	{
		if (SFXController.Instance)
		{
			if (StartSoundAlt.Length != 0 && UnityEngine.Random.value < 0.5f)
			{
				SFXController.Instance.PlaySFX(StartSoundAlt[UnityEngine.Random.Range(0, StartSoundAlt.Length)], base.transform.position);
			}
			else
			{
				SFXController.Instance.PlaySFX(StartSound, base.transform.position);
			}
		}
		rigid.velocity = direction * 12f * speedMod;
		// Atan2 gives radians and 57.29578 converts them to degrees, so direction (0, 1) yields 90
		// and the object's +x axis points along travel.
		float z = Mathf.Atan2(direction.y, direction.x) * 57.29578f;
		base.transform.rotation = Quaternion.AngleAxis(z, Vector3.forward);
		this.parent = parent;
	}

	private void FixedUpdate()
	{
		// dir is not normalized here, so speed grows with distance: a target 2 units away gives 2
		// × 12 × 1.3 = 31.2.
		if (findTargetTrigger != null && findTargetTrigger.targetsList.Count > 0 && findTargetTrigger.targetsList[0] != null && !once)
		{
			once = true;
			speedMod *= 1.3f;
			dir = findTargetTrigger.targetsList[0].ctrl.myTransform.position - base.transform.position;
			try
			{
				speedMod = Mathf.Clamp(speedMod, -100f, 100f);
				rigid.velocity = dir * 12f * speedMod;
			}
			catch (Exception arg)
			{
				Debug.LogError(arg);
			}
			float z = Mathf.Atan2(dir.y, dir.x) * 57.29578f;
			base.transform.rotation = Quaternion.AngleAxis(z, Vector3.forward);
		}
		if (returnToFather && par)
		{
			// 0.45 as a squared distance is about 0.67 units; on arrival the Controller on par
			// receives ShieldThrowGet and the arrow is hidden, then removed after 30 seconds.
			if ((par.transform.position - base.transform.position).sqrMagnitude < 0.45f)
			{
				par.GetComponent<Controller>().ShieldThrowGet();
				if (base.gameObject)
				{
					DestroyDelay(30f);
					base.gameObject.SetActive(false);
					if (BoltNetwork.IsConnected && GetComponent<ArrowPhotonController>())
					{
						GetComponent<ArrowPhotonController>().ChangeEnableState(false);
					}
				}
			}
			else
			{
				// Otherwise the arrow is steered straight at par at 12 units per second on each
				// physics step.
				rigid.velocity = (par.transform.position - base.transform.position).normalized * 12f;
			}
		}
	}

	public void EnterWallRPC()
	{
		if (SFXController.Instance)
		{
			if (HitWallSoundAlt.Length != 0 && UnityEngine.Random.value < 0.5f)
			{
				SFXController.Instance.PlaySFX(HitWallSoundAlt[UnityEngine.Random.Range(0, HitWallSoundAlt.Length)], base.transform.position);
			}
			else
			{
				SFXController.Instance.PlaySFX(HitWallSound);
			}
		}
		if (wallParticles && SettingsManager.Instance.vid_otherEffects.isOn)
		{
			UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(wallParticles, base.transform.position, base.transform.rotation), 1f);
		}
		// Both counters drop before the scan; area damage uses the full dmg, and the nearest-enemy
		// search starts at squared distance 99, so only enemies within about 9.95 units qualify.
		if (explOnDestr || findNeighbours)
		{
			Collider2D[] array = Physics2D.OverlapCircleAll(base.transform.position, explRadius);
			float num = 99f;
			Transform transform = null;
			maxTargets--;
			maxNeighbours--;
			Collider2D[] array2 = array;
			foreach (Collider2D collider2D in array2)
			{
				if (collider2D.GetComponent<Creature>() != null && collider2D.GetComponent<Creature>().faction != parent && !collider2D.GetComponent<Controller>().ObstacleToTarget(base.transform.position))
				{
					if (explOnDestr)
					{
						collider2D.GetComponent<Creature>().SetDamage(dmg);
					}
					else if (findNeighbours && (collider2D.transform.position - base.transform.position).sqrMagnitude < num)
					{
						transform = collider2D.transform;
						num = (collider2D.transform.position - base.transform.position).sqrMagnitude;
					}
				}
			}
			// && binds tighter than ||, so this reads (target found and hits left) or
			// returnToFather; the relaunch deals 80% damage, so 10 becomes 8, and when no target
			// was found the direction is zero and both counters become 0.
			if (transform != null && maxTargets > 0 || returnToFather)
			{
				Init((transform != null && maxTargets > 0) ? ((transform.position - base.transform.position).normalized * 3f) : Vector3.zero, parent, dmg * 0.8f, stunMod, transform ? maxTargets : 0, criticalChance, criticalMod, explRadius, transform ? maxNeighbours : 0, null, strAttack, source);
				return;
			}
			DestroyDelay(0f);
			return;
		}
		// A plain arrow stops simulating and loses its collider so it stays stuck in place, then
		// is removed after 6 seconds.
		rigid.simulated = false;
		UnityEngine.Object.Destroy(base.GetComponent<Collider2D>());
		DestroyDelay(6f);
	}

	private void DestroyDelay(float delay)
	{
		// An attached network entity is destroyed through Bolt, at once for a delay of 0 or less;
		// delays above 0.2 also call DetachBoltTransform after 0.15 seconds. Offline,
		// Object.Destroy handles any delay.
		if (BoltNetwork.IsConnected && BoltEntity && BoltEntity.IsAttached)
		{
			if (delay > 0f)
			{
				BoltEntity.DestroyDelayed(delay);
			}
			else
			{
				BoltNetwork.Destroy(this.BoltEntity ?? base.GetComponent<BoltEntity>() ?? base.transform.GetComponent<BoltEntity>());
			}
			if (delay > 0.2f)
			{
				Invoke("DetachBoltTransform", 0.15f);
			}
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject, delay);
		}
	}

	public void DetachBoltTransform()
	{
		if (base.gameObject != null && BoltEntity.IsAttached)
		{
			GetComponent<ArrowPhotonController>().state.SetTransforms(GetComponent<ArrowPhotonController>().state.ArrowTransform, null);
		}
	}

	public void EnterCreatureRPC(GameObject coll)
	{
		Creature component = coll.GetComponent<Creature>();
		// Allies and immortal creatures are ignored entirely: no sound, damage or counter change.
		if (component.faction == parent || component.Immortal)
		{
			return;
		}
		if (SFXController.Instance)
		{
			if (HitSoundAlt.Length != 0 && UnityEngine.Random.value < 0.5f)
			{
				SFXController.Instance.PlaySFX(HitSoundAlt[UnityEngine.Random.Range(0, HitSoundAlt.Length)], base.transform.position);
			}
			else
			{
				SFXController.Instance.PlaySFX(HitSound);
			}
		}
		// Written before SetDamage so this hit uses the arrow's stun modifier.
		component.stunningMod = stunMod;
		if (useDoubleDamage && component is Mob && doubleDamage == ((Mob)component).mobClass)
		{
			component.SetDamage(dmg * 1.5f, criticalChance * criticalMod, false, source, true, false, this, effects);
		}
		else
		{
			component.SetDamage(dmg, criticalChance * criticalMod, false, source, strAttack, false, this, effects);
		}
		if (addPushOnHit > 0f)
		{
			component.ctrl.PushMeFromPoint(base.transform.position, addPushOnHit);
		}
		if (debuff && UnityEngine.Random.value < debuffChance / 100f)
		{
			component.AddEffect(debuff);
		}
		if (randomDebuffArray != null && randomDebuffArray.Length > 0 && UnityEngine.Random.value < debuffChance / 100f)
		{
			component.AddEffect((randomDebuffArray.Length == 1) ? randomDebuffArray[0] : randomDebuffArray[UnityEngine.Random.Range(0, randomDebuffArray.Length)]);
		}
		maxTargets--;
		maxNeighbours--;
		if (explOnDestr || findNeighbours)
		{
			// Chain exhausted: the arrow returns or is destroyed, yet the splash scan below still
			// runs.
			if (findNeighbours && maxNeighbours <= 0)
			{
				if (returnToFather)
				{
					Init(Vector3.zero, parent, dmg * 0.8f, stunMod, 0, criticalChance, criticalMod, explRadius, 0, null, strAttack, source);
				}
				else
				{
					DestroyDelay(0f);
				}
			}
			// Splash skips the creature just hit and uses a crit value of 1 without effects;
			// damage is 0.5 times dmg, or 0.75 for the bonus mob class.
			Collider2D[] array = Physics2D.OverlapCircleAll(base.transform.position, explRadius);
			float num = 99f;
			Transform transform = null;
			Collider2D[] array2 = array;
			foreach (Collider2D collider2D in array2)
			{
				if (collider2D.GetComponent<Creature>() != null && collider2D.GetComponent<Creature>().faction != parent && collider2D != coll.GetComponent<Collider2D>() && !collider2D.GetComponent<Controller>().ObstacleToTarget(base.transform.position))
				{
					if (explOnDestr)
					{
						if (useDoubleDamage && collider2D.GetComponent<Mob>() != null && doubleDamage == ((Mob)collider2D.GetComponent<Creature>()).mobClass)
						{
							collider2D.GetComponent<Creature>().SetDamage(dmg * 0.75f, 1f, false, source, false, false, this);
						}
						else
						{
							collider2D.GetComponent<Creature>().SetDamage(dmg * 0.5f, 1f, false, source, false, false, this);
						}
					}
					else if (findNeighbours && (collider2D.transform.position - base.transform.position).sqrMagnitude < num)
					{
						transform = collider2D.transform;
						num = (collider2D.transform.position - base.transform.position).sqrMagnitude;
					}
				}
			}
			if (findNeighbours && transform != null && maxNeighbours > 0)
			{
				Init((transform.position - base.transform.position).normalized, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, null, strAttack, source);
			}
			else if (maxTargets <= 0 || (findNeighbours && maxNeighbours <= 0) || (findNeighbours && transform == null))
			{
				// Out of hits, out of hops or no neighbour found: the arrow returns to par or is
				// removed at once.
				if (returnToFather)
				{
					Init(Vector3.zero, parent, dmg * 0.8f, stunMod, 0, criticalChance, criticalMod, explRadius, 0, null, strAttack, source);
				}
				else
				{
					DestroyDelay(0f);
				}
			}
		}
		else if (maxTargets <= 0)
		{
			// A plain arrow out of hits sticks to the creature's first child for 10 seconds after
			// its body and collider go, unless a BossAI with NotGetArrows is hit, in which case it
			// is removed at once.
			if (returnToFather)
			{
				Init(Vector3.zero, parent, dmg * 0.8f, stunMod, 0, criticalChance, criticalMod, explRadius, 0, null, strAttack, source);
			}
			else if (coll.GetComponent<BossAI>() == null || !coll.GetComponent<BossAI>().NotGetArrows)
			{
				UnityEngine.Object.Destroy(GetComponent<Rigidbody2D>(), 0.003f);
				UnityEngine.Object.Destroy(GetComponent<Collider2D>(), 0.003f);
				base.transform.SetParent(coll.transform.GetChild(0));
				DestroyDelay(10f);
			}
			else
			{
				DestroyDelay(0f);
			}
		}
		// Piercing falloff: damage 10 becomes 8, then 6.4 on the hit after.
		if (maxTargets > 0)
		{
			dmg *= 0.8f;
		}
	}

	public void EnterContainerRPC(int viewID)
	{
		EnterContainerRPC(base.gameObject);
	}

	public void EnterContainerRPC(GameObject coll)
	{
		if (SFXController.Instance)
		{
			if (HitContainterSoundAlt.Length != 0 && UnityEngine.Random.value < 0.5f)
			{
				SFXController.Instance.PlaySFX(HitContainterSoundAlt[UnityEngine.Random.Range(0, HitContainterSoundAlt.Length)], base.transform.position);
			}
			else
			{
				SFXController.Instance.PlaySFX(HitContainterSound);
			}
		}
		coll.GetComponent<Container>().SetDamage(1f, false, Creature.WeaponEffects_Contains(effects, WeaponEffects.destroyContainers), BoltEntity);
		maxTargets--;
		maxNeighbours--;
		if (explOnDestr || findNeighbours)
		{
			Collider2D[] array = Physics2D.OverlapCircleAll(base.transform.position, explRadius);
			float num = 99f;
			Transform transform = null;
			Collider2D[] array2 = array;
			foreach (Collider2D collider2D in array2)
			{
				if (collider2D != coll && collider2D.GetComponent<Creature>() != null && collider2D.GetComponent<Creature>().faction != parent && !collider2D.GetComponent<Controller>().ObstacleToTarget(base.transform.position))
				{
					if (explOnDestr)
					{
						collider2D.GetComponent<Creature>().SetDamage(dmg);
					}
					else if (findNeighbours && (collider2D.transform.position - base.transform.position).sqrMagnitude < num)
					{
						transform = collider2D.transform;
						num = (collider2D.transform.position - base.transform.position).sqrMagnitude;
					}
				}
			}
			if (transform != null && maxNeighbours > 0)
			{
				Init((transform.position - base.transform.position).normalized * 1.5f, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, null, strAttack, source);
			}
			else if (returnToFather)
			{
				Init(Vector3.zero, parent, dmg * 0.8f, stunMod, transform ? maxTargets : 0, criticalChance, criticalMod, explRadius, transform ? maxNeighbours : 0, null, strAttack, source);
			}
			else
			{
				DestroyDelay(0f);
			}
		}
		else
		{
			// Without splash or chain the arrow sticks into the container for 10 seconds, and is
			// parented to it only when offline.
			if (coll.transform != null)
			{
				rigid.simulated = false;
				UnityEngine.Object.Destroy(GetComponent<Collider2D>());
				if (!BoltNetwork.IsConnected)
				{
					base.transform.SetParent(coll.transform);
				}
				DestroyDelay(10f);
				return;
			}
			DestroyDelay(0f);
		}
	}

	protected void OnTriggerEnter2D(Collider2D coll)
	{
		// Until Init runs only wall particles spawn; afterwards the checks run in order, so a
		// destroyable wall is handled before the obstacle layer test and never reaches
		// EnterWallRPC.
		if (!inited)
		{
			if (((1 << coll.gameObject.layer) & (int)obstacles) != 0 && wallParticles && SettingsManager.Instance.vid_otherEffects.isOn)
			{
				UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(wallParticles, base.transform.position, base.transform.rotation), 1f);
			}
		}
		else if (coll.TryGetComponent<DestroyableWall>(out DestroyableWall component))
		{
			// Deals 1.5 for a strong attack, else 0.75, from the shooter's position when source is
			// a Controller; the arrow is parented to the wall.
			component.SetDamage(strAttack ? 1.5f : 0.75f, (source is Controller) ? ((Controller)source).transform.position : Vector3.zero);
			base.transform.SetParent(coll.transform);
		}
		else if (((1 << coll.gameObject.layer) & (int)obstacles) != 0)
		{
			EnterWallRPC();
		}
		else if (coll.GetComponent<Creature>() != null)
		{
			EnterCreatureRPC(coll.gameObject);
		}
		else if (coll.GetComponent<Container>() != null && source is Controller && ((!coll.GetComponent<Container>().canBarricadeArch || (coll.transform.position - ((Controller)source).transform.position).sqrMagnitude > 1f) && (!coll.GetComponent<Container>().canAntiBarricadeArch || (coll.transform.position - ((Controller)source).transform.position).sqrMagnitude < 1f)))
		{
			// Only hits from a Controller count; barricade-arch containers react only when the
			// shooter is more than 1 unit away, anti-barricade ones only within 1 unit.
			EnterContainerRPC(coll.gameObject);
		}
		else if (coll.GetComponent<ActivateOnAttack>() && source && source is Controller)
		{
			coll.GetComponent<ActivateOnAttack>().SetDamage(((Controller)source)._creature);
		}
	}

	private void OnDestroy()
	{
		// Returning arrows leave no explosion particles.
		if (explParticles && !returnToFather)
		{
			UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(explParticles, base.transform.position, base.transform.rotation), 1f);
		}
	}
}
