/*
 * Runs a boss enemy's fight each physics step. From the squared distance and facing angle to its
 * target, it picks one of four actions: charge, strafe, back off, or start a short- or long-range
 * attack animation. Start sets the level from saved values, and for a non-hero boss raises every
 * container's price and makes the player target this mob. FixedUpdate stays idle until
 * FightStarted is true and staing is nonzero; InitFinish sets both. The public collider methods
 * switch the blade, axe and shaft hit colliders on and off during swings.
 */
using Pathfinding;
using UnityEngine;

public class BossAI_M_Butcher : BossAI
{
    /// <summary>
    /// Only read in ChangeWeaponState, where true keeps the first axe shaft out of the bulk toggle
    /// for values ±1 to ±3.
    /// </summary>
    bool secondPhase;

    /// <summary>
    /// backMove is true while retreating. nextBackMove is set 2 seconds ahead when a retreat starts
    /// or ends, which holds the approach branch off until then.
    /// </summary>
    bool backMove;
    float nextBackMove;

    /// <summary>
    /// Starting at 10 blocks long attacks until Time.time passes 10; after each one they wait 6
    /// seconds.
    /// </summary>
    float nextLongAttack = 10f;

    float nextSideMove;
    /// <summary>
    /// Down is the "no strafe" value: the boss then only turns in place instead of sidestepping.
    /// </summary>
    GlobalDirection sideMove = GlobalDirection.Down;

    /// <summary>
    /// Shaft colliders are toggled as a group by ChangeWeaponState values 1 to 3 and cleared by
    /// negatives or 0.
    /// </summary>
    public Collider2D collShaft_blade;

    public Collider2D collShaft_axe1;

    public Collider2D collShaft_axe2;

    public Collider2D collBlade;

    public Collider2D collAxe1;

    public Collider2D collAxe2;

    [Header("Butcher")]
    public Transform legsRoot;

    bool _debug;

    void Start()
    {
        base.Start();
        if (isHero)
        {
            // Truncates toward zero. E.g. curDungLvl 15 and realLvl 20 give 1 + (int)(3 + 2) = 6.
            _creature.lvl = 1 + (int)((GameManager.Instance.curDungLvl - 5) * 0.3f + FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0) * 0.1f);
        }
        else
        {
            // Integer division, so curDeep 7 gives level 2 and values below 3 give 0.
            _creature.lvl = (int)(PlayerPrefs.GetInt("curDeep", 1) / 3);
            Container[] containers = FindObjectsOfType<Container>();
            if (containers.Length > 0)
            {
                foreach (var item in containers)
                {
                    // Adds 15% of the base price per level, capped at 10 levels. Level 2
                    // multiplies the price by 1.3, and any level of 10 or more by 2.5.
                    item.price += item.price * 0.15f * Mathf.Clamp(_creature.lvl, 0, 10);
                }
            }
        }
        _creature.Init();
        mob = GetComponent<Mob>();
        nextSpawn = Time.time + 15;
        anim.SetFloat("animSpeed", animSpeed);
        // Zero keeps FixedUpdate idle and freezes leg rotation until InitFinish sets it to 1.
        staing = 0;

