/*
 * Runs a boss fight for a ghost mob on top of BossAI. Start is a coroutine that scales the boss's
 * health and container prices, plays a short camera intro and then sets FightStarted. Until
 * FightStarted is set, Update and FixedUpdate return at once. FixedUpdate either attacks in range
 * or, on a timer, triggers one of three animations; InstanceExpl, ExplEffect and UseSkill are
 * public and re-arm the shared circleOrbsTime timer or apply the effects. Orbs live under
 * circleParent, which follows the boss each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BossAI_Ghost : BossAI
{
    [Header("Custom")]
    public Transform circleParent;
    public GameObject circleOrb;
    /// <summary>
    /// Time.time after which FixedUpdate may trigger the next skill animation; set by Start,
    /// FixedUpdate, InstanceExpl and UseSkill.
    /// </summary>
    private float circleOrbsTime;
    public float circleOrbsTimeActive = 8f;
    public float circleOrbsTimeNext = 15f;

    public enum skills
    { createCircleOrbs }
    private skills currentSkill;
    private IEnumerator Start()
    {
        _creature = GetComponent<Mob>();
        mob = (Mob)(object)_creature;
        _creature.lvl = FileBasedPrefs.GetInt("GhostBoss");
        // Health grows by half per boss level plus three per character level: with HP_max 100, lvl
        // 2 and realLvl 5 the result is 100 + 100 + 15 = 215.
        _creature.HP_max += (_creature.HP_max * _creature.lvl / 2f) + (FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar")) * 3);
        yield return new WaitForSeconds(0.05f);
        // After a 0.05 s wait, six times the player's weapon maximum damage and six times their
        // Damage are added when a weapon is equipped.
        if (GameManager.Instance.Player_Mine().Weapon)
            _creature.HP_max += (GameManager.Instance.Player_Mine().Weapon._damageMax * 6) + (GameManager.Instance.Player_Mine().Damage * 6);
        // Current health is filled only after all scaling, so the fight starts at full health.
        _creature.HP_cur = _creature.HP_max;

        Container[] allCont = FindObjectsOfType<Container>();
        if (allCont.Length != 0)
            foreach (var item in allCont)
                item.price += (item.price * 0.15f * Mathf.Clamp(_creature.lvl, 0, 10));

        // Clears orbs left under circleParent, iterating from the last child down.
        if (circleParent.childCount > 0)
            for (int i = (circleParent.childCount - 1); i >= 0; i--)
                Destroy(circleParent.GetChild(i).gameObject);

        _creature.Init();
        targetPC = (PlayerController)(object)GameManager.Instance.Player_Mine().ctrl;
        mob = GetComponent<Mob>();
        targetPC.playerTarget = mob;
        ActivateSpawners(false);
        CameraController.Instance.controled = false;
        // The camera is released from control and placed two units below the boss for the intro.
        CameraController.Instance.transform.position = transform.position - new Vector3(0, 2);
        targetPC.Staing();
        UpdateStatsUI();

        // The intro lasts 1.6 s, then camera control returns; 0.2 s later the player is released
        // and the fight begins.
        yield return new WaitForSeconds(1.6f);
        CameraController.Instance.controled = true;
        yield return new WaitForSeconds(0.2f);
        targetPC.Staing(1);
        FightStarted = true;
        _target = targetPC.transform;

        archNext = Time.time + 1;
        // The first skill roll can happen ten seconds after the fight starts.
        circleOrbsTime = Time.time + 10;
    }

    void Update()
    {
        if (!FightStarted) return;

        UpdateStatsUI();

        // Orbs are children of circleParent, so moving it keeps them around the boss.
        circleParent.position = transform.position;

        if (_creature.HP_cur <= 0)
            OnDeath();

        if (_target)
            Rotate(_target.position - transform.position);

        base.Update();
    }
    void FixedUpdate()
    {
        if (!FightStarted) return;
        // These flags are set again at every physics step.
        oncePerUpdateMove = true;
        oncePerUpdateAI = true;

        CheckOtherTargets();

        // Attacks only when the target is within attackDistance plus half of attackRange and the
        // cooldown has passed; otherwise the boss uses skills and approaches.
        if (Vector2.Distance(transform.position, _target.position) > (_creature.attackDistance + (_creature.attackRange / 2)) || Time.time < nextAttack)
        {
            if (Time.time > circleOrbsTime)
            {
                // Roughly 20% Skill, 60% Arch, 20% Expl.
                var ra = UnityEngine.Random.value;
                if (ra > 0.8f)
                    anim.SetTrigger("Skill");
                else if (ra > 0.2f)
                {
                    // Arch count rises as health drops and with level: 3 or 5 below level 4, 5 or
                    // 7 from level 4.
                    if (_creature.lvl < 4)
                    {
                        if (_creature.HP_cur > (0.6f * _creature.HP_max))
                            multiArch = 3;
                        else
                            multiArch = 5;
                    }
                    else
                    {
                        if (_creature.HP_cur > (0.5f * _creature.HP_max))
                            multiArch = 5;
                        else
                            multiArch = 7;
                    }

                    anim.SetTrigger("Arch");
                }
                else
                    anim.SetTrigger("Expl");

                // A short retry delay, 3 s with the default circleOrbsTimeNext of 15.
                circleOrbsTime = Time.time + (circleOrbsTimeNext * 0.2f);
            }
            // Stops closing in within two units.
            if (Vector2.Distance(transform.position, _target.position) > 2f)
            {
                Move((_target.position - transform.position).normalized);
            }
        }
        else
        {
            Attack();
            nextAttack = Time.time + _creature.attackCD;
        }
    }
    public void InstanceExpl()
    {
        // Re-arms the timer at 0.6 to 1.4 times circleOrbsTimeNext, 9 to 21 s by default.
        circleOrbsTime = Time.time + (circleOrbsTimeNext * UnityEngine.Random.Range(0.6f, 1.4f));
        GameObject expl = Instantiate(fireExpl, transform.position, Quaternion.identity);
        expl.transform.SetParent(transform);
        Destroy(expl, 2);
    }
    public void ExplEffect()
    {
        // Hits everything within four units: enemy creatures take attackDamage and are pushed
        // away, containers take damage.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 4);
        foreach (Collider2D c in colliders)
        {
            if (c.GetComponent<Creature>() && c.GetComponent<Creature>().faction != _creature.faction)
            {
                c.GetComponent<Creature>().SetDamage(_creature.attackDamage);
                c.GetComponent<Controller>().PushMeFromPoint(myTransform.position, 2);
            }
            else if (c.GetComponent<Container>())
                c.GetComponent<Container>().SetDamage();
        }
        Camera.main.GetComponent<CameraController>().Shake(.8f, .12f);
    }
    public void UseSkill()
    {
        circleOrbsTime = Time.time + (circleOrbsTimeNext * UnityEngine.Random.Range(0.6f, 1.4f));
        // Shares the randomized 9 to 21 s default re-arm used by InstanceExpl.
        SkillCircleOrbs();
    }
    private void SkillCircleOrbs()
    {
        if (circleParent.childCount > 0)
            for (int i = (circleParent.childCount - 1); i >= 0; i--)
                Destroy(circleParent.GetChild(i).gameObject);

        // Four orbs three units from the boss on each axis, each rotated a quarter turn from the
        // last.
        Instantiate(circleOrb, transform.position - new Vector3(0, 3, -1), Quaternion.Euler(0, -270, 0), circleParent);
        Instantiate(circleOrb, transform.position - new Vector3(3, 0, -1), Quaternion.Euler(0, -180, 0), circleParent);
        Instantiate(circleOrb, transform.position - new Vector3(0, -3, -1), Quaternion.Euler(0, -90, 0), circleParent);
        Instantiate(circleOrb, transform.position - new Vector3(-3, 0, -1), Quaternion.Euler(0, 0, 0), circleParent);
        // Below 40% health four diagonal orbs are added about two units out.
        if (_creature.HP_cur < (_creature.HP_max * 0.4f))
        {
            Instantiate(circleOrb, transform.position - new Vector3(3, 3, -1).normalized * 2f, Quaternion.Euler(45, -270, 0), circleParent);
            Instantiate(circleOrb, transform.position - new Vector3(3, -3, -1).normalized * 2f, Quaternion.Euler(135, -180, 0), circleParent);
            Instantiate(circleOrb, transform.position - new Vector3(-3, -3, -1).normalized * 2f, Quaternion.Euler(225, -90, 0), circleParent);
            Instantiate(circleOrb, transform.position - new Vector3(-3, 3, -1).normalized * 2f, Quaternion.Euler(315, 0, 0), circleParent);
        }

        if (circleParent.childCount > 0)
            for (int i = (circleParent.childCount - 1); i >= 0; i--)
            {
                // Each orb gets a blood effect, is activated, and is removed after
                // circleOrbsTimeActive seconds.
                Instantiate(_creature.bloodParticle, circleParent.GetChild(i).position, Quaternion.identity);
                circleParent.GetChild(i).GetComponent<ArrowController>().inited = true;
                Destroy(circleParent.GetChild(i).gameObject, circleOrbsTimeActive);
            }
    }
}
