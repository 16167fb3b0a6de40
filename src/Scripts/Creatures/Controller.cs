/*
 * Class-specific special abilities for a creature's controller: a hunter marking debuff, a forward
 * roll, a knife burst, a berserker spin attack and a berserker dash that picks a target. Each
 * ability reads and spends the creature's stamina (`ST_cur`), finds nearby colliders with
 * `Physics2D.OverlapCircleAll`, and affects only creatures whose faction differs from its own,
 * plus some containers and `ActivateOnAttack` objects. Skill levels (`huntSpec1`–`huntSpec3`,
 * `bersStrAtck1`, `bersStrAtck2`) scale radii, damage, costs and projectile counts. The spin
 * attack is a start/stop pair: a press starts a coroutine stored in `rotateAttackCor`, and a
 * release or running out of stamina ends it and restores stamina regen and movement speed. Under a
 * Bolt connection, `HunterSign` and the dash run their logic only on the peer that owns the
 * creature's entity.
 */
using Bolt;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Controller : MonoBehaviour
{
    /// <summary>
    /// Shared special-ability entry point: berserkers and necromancers are routed to their own
    /// abilities, and every other class marks enemies in a circle with a copy of
    /// `hunterSignDebuff`, paying 2 stamina per marked creature.
    /// </summary>
    public void HunterSign()
	{
        // With no Bolt connection the check is skipped and the ability runs locally; when
        // connected, only the owner proceeds.
        if (BoltNetwork.IsConnected && !_creature.BoltEntityCreature.entity.IsOwner)
        {
            return;
        }
        // `_creature` is cast to `Character` without a type check, so this path expects the
        // creature to be a `Character`.
        if (((Character)_creature).charClass == CharacterClasses.BERSERKER)
        {
            BersSpec();
            return;
        }

        if (((Character)_creature).charClass == CharacterClasses.NECROM)
        {
            Necr_StrAttack_RUNES();
            return;
        }

        // The radius grows 10% per `huntSpec3` level, e.g. `huntSpec3 = 2` gives 3 * 1.2 = 3.6
        // units.
        Collider2D[] areaTargets = Physics2D.OverlapCircleAll(transform.position, 3 * (1 + huntSpec3 * 0.1f));
        // A fresh `Debuff` instance is created and filled from `hunterSignDebuff`, so raising
        // `d.value` below changes only this instance and not the `hunterSignDebuff` object.
        Debuff d = ScriptableObject.CreateInstance<Debuff>();
        d.CopyEffect(hunterSignDebuff);
        // Each `huntSpec3` level adds 0.03 to the debuff value, e.g. level 2 adds 0.06.
        d.value += huntSpec3 * 0.03f;

        for (int i = 0; i < areaTargets.Length; i++)
        {
            // Stamina is rechecked before each collider, so marking stops once `ST_cur` reaches
            // zero. Because each mark costs 2, the last mark can push stamina below zero (1
            // becomes -1).
            if (_creature.ST_cur <= 0)
                return;

            // A target must carry a `Creature`, belong to another faction, not already hold this
            // debuff (per `BuffsContains`), and have no obstacle in the line to it. This keeps
            // repeated casts from restacking the mark or spending stamina on marked targets.
            if (areaTargets[i].GetComponent<Creature>() && areaTargets[i].GetComponent<Creature>().faction != _creature.faction && !areaTargets[i].GetComponent<Creature>().BuffsContains(d) && !ObstacleToTarget(areaTargets[i].transform.position))
            {
                _creature.ST_cur -= 2;
                areaTargets[i].GetComponent<Creature>().AddEffect(d, true);
                // The particle effect is parented to the target and reset to unit scale at local
                // origin so it follows the target. It is destroyed after the debuff's `time`.
                GameObject p = Instantiate(hunterSignParticles, areaTargets[i].transform);
                p.transform.localScale = Vector3.one;
                p.transform.localPosition = Vector2.zero;
                Destroy(p, d.time);
            }
        }
	}

    /// <summary>
    /// Animation-event roll: moves the creature forward along its facing by `speed` units, then
    /// damages enemies and triggers objects around the landing point.
    /// </summary>
    public void FrontRollEvent(float speed)
    {
        // A zero distance means no roll; nothing is spent and no effects spawn.
        if (speed == 0)
        {
            return;
        }
        // The roll needs at least `attackSTPrice` stamina; otherwise `NoMana` is called and
        // nothing moves.
        if (_creature.ST_cur < _creature.attackSTPrice)
        {
            NoMana();
            return;
        }
        // Each `huntSpec1` level extends the roll 6%, e.g. speed 2 at level 5 becomes 2 * 1.3 =
        // 2.6.
        speed *= 1 + 0.06f * huntSpec1;

        // Start-point particles, removed after 2 seconds.
        Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 2);

        if (target != null)
        {
            // With a target, the roll length is kept between 0.5 and the current distance to it,
            // so the roll does not carry past the target (e.g. 2.6 with the target 1.8 away
            // becomes 1.8).
            speed = Mathf.Clamp(speed, 0.5f, Vector2.Distance(myTransform.position, target.position));
        }

        // A ray of the roll's full length along the facing direction is cast against
        // `obstaclesLayer`. A hit cancels movement and skips the stamina cost, but the particles
        // and the area hit below still happen at the current position.
        if (Physics2D.Raycast(myTransform.position, myTransform.right, speed, obstaclesLayer))
        {
            speed = 0;
        } else
        {
            _creature.ST_cur -= _creature.attackSTPrice;
        }

        // The move is an instant position change, not a physics motion.
        transform.position = myTransform.position + myTransform.right * speed;
        Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 0.5f);

        // The hit radius is 1 + 0.05 per `huntSpec1` level, e.g. 1.25 at level 5.
        Collider2D[] areaTargets = Physics2D.OverlapCircleAll(myTransform.position, 1 + 0.05f * huntSpec1);
		for (int i = 0; i < areaTargets.Length; i++)
		{
			if (areaTargets[i].GetComponent<Creature>() && areaTargets[i].GetComponent<Creature>().faction != _creature.faction)
			{
                // Roll damage is a flat 0.5 + 0.1 per `huntSpec1` level and is not scaled by
                // `_creature.Damage`.
                areaTargets[i].GetComponent<Creature>().SetDamage(0.5f + 0.1f * huntSpec1, 1, false, this, false, false, null, null);
			}
            else
            {
                // Non-creature colliders are checked next. A container is damaged only when closer
                // than 1 unit (squared distance under 1) and flagged `canBeDestroyedByTrap`;
                // `continue` then skips the activator check for it.
                if (areaTargets[i].GetComponent<Container>() && (areaTargets[i].transform.position - myTransform.position).sqrMagnitude < 1 && areaTargets[i].GetComponent<Container>().canBeDestroyedByTrap)
                {
                    areaTargets[i].GetComponent<Container>().SetDamage(1, false, false, _creature.BoltEntityCreature?.entity);
                    continue;
                }

                // `ActivateOnAttack` objects are triggered only when no obstacle lies between the
                // creature and them.
                if (areaTargets[i].GetComponent<ActivateOnAttack>() && !ObstacleToTarget(areaTargets[i].transform.position))
                {
                    areaTargets[i].GetComponent<ActivateOnAttack>().SetDamage(_creature);
                }
            }
		}
    }

    /// <summary>
    /// Knife burst: an area hit at radius 1.2, then a fan of knife projectiles whose count grows
    /// with `huntSpec2`. Runs only when `controlled` is set.
    /// </summary>
    public void ThrowKnives()
	{
        if (!controlled)
            return;
        // The stamina cost is subtracted here, before any hit, without a balance check in this
        // method.
        _creature.ST_cur -= _creature.attackSTPrice;
        // Both the area hit and each knife use `Damage * (0.5 + 0.05 * huntSpec2)`, e.g. 70% of
        // `Damage` at level 4.
        float damage = _creature.Damage * (0.5f + 0.05f * huntSpec2);

        Collider2D[] areaTargets = Physics2D.OverlapCircleAll(myTransform.position, 1.2f);
        for (int i = 0; i < areaTargets.Length; i++)
        {
            if (areaTargets[i].GetComponent<Creature>() && areaTargets[i].GetComponent<Creature>().faction != _creature.faction)
            {
                areaTargets[i].GetComponent<Creature>().SetDamage(damage, 1, false, this, false, false, null, null);
            }
        }

        // Every knife spawns at this one point. `photonArrowSpawn` chooses between a network spawn
        // by prefab name and a local `Instantiate`. Each knife's `Init` receives a direction built
        // from the current facing (`right`) and `up`, the faction and the damage.
        Vector2 pos = myTransform.position;
        // The knife count comes from thresholds on `3 + 0.4 * huntSpec2`: below 5 gives 3 knives,
        // below 7 gives 5, below 9 gives 7, below 11 gives 9, and anything higher gives 11. For
        // example, `huntSpec2 = 7` gives 5.8, so 5 knives.
        float bonusArrows = 3 + huntSpec2 * 0.4f;
        // Three knives: straight ahead plus two spread a third of `up` to each side.
        if (bonusArrows < 5)
        {
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up / 3), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up / 3), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            return;
        }
        // Five knives: the forward three plus two angled backward (`-right` with half of `up` to
        // each side).
        if (bonusArrows < 7)
        {
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up / 3), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up / 3), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 0.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 0.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            return;
        }
        // Seven knives: the forward three plus four backward, at 1.5 and 0.5 of `up` to each side.
        if (bonusArrows < 9)
        {
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up / 3), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up / 3), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 1.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 1.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 0.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 0.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            return;
        }
        // Nine knives: the forward three, straight up and down, two forward diagonals and two
        // backward diagonals. Past this branch, the unconditional block below fires 11 knives.
        if (bonusArrows < 11)
        {
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up / 3), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up / 3), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.up), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.up), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 0.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 0.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
            return;
        }
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.up), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.up), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up * 0.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right + myTransform.up * 0.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((myTransform.right - myTransform.up), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 1.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 1.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right - myTransform.up * 0.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
        (photonArrowSpawn ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) : Instantiate(arrowGoKnive, pos, Quaternion.identity)).GetComponent<ArrowController>().Init((-myTransform.right + myTransform.up * 0.5f), _creature.faction, damage, 1, 1, 1, 1, 0, 1, SFXController.Instance, false, this, null);
    }

    /// <summary>
    /// Held-input spin attack: `press == true` starts the damage loop if stamina exceeds 4, and
    /// `press == false` stops a running loop and restores regen and speed.
    /// </summary>
    public void BersRotateAttackLoop(bool press)
	{
		if (press)
		{
			// Starting requires more than 4 stamina; at 4 or less, only `NoMana` is called.
			if (_creature.ST_cur <= 4)
            {
                NoMana();
            } else
            {
                // Stamina regen is switched off while spinning and set back to 4 when the spin
                // ends, here or in the coroutine.
                _creature.ST_reg = 0;
                anim.SetBool("bersRotateLoop", true);
                // Movement is slowed while spinning: 0.35 plus 0.02 per `bersStrAtck1` level, e.g.
                // 0.45 at level 5.
                speed_mod = 0.35f + 0.02f * bersStrAtck1;
                // The enumerator is kept so that a later release can stop this exact coroutine.
                rotateAttackCor = BersRotateAttackCoroutine();
                StartCoroutine(rotateAttackCor);
            }
		} else
		{
			// Releasing with no stored coroutine does nothing, e.g. after the loop already ended
			// itself and cleared `rotateAttackCor`.
			if (rotateAttackCor != null)
			{
                _creature.ST_reg = 4;
                anim.SetBool("bersRotateLoop", false);
                speed_mod = 1;
                StopCoroutine(rotateAttackCor);
			}
		}
	}
	/// <summary>
	/// Spin loop: every 0.3 seconds it pushes and damages enemies within radius 1, breaks
	/// containers and triggers activators, then charges stamina. It ends itself when stamina runs
	/// out.
	/// </summary>
	private IEnumerator BersRotateAttackCoroutine()
	{
        while (true)
		{
            Collider2D[] areaTargets = Physics2D.OverlapCircleAll(transform.position, 1);
            for (int i = 0; i < areaTargets.Length; i++)
            {
                if (areaTargets[i].GetComponent<Creature>() && areaTargets[i].GetComponent<Creature>().faction != _creature.faction)
                {
                    // Enemies are pushed 1.5 away from the spinner through their own `Controller`
                    // before damage is applied.
                    areaTargets[i].GetComponent<Controller>().PushMeFromPoint(myTransform.position, 1.5f);
                    // Per-tick damage is `Damage * attackDamageMod * (0.3 + 0.05 * bersStrAtck1)`.
                    // The third argument passes whether this controller is an `AIController`, and
                    // a character's weapon effects ride along when a weapon is set.
                    areaTargets[i].GetComponent<Creature>().SetDamage(_creature.Damage * attackDamageMod * (0.3f + 0.05f * bersStrAtck1), 1, this is AIController, this, false, false, null, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                }
                else if (areaTargets[i].GetComponent<Container>() && areaTargets[i].GetComponent<Container>().canBeDestroyedByTrap)
                {
                    // Unlike the roll, there is no extra distance limit here: any trap-breakable
                    // container inside the radius-1 circle is hit.
                    areaTargets[i].GetComponent<Container>().SetDamage(1, this is AIController, false, _creature.BoltEntityCreature?.entity);
                    continue;
                }
                else if (areaTargets[i].GetComponent<ActivateOnAttack>() && !ObstacleToTarget(areaTargets[i].transform.position))
                {
                    areaTargets[i].GetComponent<ActivateOnAttack>().SetDamage(_creature);
                }
            }
            // The tick cost shrinks 2% per `bersStrAtck1` level, e.g. 3 * 0.9 = 2.7 at level 5, so
            // about 9 stamina per second.
            _creature.ST_cur -= 3 * (1 - 0.02f * bersStrAtck1);

			// The exhaustion path mirrors a release and also clears `rotateAttackCor`, so a later
			// release finds nothing to stop.
			if (_creature.ST_cur <= 0)
			{
                anim.SetBool("bersRotateLoop", false);
                _creature.ST_reg = 4;
				speed_mod = 1;
                NoMana();
                rotateAttackCor = null;
                break;
            }

            // The tick interval; damage and stamina cost scale with how many 0.3-second ticks the
            // input is held.
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Berserker dash: picks a random valid enemy within range and starts
    /// `BersMoveToTargetCoroutine` toward it. Non-owning peers only flash the dash trail.
    /// </summary>
    private void BersMoveToTargetAttack()
	{
        if (BoltNetwork.IsConnected && !_creature.BoltEntityCreature.entity.IsOwner)
        {
            // On a non-owner the trail is shown for 0.15 seconds through `DisableBersTrail`,
            // keeping the visual in step without running gameplay logic.
            BersMoveToTargetTrail.SetActive(true);
            Invoke("DisableBersTrail", 0.15f);
            return;
        }
        // The dash needs at least 7 stamina to start; this method itself spends none.
        if (_creature.ST_cur < 7)
        {
            NoMana();
            return;
        }
        // Any dash already in progress is stopped, so only one dash coroutine runs at a time.
        if (bersMoveToTargetCoroutine != null)
        {
            StopCoroutine(bersMoveToTargetCoroutine);
        }

        // The search radius is 4 * (1 + 0.05 * `bersStrAtck2`), e.g. 5 at level 5, and only
        // colliders on the `targets` layer mask are returned.
        List<Collider2D> nearest = new List<Collider2D>(Physics2D.OverlapCircleAll(transform.position, 4 * (1 + 0.05f * bersStrAtck2), targets));
        if (nearest.Count > 0)
        {
            // The list is walked backward so that `RemoveAt` does not shift unvisited entries.
            // Nulls, non-creatures, same-faction creatures and obstructed ones are dropped.
            for (int i = nearest.Count - 1; i >= 0; i--)
            {
                if (nearest[i] == null || !nearest[i].GetComponent<Creature>() || nearest[i].GetComponent<Creature>().faction == _creature.faction || ObstacleToTarget(nearest[i].transform.position))
                {
                    nearest.RemoveAt(i);
                }
            }
        }
        
        // With no valid candidate the dash silently does nothing; no `NoMana` or other feedback is
        // given.
        if (nearest.Count == 0)
        {
            return;
        }

        // The integer overload of `Random.Range` excludes its maximum, so the index always falls
        // inside the list. The pick is random, not the nearest.
        int maxD = UnityEngine.Random.Range(0, nearest.Count);
        
        // The enumerator is stored so that a later dash can stop this one first.
        bersMoveToTargetCoroutine = BersMoveToTargetCoroutine(nearest[maxD].transform);
        StartCoroutine(bersMoveToTargetCoroutine);
	}
}
