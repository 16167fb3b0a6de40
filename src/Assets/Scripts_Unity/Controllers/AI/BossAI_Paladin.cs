/*
 * Runs a two-phase paladin boss fight. Start waits for the local player, scales container prices
 * by the saved boss level and regenerates HP until the fight begins. The fight begins through
 * InitBoss, or from FixedUpdate when the boss takes damage first. FixedUpdate then picks each
 * physics step between moving, blocking, hammer and arch skills, melee attacks, a one-time switch
 * to the second phase below 45% HP, and a rock phase. In the rock phase the boss walks to
 * rockPosition, freezes, and RockCoroutine petrifies enemies in a growing circle before restoring
 * normal control.
 */
using System.Collections;
using UnityEngine;

public class BossAI_Paladin : BossAI
{
    // OBJECTS
    public GameObject HummerChild, SecondHandLeft, SecondHandRight, HummerGo, Particles2;
    public UO_Door doorEnter, doorExit;
    // Skill1
    bool hummerSkill;
    /// <summary>
    /// Shared cooldown: the hammer skill, HummerSkillEvent and the second-phase Attack360 all read
    /// or push this time.
    /// </summary>
    float nextSkill;
    bool block;
    float blockNext;
    // Skill2 stoneRain
    bool secondPhase;
    public GameObject RockParticles, RockParticlesBack;
    public Debuff RockDebuff;
    public Vector2 rockPosition;
    /// <summary>
    /// rockPhaseStart is set when the rock phase is chosen and the boss walks to rockPosition;
    /// rockPhase is set on arrival. RockCoroutine clears both.
    /// </summary>
    bool rockPhase, rockPhaseStart;
    public float rockMainCD = 20f;
    public float rockTime = 5f;
    public float rockCD = 0.05f;
    public float rockRange = 2f;
    /// <summary>
    /// Starts at 0, so the first rock phase is gated only by HP and the random roll.
    /// </summary>
    float rockTimer;
    // SFX
    [Header("Paladin SFXs")]
    public AudioClip SFX_Scream;
    public AudioClip[] SFX_Abyss;
    public AudioClip[] SFX_StoneCrashes;
    // others
    public TriggerEvent triggerEvent;
    /// <summary>
    /// Current petrification radius, grown by RockCoroutine and also read by OnDrawGizmos and
    /// SecondPhaseEvent.
    /// </summary>
    float range;
    IEnumerator Start()
    {
        // Health bar stays hidden until InitBossCoroutine shows it.
        hp1.transform.parent.gameObject.SetActive(false);
        _creature.lvl = FileBasedPrefs.GetInt("PaladinBoss", 0);
        while (!GameManager.Instance || !GameManager.Instance.Player_Mine())
        {
            yield return new WaitForFixedUpdate();
        }

        // HP is refilled only after the wait, so the saved level is already applied when Init
        // runs.
        _creature.HP_cur = _creature.HP_max;
        Container[] containers = FindObjectsOfType<Container>();
        if (containers.Length > 0)
        {
            foreach (Container c in containers)
            {
                // Each level adds 15% of the price, capped at level 10; e.g. lvl 4 turns 100 into
                // 100 + 100 * 0.15 * 4 = 160, and the most is 2.5x.
                c.price += c.price * 0.15f * Mathf.Clamp(_creature.lvl, 0, 10);
            }
        }
        _creature.Init();
        // Regeneration before the fight heals chip damage; InitBossCoroutine sets it to 0.
        _creature.HP_reg = 30;
        CameraController.Instance.useBossArenaOffset = false;
        CameraController.Instance.transform.position = GameManager.Instance.GetComponentInChildren<GenerationManager>().customCharacterPosition;
        // Second-phase hands are invisible until SecondPhaseEvent turns them white.
        SecondHandLeft.GetComponent<SpriteRenderer>().color = Color.clear;
        SecondHandRight.GetComponent<SpriteRenderer>().color = Color.clear;

        anim.SetFloat("animSpeed", animSpeed);
    }

    public void InitBoss()
    {
        Debug.Log("BOSS: InitBoss");
        StartCoroutine(InitBossCoroutine());
    }

