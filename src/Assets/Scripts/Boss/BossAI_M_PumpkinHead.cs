/*
 * Runs a multi-phase boss fight in Unity. Each physics step, FixedUpdate measures the current
 * target's distance, its signed angle from the boss's facing (-transform.up) and whether an
 * obstacle lies in between, then picks one attack or movement. The pick fires an animator trigger
 * and, when Bolt is connected, is mirrored through SendAttackEvent. Start scales level, container
 * prices and HP, then Initialize resets the hand colliders and either starts the fight at once
 * (hero) or binds the local player as target. The public arrow, spike, pumpkin and collider
 * methods are not called within this class and do the spawning and hit-box work. Most state
 * changes are gated on BoltConfirm, so only an offline game or the owning peer runs them.
 */
#pragma warning disable 0618

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Pathfinding;

using static AIController;

public class BossAI_M_PumpkinHead : BossAI
{
    /// <summary>
    /// Fight stage. _Def is the opening stage; FixedUpdate replaces it with BossType once HP drops
    /// below 65%. Attack choices branch on Killer and Hunter, while Wizard only avoids the
    /// Hunter-only moves.
    /// </summary>
    public enum Phases {
       _Def,
       Killer,
       Hunter,
       Wizard,
    }

    [Header("PumpkinHead")]
    public Phases phase;
    /// <summary>
    /// Phase that _Def turns into, and the phase a hero boss starts in directly.
    /// </summary>
    public Phases BossType = Phases.Killer;

    public CircleCollider2D rightHandCollider;
    public CircleCollider2D leftHandCollider;
    public BoxCollider2D rightHandCollider_Box;
    public BoxCollider2D leftHandCollider_Box;
    public GameObject leftKillerHand;
    public GameObject leftDefHand;

    /// <summary>
    /// Centres around which SpawnPumpkins places pumpkins, each jittered by up to 0.6 units on each
    /// axis.
    /// </summary>
    public Vector2[] pumpksPositions = new Vector2[4];

    public GameObject pumpkinPrefab;
    /// <summary>
    /// Spawned pumpkin AIs. The boss ticks them itself and drops entries that are destroyed or
    /// inactive.
    /// </summary>
    private List<AIController> pumpkins = new List<AIController>();
    /// <summary>
    /// Attempts per spawn position. SpawnPumpkins recomputes it from current HP before each use.
    /// </summary>
    private int maxPumps = 1;

    public GameObject[] Spikes;
    public GameObject particleLoop;

    public GameObject crossbowOnBack;
    public GameObject crossbowInHand;

    /// <summary>
    /// End of the current Hunter retreat/advance window. Each switch of hunterBackMove pushes it 3
    /// seconds ahead.
    /// </summary>
    private float hunterNextChangeDirection;
    /// <summary>
    /// Earliest time of the next Hunter dash-back, set 3 seconds after each dash.
    /// </summary>
    private float dushNext;
    /// <summary>
    /// True while the Hunter is backing away from its target, false while it approaches.
    /// </summary>
    private bool hunterBackMove;

    private bool showDebug;

    #region NetworkCode

    private BossNetworkCtrl_Pumpkinhead _boltEntity;
    /// <summary>
    /// Lazily fetches the network controller from this GameObject the first time it is read.
    /// </summary>
    public BossNetworkCtrl_Pumpkinhead BoltEntityBoss {
        get {
            if(_boltEntity == null) {
                _boltEntity = GetComponent<BossNetworkCtrl_Pumpkinhead>();
            }
            return _boltEntity;
        }
        set => _boltEntity = value;
    }

    /// <summary>
    /// True when no Bolt session is connected, or when this peer owns the attached boss entity. It
    /// gates every gameplay side effect in the class.
    /// </summary>
    public bool BoltConfirm {
        get {
            return !BoltNetwork.IsConnected || (BoltEntityBoss.entity.IsAttached && BoltEntityBoss.entity.IsOwner);
        }
    }
    #endregion

