/*
 * Drives a sword-wielding boss that chases its target. FixedUpdate chooses attacks by squared
 * distance, facing angle, cooldown timers and whether the path is obstructed. The animation events
 * MultiArch, ThrowSword, GetSwordFromWall and FireSwords carry out the effects. While
 * throwedSwordTemp exists, the boss walks back to the sword instead of attacking, until
 * GetSwordFromWall destroys it. FireSwords toggles a burning-blade mode: it sets attackDamageMod
 * to 1.5, updates every child damage zone, and starts a 15-second timer that gates the next
 * toggle.
 */
using UnityEngine;
using Pathfinding;

public class BossAI_H_SkeletonGiant : BossAI
{
    [Space]
    public Transform realSwordTransform;
    public GameObject throwSwordPrefab;
    private GameObject throwedSwordTemp;

    [Space]
    public SpriteRenderer bladeL;
    public SpriteRenderer bladeR;
    public Material defaultMat;
    public Material fireMat;
    private bool fireSwords;
    private float fireSwordsTimer;

    [Space]
    public GameObject defaultArrowPrefab;
    public GameObject fireArrowPrefab;
    private TrapSpikesTrigger[] damageZones;
    #region Standart UnityMethods
    private void Start()
    {
        base.Start();

        _creature.lvl = 1 + (int)((GameManager.Instance.curDungLvl - 5) * 0.3f + (FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0)) * 0.1f);
        _creature.Init();

        damageZones = GetComponentsInChildren<TrapSpikesTrigger>();
        foreach (TrapSpikesTrigger dz in damageZones)
            dz.damage = _creature.Damage;

        mob = GetComponent<Mob>();

        anim.SetFloat("animSpeed", animSpeed);
        staing = 1;

        isHero = true;
        FightStarted = true;

        bladeL.sharedMaterial = defaultMat;
        bladeR.sharedMaterial = defaultMat;

        bladeL.color = Color.white;
        bladeR.color = Color.white;

