/*
 * Resolves one melee swing and a directional ranged shot for a creature's controller. AttackEvent
 * finds every collider in a circle in front of the creature and spends stamina. For each creature
 * target it builds a damage multiplier and applies effects, and it passes containers,
 * attack-activated objects and destroyable walls to their own SetDamage. The multiplier starts
 * from a per-swing base and is raised or lowered by AI behaviours, class skills and the boss/mob
 * pairing. ArchToAnyDirectionEvent spawns an arrow aimed at an AI's current target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class Controller : MonoBehaviour
{
    // state, callback
    public void AttackEvent(float mod = 1)
    {
        // The circle centre is pushed forward along the transform's right axis by half the
        // collider radius plus attackDistance times attackDistanceMod. The radius scales with mod.
        // For example, collider radius 0.5, attackDistance 1 and attackDistanceMod 1 put the
        // centre 1.25 units ahead. Only layers in targets are returned.
        var hitColliders = Physics2D.OverlapCircleAll(
            myTransform.position + myTransform.right * (_creature.coll ? _creature.coll.radius / 2 : GetComponent<CircleCollider2D>().radius / 2) +
            myTransform.right * _creature.attackDistance * attackDistanceMod,
            _creature.attackRange * rangeMod * mod,
            targets
        );

        // Any mod above 1 sets crUse, which is handed to each creature's SetDamage. The same mod >
        // 1 test later picks the higher stamina cost.
        bool crUse = mod > 1;

        if (anim.GetBool("Block"))
        {
            // While the Block animator flag is set, the multiplier field itself is cut to an
            // eighth, e.g. 1 becomes 0.125, before it is saved as the base.
            attackDamageMod *= .125f;
        }

        // This snapshot is the per-target base. Each creature hit restores attackDamageMod from
        // it, so bonuses earned against one target do not carry over to the next.
        var remDMGmod = attackDamageMod;

        if (SFXController.Instance)
        {
            if (_creature.HitSound.Length != 0)
            {
                SFXController.Instance.PlaySFX(_creature.HitSound[Random.Range(0, _creature.HitSound.Length)],
                    SFXController.Instance.transform.position);
            }
        }

        // Heavy swings cost attackSTPrice times 1.4, e.g. 10 becomes 14. Normal swings cost a flat
        // 2. The cost is paid even when nothing is hit.
        if (mod > 1)
        {
            _creature.ST_cur -= _creature.attackSTPrice * 1.4f;
        }
        else
        {
            _creature.ST_cur -= 2f;
        }

        if (hitColliders.Length > 0)
        {
            for (var i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].TryGetComponent(out Creature cr))
                {
                    attackDamageMod = remDMGmod;
                    // Immortal creatures, same-faction creatures and targets hidden behind an
                    // obstacle are skipped without damage or effects.
                    if (!cr.Immortal && cr.faction != _creature.faction && !ObstacleToTarget(cr.transform.position, true))
                    {
                        cr.stunningMod = attackStunningMod;
                        List<ItemEffectWeapon> weaponEffects = null;


                        // All AI-only modifiers live in this block. Player controllers reach the
                        // class-skill and weapon checks below without them.
                        if (this is AIController)
                        {
                            if (((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.ADD_DAMAGE_IF_ENEMY_WEAPON))
                            {
                                if (cr is Character enemy && enemy.Weapon != null)
                                {
                                    // The bonus is additive, so base 1 becomes 1.4 against a
                                    // Character holding a weapon.
                                    attackDamageMod += 0.4f;
                                }
                            }

                            if (((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                            {
                                // Poisoning is applied on every qualifying hit, unlike the 5%
                                // random debuff below.
                                cr.AddPoison(AttackDebuff);
                            }

                            if (((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.MELEE_ATTACK_DEBUFF))
                            {
                                if (Random.value < 0.05f)
                                    cr.AddEffect(AttackDebuff, true, false);
                            }

                            // There is a 6.5% chance per target. The configured AttackDebuff is
                            // used if it is a stun. Otherwise a fresh two-second stun Debuff is
                            // created.
                            if (((AIController) this).additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.STUN_CHANCE))
                            {
                                if (Random.value < 0.065f)
                                {
                                    if (AttackDebuff != null && AttackDebuff.debuffType == DebuffTypes.Stun)
                                    {
                                        cr.AddEffect(AttackDebuff, true, false);
                                    }
                                    else
                                    {
                                        var debuff = ScriptableObject.CreateInstance<Debuff>();
                                        debuff.debuffType = DebuffTypes.Stun;
                                        debuff.time = 2f;
                                        cr.AddEffect(debuff, true, false);
                                    }
                                }
                            }

                            if (((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE))
                            {
                                // Healing happens only while HP is below maximum. The added amount
                                // is not clamped here.
                                if (_creature.HP_cur < _creature.HP_max)
                                {
                                    var amount = 0f;
                                    // The heal is a fraction of Damage. With Damage 20, a
                                    // player-faction attacker heals 2.5 from a boss and 5 from
                                    // anything else, while other factions heal 10.
                                    if (_creature.faction == c.Factions.PLAYER)
                                    {
                                        if (cr.ctrl is BossAI)
                                        {
                                            amount = _creature.Damage / 8f;
                                        }
                                        else
                                        {
                                            amount = _creature.Damage / 4f;
                                        }
                                    }
                                    else
                                    {
                                        amount = _creature.Damage / 2f;
                                    }

                                    _creature.HP_cur += amount;
                                    PopupTextManager.Instance.CreatePopupText(
                                        CameraController.Instance.cam.WorldToScreenPoint(myTransform.position),
                                        "+" + amount.ToString("F1"), Color.green, 1f);
                                }
                            }

                            if (((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE_MP))
                            {
                                // Stamina is restored and the same amount is drained from the
                                // target, e.g. Damage 10 moves 5 stamina.
                                if (_creature.ST_cur < _creature.ST_max)
                                {
                                    _creature.ST_cur += _creature.Damage / 2f;
                                    PopupTextManager.Instance.CreatePopupText(
                                        CameraController.Instance.cam.WorldToScreenPoint(myTransform.position),
                                        "+" + Mathf.CeilToInt((_creature.Damage / 2f)), Color.blue, 1f);
                                    cr.ST_cur -= _creature.Damage / 2f;
                                }
                            }

                            // A boss hitting a Mob multiplies damage by 2.25. Any other AI hitting
                            // a creature controlled by a boss is reduced to 0.7.
                            if (this is BossAI)
                            {
                                if (cr is Mob)
                                {
                                    attackDamageMod *= 2.25f;
                                }
                            }
                            else if (cr.ctrl is BossAI)
                            {
                                attackDamageMod *= .7f;
                            }
                        }

                        // Class skills apply only to normal swings (mod exactly 1) by a Character.
                        // Below 1.5 stamina, damage drops to 60%.
                        if (mod == 1 && _creature is Character)
                        {
                            if (_creature.ST_cur < 1.5f)
                            {
                                attackDamageMod *= .6f;
                            }

                            if (((Character) _creature).charClass == CharacterClasses.BERSERKER)
                            {
                                // The berserker speed skills are exclusive: each checks its own
                                // mode and chance, so at most one effect fires per target.
                                if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckSlowly && Random.value <= slowlyChance)
                                {
                                    cr.AddEffect(SlowlyDebuff, true, false);
                                }
                                else if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckDefence && Random.value <= defenceDebuffChance)
                                {
                                    cr.AddEffect(hunterSignDebuff, true, false);
                                }
                                else if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckBloodMP)
                                {
                                    // Stamina is restored only when this hit is expected to kill,
                                    // i.e. damage times the multiplier reaches the target's HP
                                    // minus 1. The gain is (Damage + WeaponDamage) × multiplier ×
                                    // (0.05 + 0.02 × bersSpAtck3), rounded up. For example, 20 × 1
                                    // × 0.09 gives 1.8, which rounds to 2.
                                    if (((_creature.Damage + (this is PlayerController ? ((Character) _creature).WeaponDamage : 0)) *
                                         attackDamageMod) >= cr.HP_cur - 1)
                                    {
                                        PopupTextManager.Instance.CreatePopupText(
                                            CameraController.Instance.cam.WorldToScreenPoint(transform.position),
                                            "+" + Mathf.CeilToInt((((_creature.Damage * attackDamageMod) +
                                                                    ((Character) _creature).WeaponDamage) * (.05f + .02f * bersSpAtck3))).ToString("F1"), Color.blue,
                                            1f);
                                        _creature.ST_cur += Mathf.CeilToInt(((_creature.Damage + ((Character) _creature).WeaponDamage) *
                                                                              attackDamageMod) *
                                                                             (.05f + .02f * bersSpAtck3));
                                    }
                                }
                            }
                            else if (((Character) _creature).charClass == CharacterClasses.WARRIOR)
                            {
                                // Warrior bonuses depend on mob class: +0.25 against humanoids, or
                                // +0.1 against undead and demons, in the matching skill mode.
                                if (warriorSkill_Speed == WarriorSkillsSpeed.spd1_Normal && cr is Mob &&
                                    ((Mob) cr).mobClass == Mob.MobClassess.humanoid)
                                {
                                    attackDamageMod += 0.25f;
                                }
                                else if (warriorSkill_Speed == WarriorSkillsSpeed.spd2_Undead && cr is Mob &&
                                         (((Mob) cr).mobClass == Mob.MobClassess.undead || ((Mob) cr).mobClass == Mob.MobClassess.demon))
                                {
                                    attackDamageMod += .1f;
                                }
                                else if (warriorSkill_Speed == WarriorSkillsSpeed.spd3_Blood && Random.value < (.15f + (.01f * warSpAtck3)))
                                {
                                    // A new Debuff copies BloodDebuff so that setting its value to
                                    // a quarter of Damage leaves the shared asset unchanged. The
                                    // chance is 15% plus 1% per warSpAtck3.
                                    var debuff = ScriptableObject.CreateInstance<Debuff>();
                                    debuff.CopyEffect(BloodDebuff);
                                    debuff.value = _creature.Damage * .25f;
                                    cr.AddEffect(debuff, true, false);
                                }
                            }
                        }

                        // With a shield weapon, the effects of both items are merged into a new
                        // list. Otherwise the weapon's own list is passed as is. With no weapon it
                        // stays null.
                        if (_creature is Character && ((Character) _creature).Weapon != null)
                        {
                            if (((Character) _creature).ShieldWeapon != null)
                            {
                                weaponEffects =
                                    new List<ItemEffectWeapon>(((Character) _creature).Weapon.effects.Count +
                                                               ((Character) _creature).ShieldWeapon.effects.Count);
                                weaponEffects.AddRange(((Character) _creature).Weapon.effects);
                                weaponEffects.AddRange(((Character) _creature).ShieldWeapon.effects);
                            }
                            else
                            {
                                weaponEffects = ((Character) _creature).Weapon.effects;
                            }
                        }

                        // The hunter range skill applies when the target is at or below 30% HP,
                        // e.g. 30 of 100. It adds 20 plus huntSpAtck3 to critical chance, and this
                        // branch does not knock the target back.
                        if (_creature is Character && ((Character) _creature).charClass == CharacterClasses.HUNTER &&
                            hunterSkill_Speed == HunterSkillsSpeed.huntAtckRange &&
                            cr.HP_cur <= cr.HP_max * .3f)
                        {
                            cr.SetDamage((_creature.Damage + (this is PlayerController ? ((Character) _creature).WeaponDamage : 0)) *
                                         attackDamageMod, ((Character) _creature).CriticalChance + 20 + huntSpAtck3, false, this, crUse, false,
                                null,
                                weaponEffects);
                        }
                        else
                        {
                            // Weapon damage is added only for PlayerController. Critical chance is
                            // the Character's own value, or 5 for a Mob with any priority other
                            // than NONE, and 1 otherwise.
                            cr.SetDamage((_creature.Damage + (this is PlayerController ? ((Character) _creature).WeaponDamage : 0)) *
                                         attackDamageMod,
                                _creature is Character ? ((Character) _creature).CriticalChance :
                                _creature is Mob && ((Mob) _creature).mobPriority != Mob.MobPriority.NONE ? 5 : 1,
                                false, this, crUse, false,
                                null, weaponEffects);
                            // Knockback force scales with mod, e.g. 0.85 for a normal swing. It is
                            // skipped for creatures without a controller.
                            if (cr.ctrl)
                                cr.ctrl.PushMeFromPoint(myTransform.position, .85f * mod);
                        }

                        // Stun attacks add the creature's stuning effect to anything except a Mob
                        // whose priority is boss.
                        if (stunAttack && (!(cr is Mob) || ((Mob) cr).mobPriority != Mob.MobPriority.boss))
                        {
                            cr.AddEffect(_creature.stuning, true, false);
                        }
                    }
                }
                else if (hitColliders[i].TryGetComponent(out Container container))
                {
                    // проверка цели через прострел
                    if (ObstacleToTarget(container.transform.TransformPoint(hitColliders[i].offset.x, hitColliders[i].offset.y, 0), false))
                        continue;

                    if (_creature is Character && ((Character) _creature).Weapon != null)
                    {
                        // The destroy-containers flag is true if either the weapon or the shield
                        // weapon carries that effect.
                        var weaponEffects = Creature.WeaponEffects_Contains(((Character) _creature).Weapon.effects,
                                                WeaponEffects.destroyContainers) || ((Character) _creature).ShieldWeapon != null &&
                                            Creature.WeaponEffects_Contains(((Character) _creature).ShieldWeapon.effects,
                                                WeaponEffects.destroyContainers);


                        if (container.DamageParticles)
                        {
                            // The particle instance appears halfway between attacker and container
                            // and is destroyed after one second.
                            Destroy(Instantiate(container.DamageParticles,
                                (transform.position + hitColliders[i].transform.position) / 2f, Quaternion.identity), 1f);
                        }

                        // Containers always take 1 damage. The AI flag and the creature's Bolt
                        // entity, if any, are passed along.
                        container.SetDamage(1, this is AIController, weaponEffects, _creature.BoltEntityCreature?.entity);
                    }
                    else
                    {
                        if ( container.DamageParticles)
                        {
                            Destroy(Instantiate(container.DamageParticles,
                                (transform.position + hitColliders[i].transform.position) / 2f, Quaternion.identity), 1f);
                        }
                        container.SetDamage(1, this is AIController, false, _creature.BoltEntityCreature?.entity);
                    }
                }
                // проверка цели через прострел
                else if (hitColliders[i].TryGetComponent(out ActivateOnAttack activateOnAttack) &&
                         !ObstacleToTarget(hitColliders[i].transform.TransformPoint(hitColliders[i].offset.x, hitColliders[i].offset.y, 0), false))
                {
                    // Attack-activated objects receive the attacking creature rather than a damage
                    // amount.
                    activateOnAttack.SetDamage(_creature);
                }
                // проверка цели через прострел
                else if (hitColliders[i].TryGetComponent(out DestroyableWall destroyableWall) &&
                         !ObstacleToTarget(hitColliders[i].transform.TransformPoint(hitColliders[i].offset.x, hitColliders[i].offset.y, 0), false))
                {
                    // Walls take 1 damage, and the attacker's position is passed along.
                    destroyableWall.SetDamage(1, myTransform.position);
                }
            }
        }

        // ArchSpecial(false) runs once per swing after all targets are handled, whether or not
        // anything was hit.
        ArchSpecial(false);
    }

    public void ArchToAnyDirectionEvent()
    {
        // Only an AIController supplies a target, so for any other controller, or with no current
        // target, the method does nothing.
        var target = this is AIController ? ((AIController) this)._target : null;
        if (target != null)
        {
            var dir = (target.position - transform.position).normalized;

            // The arrow starts 0.25 units toward the target. With photonArrowSpawn set, it is
            // spawned over the network by prefab name. Otherwise it is instantiated locally.
            var arrowSpawned = photonArrowSpawn
                ? CustomPhotonNetwork.Instantiate((arrowGo).name, transform.position + dir * 0.25f, Quaternion.identity)
                : Instantiate(arrowGo, transform.position + dir * 0.25f, Quaternion.identity);

            // The prefab, not the spawned copy, decides the type. A prefab with an ArrowController
            // gets a full Init with faction, damage and stun data. Any other prefab is expected to
            // carry an ArrowForTrap.
            if (arrowGo.GetComponent<ArrowController>())
            {
                var arrow = arrowSpawned.GetComponentInChildren<ArrowController>();
                arrow.Init(dir, _creature.faction, _creature.Damage, attackStunningMod, arrowThroughs, 1, stealthDamageMod, 0,
                    1, SFXController.Instance, false, this, null);
            }
            else
            {
                var arrow = arrowSpawned.GetComponentInChildren<ArrowForTrap>();
                // Trap arrows only receive the direction and keep their spawn rotation.
                arrow.InitDontRotate(dir);
            }
        }
    }
}