        // 0 falls to the default case, which disables all six weapon colliders.
        ChangeWeaponState(0);
        if (isHero)
        {
            FightStarted = true;
        }
        else
        {
            // A non-hero boss waits for InitFinish to start fighting, but registers itself as the
            // player's target right away.
            targetPC = FindObjectOfType<PlayerController>();
            targetPC.playerTarget = mob;
            MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
        }
    }

    void FixedUpdate()
    {
        if (!FightStarted) return;
        CheckOtherTargets();

        if (_target == null)
        {
            rigid.velocity = Vector2.zero;
            anim.SetFloat("MoveSpeed", 0, 0.1f, Time.deltaTime);
            legsRoot.localRotation = Quaternion.identity;
            return;
        }

        // Thresholds below are squared. 3, 5, 7 and 24 are about 1.7, 2.2, 2.6 and 4.9 units.
        float sqrDistance = (_target.position - myTransform.position).sqrMagnitude;
        // Unsigned angle between the target direction and the facing axis (transform.right), 0 to
        // 180 degrees.
        float angle = Mathf.Abs(Vector2.SignedAngle(_target.position - myTransform.position, transform.right));

        if (staing == 0)
        {
            rigid.velocity = Vector2.zero;
            anim.SetFloat("MoveSpeed", 0, 0.1f, Time.deltaTime);
            legsRoot.localRotation = Quaternion.identity;
            return;
        }

        Vector2 movementDirection = _ai != null ? ((AIBase)_ai).velocity : Vector2.zero;

        // attacks
        if ((sqrDistance > 5 || _creature.HP_persent < 35) && sqrDistance < 24 && Time.time > nextAttack && Time.time > nextLongAttack)
        {
            // Taken when both cooldowns are over and the target is within sqr 24, and either
            // farther than sqr 5 or HP is under 35%. At HP 30% even a touching target qualifies.
            AttackFirstPhase_Long(sqrDistance, angle);
        }
        else if (sqrDistance > 3 && (sqrDistance > 7 || Time.time > nextAttack))
        {
            // Charges only when the target is within 50° ahead, and not during the first 2 seconds
            // of a retreat.
            if (angle < 50 && (!backMove || Time.time > nextBackMove))
            {
                speed_mod = 1;
                anim.SetFloat("animSpeed_move", speed_mod, 0.15f, Time.deltaTime);
                if (backMove)
                {
                    backMove = false;
                    nextBackMove = Time.time + 2;
                }
                if (_debug) Debug.DrawLine(myTransform.position, myTransform.position + myTransform.right, Color.green);
                RotateToTarget(GlobalDirection.Right);
                MoveMain(_target.position, sqrDistance);
                RotateLegs(movementDirection);
            }
            else
            {
                if (_debug)
                {
                    Debug.DrawLine(myTransform.position, myTransform.position - myTransform.up, Color.red);
                    Debug.DrawLine(myTransform.position, myTransform.position + myTransform.up, Color.red);
                }
                // Otherwise strafes at half animation speed while turning toward the target.
                speed_mod = 0.5f;
                anim.SetFloat("animSpeed_move", speed_mod, 0.15f, Time.deltaTime);
                if (Time.time > nextSideMove)
                {
                    // Picks a random side and tests a point 2 units along transform.up or -up with
                    // ObstacleToTarget. After five blocked picks it gives up with Down at full
                    // speed. Either way the choice holds for 4 seconds.
                    int iter = 0;
                    do
                    {
                        sideMove = Random.value > 0.5f ? GlobalDirection.Right : GlobalDirection.Left;
                        iter += 1;

                        if (iter > 5)
                        {
                            speed_mod = 1;
                            anim.SetFloat("animSpeed_move", speed_mod, 0.15f, Time.deltaTime);
                            sideMove = GlobalDirection.Down;
                            break;
                        }
                    }
                    while (ObstacleToTarget(myTransform.position + (sideMove == GlobalDirection.Right ? myTransform.up : -myTransform.up) * 2, true));
                    nextSideMove = Time.time + 4;
                }
                if (sideMove != GlobalDirection.Down)
                {
                    MoveMain(myTransform.position + (sideMove == GlobalDirection.Right ? myTransform.up : -myTransform.up), sqrDistance);
                    RotateLegs(movementDirection);
                }

                RotateToTarget(GlobalDirection.Right);
            }
        }
        else if (Time.time > nextAttack)
        {
            // Reached only when within sqr 3 and the attack timer is ready.
            AttackFirstPhase(sqrDistance, angle);
        }
        else
        {
            // While waiting for the attack timer up close, it backs away at 0.75 speed. The
            // retreat lasts until the approach branch clears it 2 seconds later.
            if (backMove || Time.time > nextBackMove)
            {
                speed_mod = 0.75f;
                anim.SetFloat("animSpeed_move", speed_mod, 0.15f, Time.deltaTime);
                if (!backMove)
                {
                    backMove = true;
                    nextBackMove = Time.time + 2;
                }
                if (_debug) Debug.DrawLine(myTransform.position, myTransform.position - myTransform.right, Color.yellow);
                RotateToTarget(GlobalDirection.Right);
                MoveMain(myTransform.position - myTransform.right, sqrDistance);
                // Legs face straight because this movement is a backward walk.
                legsRoot.localRotation = Quaternion.identity;
            }
            else
            {
                if (_debug)
                {
                    Debug.DrawLine(myTransform.position, myTransform.position - myTransform.up / 2, Color.red);
                    Debug.DrawLine(myTransform.position, myTransform.position + myTransform.up / 2, Color.red);
                    Debug.DrawLine(myTransform.position, myTransform.position - myTransform.right / 2, Color.red);
                    Debug.DrawLine(myTransform.position, myTransform.position + myTransform.right / 2, Color.red);
                }
            }
        }

        // Pathfinding velocity in local space, normalized: x drives the forward blend and y the
        // strafe blend.
        Vector2 relative = (Vector2)transform.InverseTransformDirection(((AIBase)_ai).velocity).normalized;
        anim.SetFloat("MoveSpeed", relative.x, 0.1f, Time.deltaTime);
        anim.SetFloat("StrafeSpeed", relative.y, 0.1f, Time.deltaTime);
    }

    void Update()
    {
        UpdateStatsUI();
        base.Update();
    }

    #region ANIM EVENTS
    public void ArchEvent_3()
    {
        // More arches at lower health: e.g. HP 80 gives 3 and HP 25 gives 7.
        if (_creature.HP_persent == 100) multiArch = 1;
        else
        if (_creature.HP_persent > 72) multiArch = 3;
        else
        if (_creature.HP_persent > 30) multiArch = 5;
        else multiArch = 7;
        ArchEvent(1);
    }
    #endregion ANIM EVENTS

    #region Attack FirstPhase
    void AttackFirstPhase(float distance, float angle)
    {
        ChangeWeaponState(0);
        legsRoot.localRotation = Quaternion.identity;
        float rnd = Random.value;
        // Out of the 35° cone it only turns. nextAttack is not set, so it retries on the next
        // step.
        if(angle < 35)
        {
            // 60% blade or kick and 40% axe. The kick needs distance under 3, so a sqr distance of
            // exactly 3 never kicks.
            if (rnd < 0.6f)
            {
                if (distance < 3 && Random.value < 0.35f)
                {
                    anim.SetTrigger("attackKick");
                }
                else
                if (Random.value < 0.3f)
                {
                    anim.SetTrigger("blade180");
                }
                else
                {
                    anim.SetTrigger("blade180_short");
                }
            }
            else
            {
                anim.SetTrigger("axeAttack");
            }

            // The 2-second cooldown is set only when an attack trigger fired.
            nextAttack = Time.time + 2;
        }
        else
        {
            RotateToTarget(GlobalDirection.Right);
        }
    }

    void AttackFirstPhase_Long(float distance, float angle)
    {
        ChangeWeaponState(0);
        legsRoot.localRotation = Quaternion.identity;
        float rnd = Random.value;
        if (angle < 45)
        {
            // The run needs sqr distance over 8 and a 35° cone. A failed roll falls through to
            // knives, then lunge (40%), then the 360 attack.
            if(distance > 8 && angle < 35 && rnd < 0.3f)
            {
                anim.SetTrigger("attackRun");
            }
            else
            if (distance > 8 && Random.value < 0.35f)
            {
                anim.SetTrigger("throwKnives");
            }
            else
            if(Random.value < 0.4f)
            {
                anim.SetTrigger("attackLunge");
            }
            else
            {
                anim.SetTrigger("attack360");
            }

            nextAttack = Time.time + 3.2f;
            // Ranged attacks block all attacks for 3.2 s and further ranged ones for 6 s.
            nextLongAttack = Time.time + 6;
        }
        else
        {
            RotateToTarget(GlobalDirection.Right);
        }
    }
    #endregion Attack FirstPhase

    public void ChangeWeaponState(int value)
    {
        // For ±1 to ±3, a positive value enables all three shafts and a negative one disables
        // them, before the switch handles the single head. E.g. 2 enables every shaft plus
        // collAxe1; -1 disables the shafts and collBlade.
        if (Mathf.Abs(value) >= 1 && Mathf.Abs(value) <= 3)
        {
            collShaft_blade.enabled = value > 0;
            if (!secondPhase)
                collShaft_axe1.enabled = value > 0;
            collShaft_axe2.enabled = value > 0;
        }

        switch (value)
        {
            case -3:
                collAxe2.enabled = false;
                collShaft_axe2.enabled = false;
                break;
            case -2:
                collAxe1.enabled = false;
                collShaft_axe1.enabled = false;
                break;
            case -1:
                collBlade.enabled = false;
                collShaft_blade.enabled = false;
                break;
            case 1:
                collBlade.enabled = true;
                break;
            case 2:
                collAxe1.enabled = true;
                break;
            case 3:
                collAxe2.enabled = true;
                break;
            // 0 and any value outside ±1 to ±3 reset all six colliders.
            default:
                collBlade.enabled = false;
                collAxe1.enabled = false;
                collAxe2.enabled = false;
                collShaft_blade.enabled = false;
                collShaft_axe1.enabled = false;
                collShaft_axe2.enabled = false;
                break;
        }
    }

    public void ChangeState_CollBlade(bool active)
    {
        collBlade.enabled = active;
    }

    public void ChangeState_CollAxe_TwoHanded(bool active)
    {
        collAxe1.enabled = active;
    }

    public void ChangeState_CollAxe(bool active)
    {
        collAxe2.enabled = active;
    }

    public void InitFinish()
    {
        FightStarted = true;
        // Nonzero staing lets FixedUpdate move and lets RotateLegs turn.
        staing = 1;
        CheckOtherTargets();
    }

    public void RotateLegs(Vector2 movementDirection)
    {
        // Legs point opposite the movement vector, with the angle measured from the -y axis via
        // Atan2(x, -y).
        Vector2 dir = (-movementDirection).normalized;
        float angle = Mathf.Atan2(dir.x, -dir.y) * Mathf.Rad2Deg;

        // The step scales with staing, so staing 0 leaves the legs unrotated.
        legsRoot.rotation = Quaternion.Slerp(legsRoot.rotation,
            Quaternion.AngleAxis(angle, Vector3.forward), staing * speed_rotate * 0.005f);
    }
}