    IEnumerator InitBossCoroutine()
    {
        // Code before the first yield runs at once inside StartCoroutine, so FightStarted is
        // already true when InitBoss returns and the damage check in FixedUpdate cannot start the
        // fight twice.
        _creature.HP_reg = 0;
        CameraController.Instance.useBossArenaOffset = true;
        MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
        anim.SetTrigger("Init");
        SecondHandLeft.GetComponent<SpriteRenderer>().color = Color.clear;
        SecondHandRight.GetComponent<SpriteRenderer>().color = Color.clear;
        StartCoroutine(CameraClampCoroutine());
        anim.SetFloat("animSpeed", animSpeed);
        // The entry door is used only while its Opened object is active.
        if (doorEnter.Opened.activeInHierarchy)
        {
            doorEnter.OnUse();
        }
        doorEnter.needKey = true;
        doorExit.needKey = true;
        hp1.transform.parent.gameObject.SetActive(true);
        targetPC = GameManager.Instance.Player_Mine().ctrl as PlayerController;
        mob = GetComponent<Mob>();
        targetPC.playerTarget = mob;
        ActivateSpawners(false);
        // Staing(0) here and Staing(1) after the 1 s and 0.5 s waits frame the intro message.
        targetPC.Staing(0);
        targetPC.SetSpawnedMobsPositions(false);
        FightStarted = true;
        UpdateStatsUI();
        yield return new WaitForSeconds(1f);
        // The localization key prefix depends on whether this creature is a mini-boss, followed by
        // its creatureID.
        GameManager.Instance.ShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue((_creature.mobPriority == Mob.MobPriority.miniBoss ? "mobMiniBoss_" : "mobName_") + mob.creatureID) + "\n", GameManager.Instance.ShowFloorNameSound);
        Camera.main.GetComponent<CameraController>().controled = true;
        yield return new WaitForSeconds(0.5f);
        targetPC.Staing(1);
        _target = targetPC.transform;
    }

    IEnumerator CameraClampCoroutine()
    {
        // Raises the camera's lower bound by 10 units per second until it passes 8.8; from 0 that
        // takes about 0.88 s. X is forced to 0.
        while (CameraController.Instance.minPosition.y < (8.8f))
        {
            CameraController.Instance.minPosition = new Vector2(0f, CameraController.Instance.minPosition.y + 10f * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }

    void FixedUpdate()
    {
        // Damage taken before the fight starts also starts it: the trigger is disabled and the
        // player is moved 5.5 units below the boss.
        if (_creature.initialed && !FightStarted && _creature.HP_cur < _creature.HP_max)
        {
            Debug.Log("BOSS: InitByDamage (hpCur: " + _creature.HP_cur + ", hpMax: " + _creature.HP_max + ")");
            triggerEvent.gameObject.SetActive(false);
            GameManager.Instance.Player_Mine().transform.position = transform.position - 5.5f * Vector3.up;
            InitBoss();
            return;
        }

        // While rockPhase is set, RockCoroutine owns the boss and this update does nothing.
        if (!FightStarted || rockPhase) return;
        oncePerUpdateMove = true;
        oncePerUpdateAI = true;
        CheckOtherTargets();
        float sqrDist = (_target.position - transform.position).sqrMagnitude;
        // Angle in degrees (0–180) between the boss's facing (transform.right) and the target.
        float angle = Vector2.Angle(_target.position - transform.position, transform.right);

        // rock phase
        if (rockPhaseStart)
        {
            // While approaching the rock spot, distance is measured to rockPosition, and the phase
            // starts once within 1 unit (sqrDist < 1).
            sqrDist = (rockPosition - (Vector2)transform.position).sqrMagnitude;
            speed_mod = 1.2f;
            MoveMain(rockPosition, sqrDist, true);
            if (sqrDist < 1f)
            {
                StartRockPhase();
            }
            return;
        }

        if (staing == 0) rigid.velocity = Vector2.zero;

        // Happens once: only the trigger is set here, and SecondPhaseEvent applies the actual stat
        // changes.
        if (!secondPhase && _creature.HP_cur < _creature.HP_max * 0.45f)
        {
            anim.SetTrigger("SecondPhase");
            secondPhase = true;
            return;
        }
        // Below 60% HP with the cooldown over, the 5% roll gives on average one start per 20
        // physics steps.
        if (!rockPhase && Time.time > rockTimer && _creature.HP_cur < _creature.HP_max * 0.6f && Random.value < 0.05f)
        {
            rockPhaseStart = true;
            return;
        }
        anim.SetBool("Block", block);
        // Approach branch: target farther than about 1.73 units (sqrDist 3), or a 20% roll while
        // facing it within 45°.
        if ((sqrDist > 3f || (Random.value < 0.2f && angle < 45f)) && staing > 0)
        {
            if (ObstacleToTarget(_target.position))
            {
                MoveMain(_target.position, sqrDist);
            }
            else if (sqrDist > 5f && angle < 15f && Random.value < 0.25f)
            {
                if (Random.value < 0.1f && Time.time > nextSkill && !HummerGo.activeInHierarchy)
                    UseHummerSkill();
                else if (Random.value < 0.03f && Time.time > archNext)
                    ShieldArch();
            }
            else
            {
                // Block toggling exists only in the first phase; blocking slows movement to 0.8
                // and is paced by shieldCD.
                if (!secondPhase && Random.value < 0.1f && Time.time > blockNext)
                {
                    block = !block;
                    if (block) speed_mod = 0.8f;
                    else speed_mod = 1;
                    anim.SetBool("Block", block);
                    blockNext = Time.time + shieldCD;
                }
                else
                {
                    //FRONT
                    if (sqrDist > 0.6f) MoveMain(_target.position, sqrDist);
                    else MoveMain(transform.position - transform.right, sqrDist, false);
                }
            }
        }
        else
        {
            // In the second phase, a target more than 40° off its facing can trigger the spin
            // attack, which also pushes back the hammer cooldown.
            if (secondPhase && angle > 40 && Random.value < 0.2f && Time.time > nextSkill && staing > 0)
            {
                anim.SetTrigger("Attack360");
                nextSkill = Time.time + 6f;
            }
            else if (sqrDist < 2.4f && Time.time > nextAttack && staing > 0 && angle < 30f)// next attack
            {
                // Second phase: 50% for a second-phase move, split 75/25, so AttackStr2 is 37.5%
                // and AttackHunt2 12.5% of these attacks.
                if (secondPhase && Random.value < 0.5f)// strike2 or jumpHalber2
                {
                    if (Random.value < 0.75f) anim.SetTrigger("AttackStr2");
                    else anim.SetTrigger("AttackHunt2");
                }
                else if (angle < 15f && Random.value < 0.3f)// JumpHalberd
                {
                    anim.SetTrigger("AttackHunt");
                }
                else if (Random.value < 0.75f)// melee
                {
                    Attack(0);
                }
                else// strike
                {
                    Attack(3);
                }
                // The second phase halves the attack cooldown; e.g. attackCD 2 gives 1 s between
                // attacks.
                nextAttack = Time.time + (secondPhase ? _creature.attackCD * 0.5f : _creature.attackCD);
            }
            else if (sqrDist > 0.6f)
            {
                MoveMain(_target.position, sqrDist);
            }
            else
            {
                MoveMain(transform.position - transform.right, sqrDist, false);
            }
        }
        UpdateAnimator();
    }

    void Update()
    {
        if (!HasTarget() || !_target.gameObject.activeInHierarchy) return;
        UpdateStatsUI();
        // Rotation is suppressed while approaching or standing in the rock phase so the boss keeps
        // its pose.
        if (!rockPhaseStart && !rockPhase)
        {
            Rotate(_target.position - transform.position);
        }
        base.Update();
    }

    void StartRockPhase()
    {
        rockPhase = true;
        staing = 0;
        rigid.velocity = Vector2.zero;
        // Freezes position as well as rotation so nothing can push the boss during the rock phase;
        // RockCoroutine restores rotation-only.
        rigid.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY;
        anim.SetBool("rockPhase", true);
    }

    public void RockEvent()
    {
        InstParticles(0);
        StartCoroutine(RockCoroutine());
    }

    IEnumerator RockCoroutine()
    {
        RockParticles.SetActive(true);
        int defArmor = _creature.Armor;
        // +80 armor for the phase; the saved value is written back at the end, overwriting any
        // armor change made meanwhile.
        _creature.Armor += 80;
        float time = Time.time + rockTime;
        range = rockRange;
        bool inst = false;
        while(Time.time < time)
        {
            // Grows per loop pass, not per second, clamped to [rockRange, 6.5]; with
            // fixedDeltaTime 0.02 each pass adds 0.05, so from 2 it reaches 6.5 after 90 passes.
            range += Time.fixedDeltaTime * 2.5f;
            range = Mathf.Clamp(range, rockRange, 6.5f);
            foreach (Collider2D coll in Physics2D.OverlapCircleAll(transform.position, range, (int)targets))
            {
                // Every pass re-applies petrification to each creature of another faction inside
                // the current radius.
                if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction)
                {
                    coll.GetComponent<Creature>().AddPetrification(RockDebuff);
                }
            }
            // The back particles are spawned once, in the last 0.4 s of the phase.
            if (!inst && time - Time.time < 0.4f && RockParticlesBack != null)
            {
                Destroy(Instantiate(RockParticlesBack, transform.position, Quaternion.identity), 5f);
                inst = true;
            }
            yield return new WaitForSeconds(rockCD);
        }
        // The next rock phase cannot start until rockMainCD seconds after this one ends.
        rockTimer = Time.time + rockMainCD;
        rockPhaseStart = false;
        rockPhase = false;
        anim.SetBool("rockPhase", false);
        RockParticles.SetActive(false);
        rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
        _creature.Armor = defArmor;
        speed_mod = 1f;
    }

    void OnDrawGizmos()
    {
        if (rockPhase) Gizmos.DrawWireSphere(transform.position, range);
    }

    public void InstParticles(int i)
    {
        // i == 0 spawns at the boss, any other value one unit ahead; shake is 0.4 for i = 0 and
        // 0.3 for i = 1.
        Destroy(Instantiate(Particles2, (i == 0) ? transform.position : transform.position + transform.right, Random.rotation), 2f);
        CameraController.Instance.Shake(0.4f - i * 0.1f, 0.4f - i * 0.1f);
        SFXController.Instance.PlaySFX(SFX_StoneCrashes[Random.Range(0, SFX_StoneCrashes.Length)], transform.position);
    }

    public void SecondPhaseEvent()
    {
        // Three poison splashes use the current range field as their spread value.
        for (int i = 0; i < 3; i++)
            BloodManager.Instance.SpawnBlood(BloodManager.BloodType.poison, myTransform.position, range);
        SecondHandLeft.GetComponent<SpriteRenderer>().color = Color.white;
        SecondHandRight.GetComponent<SpriteRenderer>().color = Color.white;
        // Second-phase changes are permanent: poison blood, 15% faster animation, larger scale, no
        // block, faster movement, and an immediate spin hit.
        _creature.mobClass = Mob.MobClassess.mutant;
        _creature.bloodType = BloodManager.BloodType.poison;
        animSpeed *= 1.15f;
        anim.SetFloat("animSpeed", animSpeed);
        speed_rotate = 3f;
        transform.localScale = Vector3.one * 1.6f;
        block = false;
        speed_mod = 1.3f;
        anim.SetBool("Block", block);
        blockNext = Time.time + 99f;
        Attack360Event();
    }

    void UseHummerSkill()
    {
        // Short cooldown set when the skill starts; HummerSkillEvent later resets it to
        // useSkillCD.
        nextSkill = Time.time + 5f;
        anim.SetTrigger("Hummer");
        block = false;
        speed_mod = 1;
        anim.SetBool("Block", block);
    }

    void ShieldArch()
    {
        archNext = Time.time + _creature.attackCD * 2;
        // More arches as HP falls: above 88% gives 3, above 15% gives 5, else 7.
        if (_creature.HP_cur > _creature.HP_max * 0.88f)
        {
            multiArch = 3;
        }
        else if (_creature.HP_cur > _creature.HP_max * 0.15f)
        {
            multiArch = 5;
        }
        else
        {
            multiArch = 7;
        }
        anim.SetTrigger("Arch");
    }

    /// <summary>
    /// Alternates on each call: the first call throws (HummerGo takes the held hammer's pose and
    /// the child hides), and the next call returns it to the hand.
    /// </summary>
    public void HummerSkillEvent()
    {
        if (hummerSkill)
        {
            HummerChild.SetActive(true);
            HummerGo.SetActive(false);
        }
        else
        {
            HummerGo.SetActive(true);
            HummerGo.transform.position = HummerChild.transform.position;
            HummerGo.transform.rotation = HummerChild.transform.rotation;
            // In the second phase the thrown hammer follows and its timeToActive grows by one on
            // each throw.
            if (secondPhase) HummerGo.GetComponent<PaladinHummer>().timeToActive++;
            HummerGo.GetComponent<PaladinHummer>().follow = secondPhase;
            HummerChild.SetActive(false);
        }
        nextSkill = Time.time + useSkillCD;
        hummerSkill = !hummerSkill;
    }

    public void Attack360Event()
    {
        SFXController.Instance.PlaySFX(SFX_Abyss[Random.Range(0,SFX_Abyss.Length)], transform.position);
        // Radius 1.8 spin hit: enemies of another faction take SetDamage(2, 1), and containers
        // take 1.
        Collider2D[] attackColliders = Physics2D.OverlapCircleAll(transform.position, 1.8f, (int)targets);
        foreach (Collider2D coll in attackColliders)
        {
            if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction)
            {
                coll.GetComponent<Creature>().SetDamage(2f,1f);
            }
            else if(coll.GetComponent<Container>())
            {
                coll.GetComponent<Container>().SetDamage(1f);
            }
        }
    }

    //SFX
    public void PlaySFX_Scream()
    {
        SFXController.Instance.PlaySFX(SFX_Scream, transform.position);
    }
}