    /// <summary>
    /// FightStarted is cleared before base.Start(), so a non-hero boss stays idle until StartFight
    /// is called.
    /// </summary>
    void Start()
	{
		FightStarted = false;
		base.Start();
        
        if (BoltConfirm)
        {
            if (isHero)
            {
                // Hero level grows with dungeon depth and the saved level of the current
                // character. Example: curDungLvl 15 and realLvl 20 give 1 + (int)(10*0.3 + 20*0.1)
                // = 6.
                _creature.lvl = 1 + (int)((GameManager.Instance.curDungLvl - 5) * 0.3f + FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0) * 0.1f);
            }
            else
            {
                // Example: curDeep 4 and realLvl 20 give (int)(2 + 1) = 3. Each Container price
                // then rises by 15% per level, capped at 10 levels (+150%), so level 3 gives +45%.
                _creature.lvl = (int)(PlayerPrefs.GetInt("curDeep", 1) * 0.5f + FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0) * 0.05f);

                Container[] arr = FindObjectsOfType<Container>();
                if (arr.Length > 0)
                {
                    foreach (var item in arr)
                    {
                        item.price += item.price * 0.15f * Mathf.Clamp(_creature.lvl, 0, 10);
                    }
                }
            }

            // Written only when connected and owning, so other peers read the level from the
            // replicated state.
            if (BoltNetwork.IsConnected && BoltEntityBoss.entity.IsAttached && BoltEntityBoss.entity.IsOwner)
                BoltEntityBoss.state.Lvl = _creature.lvl;
        }

        Initialize();
    }

    /// <summary>
    /// HP is scaled before _creature.Init(). mob must be fetched before the non-hero branch hands
    /// it to targetPC.playerTarget.
    /// </summary>
    public void Initialize()
    {
        foreach(var hl in GetComponentsInChildren<TrapSpikesTrigger>()) {
           // Every child spike trigger gains 1 + 0.25 per level, e.g. +1.75 at level 3.
           hl.damage += 1f + 0.25f * _creature.lvl;
        }

        if (!isHero && BoltConfirm)
        {
            // Example: HP_max 1000, level 3, realLvl 20 gives 1000 + 600 + 40 = 1640. The player's
            // weapon and damage can then add more before HP_cur is filled to the new maximum.
            _creature.HP_max += (_creature.HP_max * _creature.lvl / 5f) + FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0) * 2;

            // Falls back to the object tagged Player when GameManager has no local player.
            Character pl = GameManager.Instance.Player_Mine() ?? GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
            if (pl.Weapon)
                _creature.HP_max += (pl.Weapon._damageMax * 6) + (pl.Damage * 6);
            _creature.HP_cur = _creature.HP_max;
        }
        _creature.Init();
        mob = GetComponent<Mob>();
        nextSpawn = Time.time + 15f;
        // Hand colliders start disabled, and the default left hand is shown instead of the Killer
        // one.
        DisableRightHand();
        DisableRightHand_Box();
        DisableLeftKillerHand_Go();
        // A hero boss skips the _Def stage and starts fighting at once. Otherwise the local player
        // controller is pointed at this mob and boss music begins.
        if (isHero)
        {
            anim.SetTrigger("changePhase_Killer");
            phase = BossType;
            FightStarted = true;
        }
        else
        {
            targetPC = GameManager.Instance.Player_Mine() ? GameManager.Instance.Player_Mine().ctrl as PlayerController : FindObjectOfType<PlayerController>();
            targetPC.playerTarget = mob;
            MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
        }
    }

    /// <summary>
    /// Picks at most one action per physics step through one long else-if chain. The order is:
    /// phase change, spawn or spike special, then actions that need the target within 40 degrees
    /// and a clear line (close melee, Hunter moves, ranged attacks, approach), then a close attack
    /// at any angle with a clear line, and finally pathing when something blocks the line.
    /// </summary>
    void FixedUpdate()
	{
        if (!FightStarted || !canMove || !BoltConfirm) return;


        // Pumpkins are physics-ticked only in the non-hero boss. The list is walked backwards so
        // RemoveAt does not skip the next entry.
        if (!isHero && pumpkins.Count > 0)
        {
            for (int i = pumpkins.Count - 1; i >= 0; i--)
            {
                if (pumpkins[i] && pumpkins[i].gameObject.activeInHierarchy)
                    pumpkins[i].FixedUpdateTick();
                else pumpkins.RemoveAt(i);
            }
        }

        // A boss that has itself as target is reset to no target before looking for others.
        if (_target == myTransform) _target = null;

		CheckOtherTargets();
		anim.SetBool("Move", false);
		if (!_target)
		{
			anim.SetBool("rotate", false);
			if (showDebug) Debug.Log("stop because Target is null");
			return;
		}

        float sqDist = (_target.position - transform.position).sqrMagnitude;
        // Signed angle from the boss's facing (-transform.up) to the target. 0 means dead ahead,
        // and the sign tells the side.
        float ang = Vector2.SignedAngle(_target.position - transform.position, -transform.up);
        bool obstaclePres = ObstacleToTarget(_target.position, true);

        // Target more than 35 degrees off with a clear line: rotation by the path follower is
        // turned off and the body is halted. The step goes on so RotateToTarget below can turn the
        // boss in place.
        if (Mathf.Abs(ang) > 35 && !obstaclePres)
        {
            if (showDebug) Debug.Log("stop because Angle");
            if (_ai) _ai.enableRotation = false;
            rigid.velocity = Vector2.zero;
        }
        // staing of 0 means the boss is locked in an action, so this step does nothing more.
        if (staing == 0f) {
            if (showDebug) Debug.Log("stop because Staing");
            rigid.velocity = Vector2.zero;
            return;
        }

        if (!obstaclePres) RotateToTarget();
        anim.SetBool("rotate", Mathf.Abs(ang) > 35);
        anim.SetFloat("angle", ang);

        // Triggered once, because phase leaves _Def here. The new phase gets 1.2x speed, attack
        // cooldown cut to 80%, and a 4 s attack pause and 12 s spawn pause. Wizard keeps its old
        // creatureID.
        if (!isHero && phase == Phases._Def && _creature.HP_cur < 0.65f * _creature.HP_max)
		{
			anim.SetTrigger("changePhase_Killer");
            if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("changePhase_Killer");
            phase = BossType;
            speed_mod = 1.2f;
            nextAttack = Time.time + 4f;
            nextSpawn = Time.time + 12f;
            _creature.attackCD *= 0.8f;

			switch (phase)
			{
                case Phases.Killer:
                    _creature.creatureID = "pumpkin_head_killer";
                    break;
                case Phases.Hunter:
                    _creature.creatureID = "pumpkin_head_hunter";
                    break;
			}


			return;
		}

		// Needs fewer than 3 live pumpkins, the spawn timer elapsed, and a 30% roll on that step.
		// Killer then picks spikes 80% of the time, and every other case summons pumpkins. The 20
		// s delay applies either way.
		if (!isHero && pumpkins.Count < 3 && Time.time > nextSpawn && Random.value < 0.3f)
		{
            if (phase == Phases.Killer && Random.value < 0.8f)
            {
                anim.SetTrigger("atckSpikes");
                speed_mod = 1.25f;
                if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckSpikes");
            }
            else
            {
                speed_mod = 1f;
                anim.SetTrigger("pumpkins");
                if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("pumpkins");
            }

            nextSpawn = Time.time + 20f;
		}
		else if (Mathf.Abs(ang) < 40 && !obstaclePres)
		{
			// Melee range is sqrt(2.6), about 1.6 units.
			if (sqDist < 2.6f)
			{
                if (Time.time > nextAttack)
                {
                    Staing(0f);
                    // Chained rolls. Only Killer can roll the 30% atckStr2; the rest falls to
                    // atckStr at 40%, atckKick at half of what remains, and atckShake otherwise.
                    // The cooldown is 1.5x attackCD.
                    if (phase == Phases.Killer && Random.value < 0.3f)
                    {
                        anim.SetTrigger("atckStr2");
                        if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckStr2");
                    }
                    else if (Random.value < 0.4f)
                    {
                        anim.SetTrigger("atckStr");
                        if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckStr");
                    }
                    else if (Random.value < 0.5f)
                    {
                        anim.SetTrigger("atckKick");
                        if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckKick");
                    }
                    else
                    {
                        anim.SetTrigger("atckShake");
                        if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckShake");
                    }
                    nextAttack = Time.time + _creature.attackCD * 1.5f;
                }
                else if (ang < 90 && phase == Phases.Hunter && Time.time > dushNext && !ObstacleToTarget(myTransform.position + myTransform.up * 3f, true) && !Physics2D.OverlapCircle(myTransform.position, 1.3f, obstaclesLayer))
                {
                    Staing(0f);
                    dushNext = Time.time + 3;
                    if (Random.value < 0.3f)
                    {
                        anim.SetTrigger("dushBackArch");
                        if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("dushBackArch");
                    }
                    else
                    {
                        anim.SetTrigger("dushBack");
                        if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("dushBack");
                    }
                }
                else if (phase == Phases.Hunter)
                {
                    speed_mod = 0.7f;
                    MoveTo(myTransform.position + myTransform.up);
                    anim.SetBool("Move", true);
                }
        }
		else if (phase == Phases.Hunter && sqDist < 5f && Time.time > nextAttack && !ObstacleToTarget(myTransform.position - myTransform.up * 2f, true) && Random.value < 0.1f)
		{
			Staing(0f);
			ChangeRigidType(2);
            anim.SetTrigger("atckKus");
            if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckKus");
            nextAttack = Time.time + 5f;
        }
			else if (phase == Phases.Hunter && sqDist < 10f && Time.time > nextAttack && !ObstacleToTarget(myTransform.position - myTransform.up * 2f, true) && Random.value < 0.1f)
			{
				Staing(0f);
				ChangeRigidType(2);

                anim.SetTrigger("atckFire");
                if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckFire");

                nextAttack = Time.time + 6;
			}
		else if (phase == Phases.Hunter && sqDist > 5f && Time.time > nextAttack && !ObstacleToTarget(myTransform.position + myTransform.up))
		{
			if (Random.value < 0.1f && (Mathf.Abs(ang) < 20 || Mathf.Abs(ang) > 35 && Mathf.Abs(ang) < 45))
			{
				Staing(0f);
                anim.SetTrigger("atckArchMulti");
                if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckArchMulti");
                nextAttack = Time.time + 3f;
			}
			else if (Mathf.Abs(ang) < 15)
			{
				Staing(0f);
                if (Random.value < 0.3f)
                {
                    anim.SetTrigger("atckArchPumpk");
                    if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckArchPumpk");
                }
                else
                {
                    anim.SetTrigger("atckArch");
                    if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckArch");
                }
                nextAttack = Time.time + 2f;
			}
			else
			{
				RotateToTarget();
			}
		}
		else if (_creature.HP_cur < _creature.HP_max * 0.75f && Mathf.Abs(ang) < 10f && Time.time > nextAttack && sqDist > 3f
                    && (!isHero || !obstaclePres))
		{
				// Killer uses atckDist2 40% of the time. For Hunter and Wizard that 40% roll does
				// nothing, yet nextAttack is still pushed 4 seconds.
				if (phase != Phases._Def && Random.value < 0.4f)
				{
					switch (phase)
					{
						case Phases.Hunter: case Phases.Wizard: break;
                        case Phases.Killer:
                            anim.SetTrigger("atckDist2");
                            if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckDist2");
                            speed_mod = 1.25f;
                            break;
						default: break;
					}
				}
				else if (phase != Phases.Hunter)
				{
                        anim.SetTrigger("atckDist");
                        if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckDist");

                        speed_mod = 1f;
					}

			nextAttack = Time.time + 4f;
		}
		else if (phase == Phases.Hunter)
		{
			if (sqDist < 15f && !ObstacleToTarget(myTransform.position + myTransform.up * 2) && (hunterBackMove || Time.time > hunterNextChangeDirection))
			{
					if (!hunterBackMove)
					{
						hunterBackMove = true;
						hunterNextChangeDirection = Time.time + 3;
					}
                    speed_mod = 0.7f;
                    MoveTo(myTransform.position + myTransform.up);
                    anim.SetBool("Move", true);
                    if (showDebug) Debug.DrawLine(myTransform.position, myTransform.position + myTransform.up * 2, Color.yellow);
			}
			else if (sqDist > 35f || (sqDist > 9f && (!hunterBackMove || Time.time > hunterNextChangeDirection)))
			{
				if (hunterBackMove)
				{
					hunterBackMove = false;
					hunterNextChangeDirection = Time.time + 3f;
				}
                speed_mod = 1;
                MoveMain(_target.position, sqDist);
                anim.SetBool("Move", true);
                if (showDebug) Debug.DrawLine(myTransform.position, _target.position, Color.green);
            }
			else if (!ObstacleToTarget(myTransform.position + myTransform.right * 2))
            {
                speed_mod = 0.6f;
                MoveTo(myTransform.position + myTransform.right);
                anim.SetBool("Move", true);
                if (showDebug) Debug.DrawLine(myTransform.position, myTransform.position + myTransform.right * 2, Color.red);
            }
			else if (!ObstacleToTarget(myTransform.position - myTransform.right * 2))
            {
                speed_mod = 0.6f;
                MoveTo(myTransform.position - myTransform.right);
                anim.SetBool("Move", true);
                if (showDebug) Debug.DrawLine(myTransform.position, myTransform.position - myTransform.right * 2, Color.red);
            }
			else if (isHero)
			{
				anim.SetBool("Move", true);
				MoveMain(_target.position, sqDist, true);
			}
			else
			{
				rigid.velocity = Vector2.zero;
				anim.SetBool("Move", false);
                if (showDebug) Debug.DrawLine(myTransform.position - myTransform.right, myTransform.position + myTransform.right, Color.red);
                if (showDebug) Debug.DrawLine(myTransform.position - myTransform.up, myTransform.position + myTransform.up, Color.red);
            }
		}
		else
		{
			anim.SetBool("Move", true);
			MoveMain(_target.position, sqDist, isHero && obstaclePres);
		}
	}
	else if (!obstaclePres)
	{
		// Reached when the angle is 40 degrees or more but the line is clear. Within sqrt(2) a
		// Killer rolls 30% for the spinning atck360, and everything else kicks. The 1.5 s cooldown
		// applies even when Hunter or Wizard rolls nothing.
		if (sqDist < 2f && Time.time > nextAttack)
        {
            if (phase != Phases._Def && Random.value < 0.3f)
            {
                switch (phase)
                {
                    case Phases.Hunter: case Phases.Wizard: break;
                    case Phases.Killer:
                        speed_mod = 1.25f;
                        anim.SetTrigger("atck360");
                        if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atck360");
                        break;
                    default: break;
                }
            }
            else
            {
                    speed_mod = 1f;
					anim.SetTrigger("atckKick");
                    if (BoltNetwork.IsConnected) BoltEntityBoss.SendAttackEvent("atckKick");
                }

            nextAttack = Time.time + 1.5f;
        }
        }
        else
        {
            if (showDebug) Debug.Log("try MoveMain to Target");
            anim.SetBool("Move", true);
            // Reached when an obstacle blocks the line. The last argument is then just isHero.
            MoveMain(_target.position, sqDist, obstaclePres && isHero);
        }
        UpdateAnimator();
	}

    void Update()
    {
        UpdateStatsUI();

        // Pumpkin frame ticks run on the owning or offline peer, and dead or inactive entries are
        // removed from the back of the list forward.
        if (BoltConfirm && pumpkins.Count > 0)
        {
            for (int i = pumpkins.Count - 1; i >= 0; i--)
            {
                if (pumpkins[i] && pumpkins[i].gameObject.activeInHierarchy)
                    pumpkins[i].UpdateTick();
                else pumpkins.RemoveAt(i);
            }
        }

        base.Update();
    }

    public void StartFight()
	{
		FightStarted = true;
	}

	public void SFX_Scream()
	{
		SFXController.Instance.PlaySFX(_creature.ExplosionSound, transform.position);
	}

	public void SFX_Store()
	{
		SFXController.Instance.PlaySFX(_creature.ShieldHit, transform.position);
	}

    #region ARROW
    /// <summary>
    /// Fires one arrow from the hand crossbow along its right vector. Damage is Damage * (0.5 + 0.1
    /// * level), so level 3 gives 0.8x, before attackDamageMod. It is spawned through
    /// CustomPhotonNetwork when photonArrowSpawn is set, otherwise locally.
    /// </summary>
    public void ArchEvent()
		{
			if (BoltConfirm)
        {
            float damAmount = _creature.Damage * (0.5f + 0.1f * _creature.lvl);

            Vector2 pos = crossbowInHand.transform.position;
            GameObject gArrow;
            gArrow = Controller.photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGo.name, pos, Quaternion.identity) : Instantiate(arrowGo, pos, Quaternion.identity);

            ArrowController arrow = gArrow.GetComponent<ArrowController>();
            arrow.Init(crossbowInHand.transform.right, _creature.faction, damAmount * attackDamageMod, attackStunningMod, 1, 1.0f, 1.0f, 0.0f, 1, SFXController.Instance, true, this, null);
        }
		}

		/// <summary>
		/// Spawns the knife projectile one unit in front of the boss (-up), heading the same way,
		/// with twice the damage of ArchEvent.
		/// </summary>
		public void ArchEvent_Pumpkin()
		{
			if (BoltConfirm)
        {
            float damAmount = _creature.Damage * (0.5f + 0.1f * _creature.lvl);

            Vector2 pos = myTransform.position - myTransform.up;
            GameObject gArrow;
            gArrow = Controller.photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity);

            ArrowController arrow = gArrow.GetComponent<ArrowController>();
            arrow.Init(-myTransform.up, _creature.faction, damAmount * attackDamageMod * 2.0f, attackStunningMod, 1, 1.0f, 1.0f, 0.0f, 1, SFXController.Instance, true, this, null);
        }
		}
        #endregion

        /// <summary>
        /// Turns so -up faces the target. Atan2(x, -y) gives that angle. The slerp fraction is
        /// staing * speed_rotate * 0.015, so staing 1 and speed_rotate 10 close 15% of the gap per
        /// call. It does nothing while paused, locked (staing 0), or on a non-owning peer.
        /// </summary>
        protected new void RotateToTarget()
        {
            if (Time.timeScale == 0 || staing == 0f || !BoltConfirm)
                return;

            if (_target && staing > 0f)
            {
                Vector2 targetDir2D = (_target.position - myTransform.position).normalized;
                float targetAngle = Mathf.Atan2(targetDir2D.x, -targetDir2D.y) * Mathf.Rad2Deg;
                myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.AngleAxis(targetAngle, Vector3.forward), staing * speed_rotate * 0.015f);
            }
        }

        /// <summary>
        /// The number of attempts per position grows as HP falls: 1 above 75%, 2 above 40%, 3
        /// below. Each attempt spawns with 30% chance, so four positions at 3 attempts give about
        /// 3.6 pumpkins on average. Each new pumpkin gets the boss's target. The scream plays on
        /// every peer.
        /// </summary>
        public void SpawnPumpkins()
        {
            if (BoltConfirm)
            {
                if (_creature.HP_cur > 0.75f * _creature.HP_max) maxPumps = 1;
                else if (_creature.HP_cur > 0.4f * _creature.HP_max) maxPumps = 2;
                else maxPumps = 3;

                foreach (var pos in pumpksPositions)
                {
                    for (int i = 0; i < maxPumps; i++)
                    {
                        if (Random.value < 0.3f)
                        {
                            Vector2 addPos = new Vector2(Random.Range(-0.6f, 0.6f), Random.Range(-0.6f, 0.6f));

                            pumpkins.Add(CustomPhotonNetwork.Instantiate(pumpkinPrefab, pos + addPos, Quaternion.identity).GetComponent<AIController>());
                            Destroy(Instantiate(_creature.bloodParticle, pos + addPos, Quaternion.identity), 2.0f);
                            pumpkins[pumpkins.Count - 1]._target = _target;
                        }
                    }
                }
            }

            SFXController.Instance.PlaySFX(_creature.ExplosionSound, transform.position);
        }

        public void GenerateSpikes()
        {
            if (BoltConfirm)
                StartCoroutine(GenerateSpikesCoroutine());
        }

        /// <summary>
        /// Five rounds 0.4 s apart, each placing a spike with 60% chance within ±1 unit of the
        /// target's position at that moment.
        /// </summary>
        private IEnumerator GenerateSpikesCoroutine()
        {
            for (int i = 0; i < 5; i++)
            {
                if (Random.value < 0.6f)
                {
                    Vector2 pos = _target.position;
                    pos.x += Random.Range(-1f, 1f);
                    pos.y += Random.Range(-1f, 1f);
                    InstantiateSpike(pos);
                }

                yield return new WaitForSeconds(0.4f);
            }
        }

        private void InstantiateSpike(Vector2 position)
        {
            if (BoltConfirm)
                StartCoroutine(InstantiateSpikeCoroutine(position));
        }

        /// <summary>
        /// Telegraph, then strike. A looping warning effect shows for 0.5 s if the spot is within
        /// sqrt(3) of the boss, otherwise 1 s. The boss then shakes the scene and spawns a random
        /// spike prefab at a random rotation, which lives 1 s. Networked objects are removed with
        /// Bolt's DestroyDelayed, local ones with Destroy.
        /// </summary>
        private IEnumerator InstantiateSpikeCoroutine(Vector2 position)
        {
            float sec = (position - (Vector2)transform.position).sqrMagnitude < 3f ? 0.5f : 1.0f;

            GameObject ob = CustomPhotonNetwork.Instantiate(particleLoop, position, Quaternion.identity);

            if (BoltNetwork.IsConnected)
            {
                BoltEntity bolt = ob.GetComponent<BoltEntity>();
                bolt.DestroyDelayed(sec);
            }
            else Destroy(ob, sec);

            yield return new WaitForSeconds(sec);

            ShakeScene(0.45f);
            Destroy(Instantiate(_creature.bloodParticle, position, Quaternion.identity), 1.0f);

            ob = CustomPhotonNetwork.Instantiate(Spikes[Random.Range(0, Spikes.Length)], position, Quaternion.Euler(0f, 0f, Random.Range(0, 360)));

            if (BoltNetwork.IsConnected)
            {
                BoltEntity bolt = ob.GetComponent<BoltEntity>();
                bolt.DestroyDelayed(1.0f);
            }
            else Destroy(ob, 1.0f);

            yield return new WaitForSeconds(1f);

            Destroy(Instantiate(_creature.bloodParticle, position, Quaternion.identity), 1.0f);
        }


        /// <summary>
        /// Swaps the default left hand model for the Killer one and plays the explosion sound.
        /// DisableLeftKillerHand_Go reverses the swap.
        /// </summary>
        public void EnableLeftKillerHand_Go()
	{
		leftKillerHand.SetActive(true);
		leftDefHand.SetActive(false);
		SFXController.Instance.PlaySFX(_creature.ExplosionSound, transform.position);
	}

        /// <summary>
        /// Removes the back-mounted crossbow for good. Later calls do nothing once it is gone.
        /// </summary>
        public void DisableBackCrossbowHunter_Go()
        {
            if (crossbowOnBack) Destroy(crossbowOnBack);
        }

        public void DisableLeftKillerHand_Go()
	{
		leftKillerHand.SetActive(false);
		leftDefHand.SetActive(true);
	}

		/// <summary>
		/// Turns on the circle hit colliders of both hands, the left one only if assigned.
		/// </summary>
		public void EnableRightHand()
	{
		rightHandCollider.enabled = true;
		if (leftHandCollider)
			leftHandCollider.enabled = true;
	}

	public void DisableRightHand()
	{
		rightHandCollider.enabled = false;
		if (leftHandCollider)
			leftHandCollider.enabled = false;
	}

		/// <summary>
		/// The box-collider toggles each check for an unassigned collider, so a boss without box
		/// hands can still call them.
		/// </summary>
		public void EnableRightHand_Box_L()
	{
		if (leftHandCollider_Box)
			leftHandCollider_Box.enabled = true;
	}

	public void EnableRightHand_Box()
	{
		if (rightHandCollider_Box)
			rightHandCollider_Box.enabled = true;
	}

	public void DisableRightHand_Box_L()
	{
		if (leftHandCollider_Box)
			leftHandCollider_Box.enabled = false;
	}

	public void DisableRightHand_Box()
	{
		if (rightHandCollider_Box)
			rightHandCollider_Box.enabled = false;
	}

}
