/*
 * Runs a spear-and-axe boss. When allies are near, FixedUpdate buffs them at most every 12
 * seconds. It throws a spear or axe at distant targets; close in, it strikes or moves to random
 * points near the target. The spear throw runs as a chain: ThrowSpear spawns the spear and shows a
 * chain line that Update keeps stretched to it. WaitWhileSpearFoundTarget waits out the flight,
 * GetThrowedSpearCoroutine drags the spear back, and ResetThrowSpear restores the held spear. The
 * animator value throwState moves 0, 1, 2 along the chain, and tempCoroutine holds the running
 * coroutine, each start stopping the previous one.
 */
using UnityEngine;
using Pathfinding;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class BossAI_H_ZombieGuardian : BossAI
{
    public Transform realSpearTransform;
    public GameObject throwSpearPrefab;
    private GameObject throwedSpear;

    public GameObject throwAxePrefab;
    public Transform realAxeTransform;

    private float nextChangeTargetPosition;
    private Vector3 tempTargetPosition;

    public LineRenderer chain;
    private bool chained;

    private IEnumerator tempCoroutine;
    #region Standart UnityMethods
    private void Start()
    {
        base.Start();

        _creature.lvl = 1 + (int)((GameManager.Instance.curDungLvl - 5) * 0.3f + (FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0)) * 0.1f);
        _creature.Init();

        TrapSpikesTrigger[] damageZones = GetComponentsInChildren<TrapSpikesTrigger>();
        foreach (TrapSpikesTrigger dz in damageZones)
            dz.damage = _creature.Damage;

        mob = GetComponent<Mob>();

        anim.SetFloat("animSpeed", animSpeed);
        staing = 1;

        isHero = true;
        FightStarted = true;

        chain.gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        CheckOtherTargets();
        if (!HasTarget() || staing == 0f)
        {
            rigid.velocity = Vector2.zero;
            anim.SetFloat("MoveSpeed", 0f, 0.1f, Time.deltaTime);
            anim.SetFloat("StrafeSpeed", 0f, 0.1f, Time.deltaTime);

            return;
        }
        float sqrMagnitudeToTarg = (_target.position - myTransform.position).sqrMagnitude;

        float angle = Mathf.Abs(Vector2.SignedAngle(_target.position - myTransform.position, transform.right));
        //rotate body to target
        if (canMove)
            RotateToTarget(GlobalDirection.Right);

        // spawnTimeOffset serves as the buff cooldown. HasFriends also fills friendsColls, which
        // BuffFriends later uses.
        if (Time.time > spawnTimeOffset && HasFriends())
        {
            anim.SetTrigger("FriendsBuff");
            spawnTimeOffset = Time.time + 12f;
            return;
        }

        if (Time.time > obstDestTimer && ObstacleDestroyed())
        {
            anim.SetTrigger("AttackRange");
            return;
        }

        // The distance branch below runs only when no repositioning point is active. While
        // nextChangeTargetPosition is in the future, the close-range branch keeps control even
        // when the target is far.
        bool obst = ObstacleToTarget(_target.position);
        //attack
        if (sqrMagnitudeToTarg > 5f && Time.time > nextChangeTargetPosition)
        {
            if (!obst && Time.time > nextAttack && angle < 30f)
            {
                nextAttack = Time.time + 4f;
                if (Random.value < 0.4f)
                {
                    anim.SetTrigger("AttackThrowSpear");
                    return;
                }
                anim.SetTrigger("AttackThrowAxe");
                return;
            }
            else
                MoveMain(_target.position, sqrMagnitudeToTarg, obst);
        }
        else
        {
            if (!obst && sqrMagnitudeToTarg < 3f && Time.time > nextAttack && angle < 60f)
            {
                // Lunge is possible only at squared distance 2 to 3 and under 20 degrees, where it
                // wins half the time. The rest splits evenly, so at most 50/25/25 percent for
                // Lunge, Range and Range2.
                if (sqrMagnitudeToTarg > 2f && angle < 20f && Random.value < 0.5f)
                    anim.SetTrigger("AttackLunge");
                else if (Random.value < 0.5f)
                    anim.SetTrigger("AttackRange");
                else
                    anim.SetTrigger("AttackRange2");

                if (SFXController.Instance)
                {
                    if (_creature.HitSound.Length > 0) SFXController.Instance.PlaySFX(_creature.HitSound[Random.Range(0, _creature.HitSound.Length)], SFXController.Instance.transform.position);
                }

                nextAttack = Time.time + 4.5f;
            }
            else if (Time.time > nextChangeTargetPosition || (tempTargetPosition - myTransform.position).sqrMagnitude < 0.2f)
            {
                // Samples a point within plus or minus 2 units of the target and retries up to 20
                // times while ObstacleToTarget reports it blocked. If every try is blocked, the
                // last sample is kept. The point holds for 1.5 seconds.
                int tries = 0;
                do
                {
                    tempTargetPosition = _target.position + new Vector3(Random.Range(-2f, 2f), Random.Range(-2f, 2f));
                } while (ObstacleToTarget(tempTargetPosition) && ++tries < 20);

                nextChangeTargetPosition = Time.time + 1.5f;
            }

            if (Time.time < nextChangeTargetPosition)
            {
                float sqrMagnitudeToTemp = (tempTargetPosition - myTransform.position).sqrMagnitude;
                MoveMain(tempTargetPosition, sqrMagnitudeToTemp, obst);

                // Within about 1.41 units the timer is moved into the past. On the next tick the
                // boss picks a new point, or returns to the distance branch if the target is far.
                if (sqrMagnitudeToTemp < 2f)
                    nextChangeTargetPosition = Time.time - 1f;
            }
        }

        Vector2 animDir = transform.InverseTransformDirection(_ai.velocity).normalized;
        anim.SetFloat("MoveSpeed", animDir.x, 0.1f, Time.deltaTime);
        anim.SetFloat("StrafeSpeed", animDir.y, 0.1f, Time.deltaTime);
    }

    private void Update()
    {
        UpdateStatsUI();
        base.Update();

        if (chained)
        {
            chain.SetPosition(0, chain.transform.position);
            chain.SetPosition(1, throwedSpear.transform.position);
        }
    }
    #endregion

    public void ThrowSpear()
    {
        anim.SetInteger("throwState", 0);

        throwedSpear = Instantiate(throwSpearPrefab, realSpearTransform.position, realSpearTransform.rotation);
        throwedSpear.GetComponent<ArrowForTrap>().InitDontRotate(_target);
        // Damage is cast to int, then multiplied by 10, so 4.5 gives 40. The spear is initialised
        // with _target, not a direction.
        throwedSpear.GetComponent<ArrowForTrap>().damage = (int)_creature.Damage * 10;
        realSpearTransform.gameObject.SetActive(false);

        chain.gameObject.SetActive(true);
        chain.SetPosition(0, chain.transform.position);
        chain.SetPosition(1, throwedSpear.transform.position - throwedSpear.transform.up);
        chained = true;

        if (tempCoroutine != null) StopCoroutine(tempCoroutine);
        tempCoroutine = WaitWhileSpearFoundTarget();
        StartCoroutine(tempCoroutine);
    }

    IEnumerator WaitWhileSpearFoundTarget()
    {
        float time = Time.time;
        // Polls every physics step for up to 5 seconds, until the spear is destroyed or no longer
        // has a Rigidbody2D. A spear still more than 2 units from the hand adds a 0.5-second pause
        // before the pull.
        while (Time.time - time < 5f && throwedSpear != null && throwedSpear.GetComponent<Rigidbody2D>())
        {
            Debug.Log("waiting");
            yield return new WaitForFixedUpdate();
        }

        if ((realSpearTransform.position - throwedSpear.transform.position).sqrMagnitude > 4f)
            yield return new WaitForSeconds(0.5f);
        anim.SetInteger("throwState", 1);
        GetThrowedSpear();
    }

    public void GetThrowedSpear()
    {
        if (tempCoroutine != null) StopCoroutine(tempCoroutine);
        tempCoroutine = GetThrowedSpearCoroutine();
        StartCoroutine(tempCoroutine);
    }

    IEnumerator GetThrowedSpearCoroutine()
    {
        float frames = 40;
        // Pulls the spear's parent when it has one, so the object it is attached to moves with it.
        Transform targetTransform = throwedSpear.transform.parent != null ? throwedSpear.transform.parent : throwedSpear.transform;

        while ((realSpearTransform.position - targetTransform.position).sqrMagnitude > 4f)
        {
            // t = frames/40 starts at 1 (no move) and drops 1/40 per frame, so a 10-unit gap goes
            // 10, 9.75, about 9.26 and so on. At the latest, when t reaches 0 the object sits on
            // the hand; the loop ends within 2 units.
            targetTransform.position = Vector2.Lerp(realSpearTransform.position, targetTransform.position, frames / 40);
            yield return new WaitForEndOfFrame();
            frames--;
        }
        anim.SetInteger("throwState", 2);
    }

    public void ResetThrowSpear()
    {
        anim.SetInteger("throwState", 0);
        realSpearTransform.gameObject.SetActive(true);
        chain.gameObject.SetActive(false);
        chained = false;

        // A spear with a parent triggers a follow-up AttackRange 0.15 s later, with the 3-second
        // cooldown set at once.
        if (throwedSpear.transform.parent != null)
        {
            if (tempCoroutine != null) StopCoroutine(tempCoroutine);
            tempCoroutine = AttackCoroutine();
            StartCoroutine(tempCoroutine);
        }

        Destroy(throwedSpear);
    }

    IEnumerator AttackCoroutine()
    {
        nextAttack = Time.time + 3f;
        yield return new WaitForSeconds(0.15f);
        anim.SetTrigger("AttackRange");
    }

    public void ThrowAxe()
    {
        GameObject axeTemp = Instantiate(throwAxePrefab, realAxeTransform.position, realAxeTransform.rotation);
        axeTemp.GetComponent<ArrowForTrap>().InitDontRotate(transform.right);
        axeTemp.GetComponent<ArrowForTrap>().damage = (int)_creature.Damage * 5;
    }

    List<Collider2D> friendsColls = new List<Collider2D>();
    public bool HasFriends()
    {
        // Keeps colliders within 6 units on the targets mask that are active, carry a Creature
        // other than this one, share its faction and are not behind an obstacle. The loop runs
        // backward so RemoveAt skips nothing.
        friendsColls = Physics2D.OverlapCircleAll(transform.position, 6f, (int)targets).ToList();

        for (int i = friendsColls.Count - 1; i >= 0; i--)
        {
            Creature c;

            if (friendsColls[i] == null || !friendsColls[i].gameObject.activeInHierarchy || !friendsColls[i].TryGetComponent(out c) || c == _creature || c.faction != _creature.faction || ObstacleToTarget(friendsColls[i].transform.position))
            {
                friendsColls.RemoveAt(i);
            }
        }

        return friendsColls.Count > 0;
    }

    public void BuffFriends()
    {
        // One buff index is drawn for all allies. Random.Range with ints excludes the upper bound,
        // and a single buff stays at index 0.
        int randomBuff = 0;
        if (MagicBuffsList.Count > 1)
            randomBuff = Random.Range(0, MagicBuffsList.Count);

        if (friendsColls.Count > 0)
        {
            foreach (Collider2D col in friendsColls)
            {
                if (col != null && col.gameObject.activeInHierarchy)
                {
                    col.GetComponent<Creature>().AddEffect(MagicBuffsList[randomBuff], true, false);

                    // Each buffed ally is also pointed at this boss's current target.
                    col.GetComponent<AIController>()._target = _target;
                }
            }
        }
    }
}