        bladeL.transform.GetChild(0).gameObject.SetActive(false);
        bladeR.transform.GetChild(0).gameObject.SetActive(false);
    }
    float angle;
    private void FixedUpdate()
    {
        CheckOtherTargets();
        // With no target, staing at 0 or canMove false, the body stops and the blend values ease
        // toward 0.
        if (!HasTarget() || staing == 0f || !canMove)
        {
            rigid.velocity = Vector2.zero;
            anim.SetFloat("MoveSpeed", 0f, 0.1f, Time.deltaTime);
            anim.SetFloat("StrafeSpeed", 0f, 0.1f, Time.deltaTime);

            return;
        }

        float sqrMagnitudeToTarg = (_target.position - myTransform.position).sqrMagnitude;
        Vector3 dirToTarg = _target.position - myTransform.position;
        angle = Mathf.Abs(Vector2.SignedAngle(dirToTarg, transform.right));

        if (Time.time > obstDestTimer && ObstacleDestroyed())
        {
            anim.SetTrigger("AttackFast2");
            return;
        }
        bool obst = ObstacleToTarget(_target.position);
        if (throwedSwordTemp != null)
        {
            // Distance and angle now refer to the sword. Beyond 2 units (squared 4) the boss walks
            // to it at speed_mod 1.5. Nearer, it turns toward the sword until within 10 degrees,
            // then triggers GetSword.
            sqrMagnitudeToTarg = (throwedSwordTemp.transform.position - myTransform.position).sqrMagnitude;
            angle = Mathf.Abs(Vector2.SignedAngle(throwedSwordTemp.transform.position - myTransform.position, transform.right));

            speed_mod = 1.5f;

            if (sqrMagnitudeToTarg > 4f)
                MoveMain(throwedSwordTemp.transform.position, sqrMagnitudeToTarg, obst);
            else
            {
                if (angle > 10f)
                {
                    Vector2 direction = (throwedSwordTemp.transform.position - myTransform.position).normalized;

                    float angle2 = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                    myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.AngleAxis(angle2, Vector3.forward), staing * speed_rotate * 0.015f);
                }

                else
                    anim.SetTrigger("GetSword");
            }
        }
        else
        {
            speed_mod = fireSwords ? 1.35f : 1f;

            if (!obst)
                RotateToTarget(GlobalDirection.Right);

            // && binds tighter than ||. Outside fire mode this needs HP under 60 percent and a 5
            // percent roll per tick. In fire mode it always passes, so FireSwords runs again,
            // switching the mode off, once the 15-second timer ends; that timer also delays
            // re-entering the mode.
            if (!fireSwords && _creature.HP_cur < _creature.HP_max * 0.6f && Random.value < 0.05f || fireSwords)
            {
                if (Time.time > fireSwordsTimer)
                {
                    anim.SetTrigger("FireSwords");
                    return;
                }
            }
            //attack
            if (sqrMagnitudeToTarg > 5f)
            {
                // Past about 2.24 units: lunge under squared 12 (about 3.46 units), ranged over
                // squared 15 (about 3.87 units). Between 12 and 15 only spikes, for a target
                // behind (over 110 degrees) within squared 7, or a chase remain.
                if (!obst && angle < 30f && Time.time > nextAttack && sqrMagnitudeToTarg < 12f)
                {
                    nextAttack = Time.time + 3f;

                    anim.SetTrigger("AttackLunge");
                }
                else if (!obst && angle < 30f && Time.time > nextAttack && sqrMagnitudeToTarg > 15f)
                {
                    nextAttack = Time.time + 4f;

                    // Throwing needs fire mode off and an angle under 15 degrees, then wins 30
                    // percent of the time; otherwise it fires arrows.
                    if (!fireSwords && angle < 15f && Random.value < 0.3f)
                        anim.SetTrigger("AttackThrow");
                    else
                        anim.SetTrigger("AttackArch");
                }
                else if (!obst && !fireSwords && angle > 110f && Time.time > nextAgr && sqrMagnitudeToTarg < 7f)
                {
                    nextAgr = Time.time + 7f;

                    anim.SetTrigger("AttackSpikes");
                }
                else
                    MoveMain(_target.position, sqrMagnitudeToTarg, obst);
            }
            else
            {
                // Close and unobstructed, but not facing or off cooldown: the fallback MoveMain
                // point lies on the opposite side at twice the target's distance, so the boss
                // backs away.
                if (!obst)
                {
                    if (angle < 40f && Time.time > nextAttack)
                    {
                        nextAttack = Time.time + 3f;

                        float rnd = Random.value;
                        if (rnd < 0.33f)
                            anim.SetTrigger("AttackScissors");
                        else if (rnd < 0.64f)
                            anim.SetTrigger("AttackFast1");
                        else
                            anim.SetTrigger("AttackFast2");
                    }
                    else if (!fireSwords && angle > 110f && Time.time > nextAgr)
                    {
                        nextAgr = Time.time + 7f;

                        anim.SetTrigger("AttackSpikes");
                    }
                    else
                        MoveMain(transform.position - dirToTarg * 2f, sqrMagnitudeToTarg, obst);
                }
                else
                    MoveMain(_target.position, sqrMagnitudeToTarg, obst);
            }
        }
        // Velocity is turned into the local frame and normalized, so MoveSpeed is the forward
        // share and StrafeSpeed the sideways share, each between -1 and 1.
        Vector2 animDir = transform.InverseTransformDirection(_ai.velocity).normalized;
        anim.SetFloat("MoveSpeed", animDir.x, 0.1f, Time.deltaTime);
        anim.SetFloat("StrafeSpeed", animDir.y, 0.1f, Time.deltaTime);
    }

    private void Update()
    {
        UpdateStatsUI();
        base.Update();
    }
    #endregion

    #region AnimationEvents
    /// <summary>
    /// Fires five arrows below 70 percent HP and three otherwise, using the fire or plain prefab by
    /// the current mode.
    /// </summary>
    public void MultiArch()
    {
        multiArch = (_creature.HP_cur < _creature.HP_max * 0.7f) ? 5 : 3;
        arrowGo = fireSwords ? fireArrowPrefab : defaultArrowPrefab;
        ArchEvent(1f);
    }

    public void ThrowSword()
    {
        // Spawned one unit ahead along the facing. Damage is cast to int before multiplying, so
        // 7.8 gives 7 * 5 = 35. Setting throwedSwordTemp and hiding the real sword puts
        // FixedUpdate into retrieval.
        throwedSwordTemp = Instantiate(throwSwordPrefab, transform.position + transform.right, realSwordTransform.rotation);
        throwedSwordTemp.GetComponent<ArrowForTrap>().InitDontRotate(transform.right);
        throwedSwordTemp.GetComponent<ArrowForTrap>().damage = (int)_creature.Damage * 5;
        realSwordTransform.gameObject.SetActive(false);
    }

    public void GetSwordFromWall()
    {
        Destroy(throwedSwordTemp);
        realSwordTransform.gameObject.SetActive(true);
    }

    public void FireSwords()
    {
        fireSwords = !fireSwords;
        bladeL.sharedMaterial = fireSwords ? fireMat : defaultMat;
        bladeR.sharedMaterial = fireSwords ? fireMat : defaultMat;

        bladeL.color = fireSwords ? new Color(1f, 0.5f, 0.5f, 1f) : Color.white;
        bladeR.color = fireSwords ? new Color(1f, 0.5f, 0.5f, 1f) : Color.white;

        bladeL.transform.GetChild(0).gameObject.SetActive(fireSwords);
        bladeR.transform.GetChild(0).gameObject.SetActive(fireSwords);

        fireSwordsTimer = Time.time + 15f;

        if (fireSwords)
            attackDamageMod = 1.5f;
        else
            attackDamageMod = 1f;

        foreach (TrapSpikesTrigger dz in damageZones)
            dz.damage = _creature.Damage * attackDamageMod;

        // Entering fire mode with the target within 35 degrees of the facing fires an immediate
        // burst of five fire arrows.
        if (fireSwords && HasTarget() && Mathf.Abs(Vector2.SignedAngle(_target.position - myTransform.position, transform.right)) < 35f)
        {
            multiArch = 5;
            arrowGo = fireArrowPrefab;
            ArchEvent(1f);
        }
    }
    #endregion
}
