/*
 * Runs the necromancer skills, the upkeep of summoned creatures and the per-frame movement of a
 * creature's controller. The skill handlers spend `_creature.ST_cur` and drive the animator. Two
 * toggled skills start coroutines that deal damage on a fixed tick until ST or HP runs out.
 * Summoning and runes spawn networked objects near the caster. Summoned creatures are tracked in
 * two lists, `SpawnedMobs` and `Pets`. `UpdateSpawnedMobsList` prunes dead or inactive entries
 * from both, and code that counts or indexes them calls it first. `Move` builds the rigidbody
 * velocity from the equipment, attribute and state modifiers, then triggers footstep sounds and
 * particles through `MovementEffects`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bolt;
using MoreMountains.NiceVibrations;
using UnityEngine;

public partial class Controller
{
    #region SPEC_NEC

    /// <summary>
    /// Coroutine that deals area damage in front of the caster once per `cooldown` seconds. The
    /// loop has no other exit: it ends only when the else branch zeroes `cooldown`, after
    /// `darkFlame` goes inactive, ST is too low or the caster is dead. Each tick costs a third of
    /// `attackSTPrice` minus `stMod`. Example: price 9, shield `DamageDefence` 0.5 gives `stMod`
    /// 4.5 and a tick cost of (9 - 4.5) / 3 = 1.5.
    /// </summary>
    private IEnumerator FireTimedDamage(float cooldown)
    {
        float stMod = 0;
        // `stMod` stays 0 unless the creature is a Character with a shield, so only a shield
        // lowers the tick cost.
        if ((Character)_creature && ((Character)_creature).Shield != null) stMod = _creature.attackSTPrice * ((Character)_creature).Shield.DamageDefence;

        while (cooldown > 0)
        {
            // ST must be strictly greater than the tick cost, so it never goes negative here.
            if (darkFlame.activeInHierarchy && _creature.ST_cur > (_creature.attackSTPrice - stMod) / 3 && _creature.HP_cur > 0)
            {
                _creature.ST_cur -= (_creature.attackSTPrice - stMod) / 3;
                // The circle has radius 2 and sits 2 units ahead along the facing direction, so it
                // covers from the caster out to about 4 units in front.
                var enemies = Physics2D.OverlapCircleAll(myTransform.position + myTransform.right * 2, 2f);
                SFXController.Instance.PlaySFX(
                    _creature.FireCoroutineSound[UnityEngine.Random.Range(0, _creature.FireCoroutineSound.Length)],
                    myTransform.position);
                foreach (var collider2D in enemies)
                {
                    // Targets behind an obstacle are skipped entirely.
                    if (!ObstacleToTarget(collider2D.transform.position, true))
                    {
                        if (collider2D.TryGetComponent<Creature>(out Creature creature) && creature.faction != _creature.faction)
                        {
                            // Damage scales with `wizSpec2`: at 3 the hit is Damage × (0.5 + 0.3)
                            // = 0.8 × Damage.
                            creature.SetDamage(_creature.Damage * (0.5f + 0.1f * wizSpec2) , 1f, false, this);
                            // Hit enemies are also pushed away from the caster's position.
                            creature.ctrl.PushMeFromPoint(myTransform.position, 0.8f);
                        }
                        else if (collider2D.TryGetComponent<Container>(out Container containerController) && containerController.canBeDestroyedByTrap)
                        {
                            // Only containers flagged `canBeDestroyedByTrap` take damage. The
                            // caster's Bolt entity is passed when it exists, otherwise null.
                            containerController.SetDamage(0.75f, false, false, _creature.BoltEntityCreature?.entity);
                        }
                        else if (collider2D.TryGetComponent<ActivateOnAttack>(out ActivateOnAttack activateOnAttack))
                        {
                            if (!ObstacleToTarget(collider2D.transform.position, true))
                            {
                                activateOnAttack.SetDamage(_creature);
                            }
                        }
                    }
                }
                // The wait happens only on a successful tick. The failure branch sets `cooldown`
                // to 0, so the loop exits at once without waiting.
                yield return new WaitForSeconds(cooldown);
            }
            else
            {
                NoMana();
                // Turning the special off here is what ends the effect when resources run out.
                WizSpecial(false);
                cooldown = 0;
            }
        }
    }

    /// <summary>
    /// Toggles the draining breath. The early return on an unchanged state keeps a repeated press
    /// from charging ST twice or starting a second coroutine.
    /// </summary>
    public void Necr_AttackSpd_Health(bool press)
    {
        if (necrBreathActive == press) return;
        // Activation needs at least 1 ST. When it is refused, the flame and animation stay off and
        // the else branch runs.
        necroFire.SetActive(press && _creature.ST_cur >= 1f);
        anim.SetBool("WizSpecial", press && _creature.ST_cur >= 1f);
        if (press && _creature.ST_cur >= 1f)
        {
            // Activation takes 2 ST up front, cuts movement to 40% through `speed_mod` and stops
            // ST regeneration while the breath lasts.
            _creature.ST_cur -= 2;
            speed_mod = 0.4f;
            _creature.ST_reg = 0;
            // The tick interval is 0.35 s before `NecroHealCoroutine` shortens it by weapon attack
            // speed.
            _necroHealCoroutine = StartCoroutine(NecroHealCoroutine(0.35f));
        }
        else
        {
            // Restores the values the activation branch changed: full speed and an ST regeneration
            // of 4.
            speed_mod = 1f;
            _creature.ST_reg = 4;
            if (_necroHealCoroutine != null)
            {
                StopCoroutine(_necroHealCoroutine);
                _necroHealCoroutine = null;
            }
        }
        // Stores the requested state, not whether activation succeeded. The next call compares
        // against this value.
        necrBreathActive = press;
    }

    /// <summary>
    /// Coroutine that fires a 4-unit piercing ray each tick, damages every unobstructed enemy on it
    /// and heals the caster while wounded. `num` is a damage factor that starts at 0.3 and grows
    /// with each enemy hit.
    /// </summary>
    private IEnumerator NecroHealCoroutine(float cooldown)
    {
        float num = 0.3f;

        if (_creature is Character && ((Character)_creature).Weapon)
        {
            // Weapon attack speed shortens the interval: 0.35 with `SpeedAttack` 1 becomes 0.35 -
            // 0.1167 ≈ 0.233 s. A `SpeedAttack` of 3 or more makes it zero or negative, so the
            // loop never runs and the breath is switched off at once.
            cooldown -= cooldown / 3 * ((Character)_creature).Weapon.SpeedAttack;
        }

        // The loop also stops when `necroFire` is deactivated, for example by
        // `Necr_AttackSpd_Health(false)`.
        while (cooldown > 0 && necroFire.activeInHierarchy)
        {
            if (_creature.HP_cur > 0)
            {
                // Each tick costs 1 ST, charged before any target is checked.
                _creature.ST_cur -= 1;
                // `RaycastAll` returns every hit within 4 units on the `targets` mask, so the ray
                // passes through all enemies in line.
                RaycastHit2D[] hits = Physics2D.RaycastAll(myTransform.position, myTransform.right, 4f, targets);
                foreach (RaycastHit2D shot in hits)
                {
                    // Line of sight is checked to the collider's offset centre in world space, not
                    // to the object's pivot.
                    if (!ObstacleToTarget(shot.transform.TransformPoint(shot.collider.offset.x, shot.collider.offset.y, 0),
                        true))
                    {
                        if (shot.transform.TryGetComponent<Creature>(out Creature creature))
                        {
                            if (creature.faction != _creature.faction)
                            {
                                // Player controllers add 35% of `WeaponDamage`, and Characters
                                // subtract 25% of `Att_Strength`. Example: Damage 10, WeaponDamage
                                // 20 and Att_Strength 8 give 10 + 7 - 2 = 15. With
                                // `attackDamageMod` 1 and `necrSpAtck2` 4, that becomes 15 × 1.1 =
                                // 16.5.
                                float damage = _creature.Damage + ((this is PlayerController  ) ? (_creature as Character).WeaponDamage * 0.35f: 0);
                                if (_creature is Character)
                                {
                                    damage -= ((_creature as Character).Att_Strength * 0.25f);
                                }

                                damage *= attackDamageMod * (1 + 0.025f * necrSpAtck2);
                                // While the caster is wounded, the hit is full strength and
                                // applies the weapon's effects. The caster heals by damage × (0.01
                                // + 0.005 × `necrSpAtck2`) × `num`. With 16.5 damage, `num` 0.3
                                // and `necrSpAtck2` 4, the hit is 4.95 and the heal is 16.5 × 0.03
                                // × 0.3 ≈ 0.15.
                                if (_creature.HP_cur < _creature.HP_max)
                                {
                                    creature.SetDamage(damage * num, 1f, false, this, false, false, null, _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects: null);
                                    damage *= 0.01f + 0.005f * necrSpAtck2;
                                    _creature.AddHP(damage * num);
                                }
                                else
                                {
                                    // At full HP the hit is 60% strength, with no weapon effects
                                    // and no healing.
                                    creature.SetDamage(damage * num * 0.6f, 1f, false, this, false, false, null);
                                }

                                // `num` grows once per enemy hit, not per tick, so several enemies
                                // on one ray ramp it faster. It goes up by 0.15 until it reaches 1
                                // (0.3, 0.45 … 1.05), then by 0.08 until 1.4 (1.13 … 1.45), then
                                // by 0.03 with no upper limit.
                                if (num < 1f)
                                    num += 0.15f;
                                else if (num < 1.4f)
                                    num += 0.08f;
                                else
                                    num += 0.03f;
                            }
                        }
                        else if (shot.transform.TryGetComponent<Container>(out Container containerController))
                        {
                            containerController.SetDamage(1, false, false, _creature.BoltEntityCreature?.entity);
                        }
                        else if (shot.transform.TryGetComponent<ActivateOnAttack>(out var activateOnAttack))
                        {
                            activateOnAttack.SetDamage(_creature);
                        }
                    }
                    else
                    {
                        // A DestroyableWall that blocks line of sight still takes damage itself.
                        if (shot.transform.TryGetComponent<DestroyableWall>(out var destroyableWall))
                        {
                            destroyableWall.SetDamage(0.6f, myTransform.position);
                        }
                    }
                }
                // The sound plays only when an SFX controller exists and the creature has fire
                // sounds.
                if (SFXController.Instance && _creature.FireCoroutineSound.Length != 0)
                    SFXController.Instance.PlaySFX(
                        _creature.FireCoroutineSound[UnityEngine.Random.Range(0, _creature.FireCoroutineSound.Length)],
                        myTransform.position);
                yield return new WaitForSeconds(cooldown);
            }
            // Checked after every tick: low ST or death zeroes `cooldown` so the loop exits.
            if (_creature.ST_cur < 1f || _creature.HP_cur <= 0)
            {
                NoMana();
                cooldown = 0;

            }
        }
        // On a normal exit the breath is always turned off, which restores speed and ST
        // regeneration.
        Necr_AttackSpd_Health(false);
    }

    /// <summary>
    /// Records the hold state of the special button. On release it fires the `WizHeal` trigger
    /// unless `specTimeDestroyed` was set, then clears the hold timer and the flag for the next
    /// press.
    /// </summary>
    public void NecrSpecial(bool press)
    {
        specPressed = press;
        if (!press)
        {
            if (!specTimeDestroyed)
            {
                anim.SetTrigger("WizHeal");
            }
            specTimePress = 0;
            specTimeDestroyed = false;
        }
    }

    /// <summary>
    /// Summons one creature of the chosen kind. Each of the three branches has the same shape: a
    /// cap from the skill level, plus a shield `MaxPets` buff, then culling the weakest summon when
    /// full, then picking the prefab tier. Example: `necrSpec1` 12 gives cap 4; a `MaxPets` buff of
    /// 1 makes it 5.
    /// </summary>
    public void Necr_SpawnPet()
    {
        int petsMaxCount = 1;
        int indxPets = 0;
        // Pruning first keeps destroyed or inactive summons out of the cap count and the index
        // scans below.
        UpdateSpawnedMobsList();
        if (NecroSPEC == NecromSkillSpecial.necrSkeleton)
        {
            if (necrSpec1 >= 25)
                petsMaxCount = 6;
            else if (necrSpec1 >= 18)
                petsMaxCount = 5;
            else if (necrSpec1 >= 10)
                petsMaxCount = 4;
            else if (necrSpec1 >= 4)
                petsMaxCount = 3;
            else if (necrSpec1 >= 2)
                petsMaxCount = 2;
            
            if (((Character)_creature).Shield && ((Character)_creature).Shield.newPetsBuff != null && ((Character)_creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
            {
                petsMaxCount += (int)((Character)_creature).Shield.newPetsBuff.value;
            }
            
            // `Count > cap - 1` means the list is already at the cap, so one summon is removed to
            // make room. Only one is removed per call.
            if (SpawnedMobs.Count > petsMaxCount - 1)
            {
                int indx = 0;
                // With a single summon, index 0 is used without a scan. The scan starts from 999,
                // so a summon with 999 HP or more is never picked and index 0 stays the choice.
                if (SpawnedMobs.Count > 1)
                {
                    var minHp = 999f;
                    for (var i = 0; i < SpawnedMobs.Count; i++)
                    {
                        if (SpawnedMobs[i].GetComponent<Creature>().HP_cur < minHp)
                        {
                            minHp = SpawnedMobs[i].GetComponent<Creature>().HP_cur;
                            indx = i;
                        }
                    }
                }
                // When networked the entity is destroyed through Bolt. Offline it is killed with
                // damage equal to its current HP.
                if (BoltNetwork.IsConnected)
                {
                    BoltNetwork.Destroy(SpawnedMobs[indx]);
                }
                else
                {
                    SpawnedMobs[indx].GetComponent<Creature>()
                        .SetDamage(SpawnedMobs[indx].GetComponent<Creature>().HP_cur, 1, false, null, false, false, null, null, 100f);
                }
            }

            // At level 25 the top tier (index 3) is chosen only if no summon with that prefab's
            // `creatureID` is alive; otherwise tier 2 is used. So a first summon gets index 3 and
            // a second gets index 2.
            if (necrSpec1 >= 25)
            {
                if (SpawnedMobs.Count == 0 || !ListContainsMob(SpawnedMobs, Skeletons[3].GetComponent<Mob>()))
                {
                    indxPets = 3;
                }
                else
                {
                    indxPets = 2;
                }
            }
            else if (necrSpec1 >= 15)
                indxPets = 2;
            else if (necrSpec1 >= 6)
                indxPets = 1;
        }
        else if (NecroSPEC == NecromSkillSpecial.necrSkeletonArcher)
        {
            // Archer caps rise at levels 5, 12, 20 and 25, up to 5.
            if (necrSpec2 >= 25)
                petsMaxCount = 5;
            else if (necrSpec2 >= 20)
                petsMaxCount = 4;
            else if (necrSpec2 >= 12)
                petsMaxCount = 3;
            else if (necrSpec2 >= 5)
                petsMaxCount = 2;
            
            if (((Character)_creature).Shield && ((Character)_creature).Shield.newPetsBuff != null && ((Character)_creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
            {
                petsMaxCount += (int)((Character)_creature).Shield.newPetsBuff.value;
            }
            
            if (SpawnedMobs.Count > petsMaxCount - 1)
            {
                int indx = 0;
                if (SpawnedMobs.Count > 1)
                {
                    var minHp = 999f;
                    for (var i = 0; i < SpawnedMobs.Count; i++)
                    {
                        if (SpawnedMobs[i].GetComponent<Creature>().HP_cur < minHp)
                        {
                            minHp = SpawnedMobs[i].GetComponent<Creature>().HP_cur;
                            indx = i;
                        }
                    }
                }
                if (BoltNetwork.IsConnected)
                {
                    BoltNetwork.Destroy(SpawnedMobs[indx]);
                }
                else
                {
                    SpawnedMobs[indx].GetComponent<Creature>()
                        .SetDamage(SpawnedMobs[indx].GetComponent<Creature>().HP_cur, 1, false, null, false, false, null, null, 100f);
                }
            }

            // Same single-top-tier rule as skeletons, but the top archer tier is index 2.
            if (necrSpec2 >= 25)
            {
                if (SpawnedMobs.Count == 0 ||
                    !ListContainsMob(SpawnedMobs, SkeletonArchers[2].GetComponent<Mob>()))
                {
                    indxPets = 2;
                }
                else
                {
                    indxPets = 1;
                }
            }
            else if (necrSpec2 >= 16)
                indxPets = 1;
        }
        else if (NecroSPEC == NecromSkillSpecial.necrSkeletonZombie)
        {
            // Zombie caps are 1, 2 or 3 at levels 12 and 20. The tier thresholds below use 4, 16
            // and 25.
            if (necrSpec3 >= 20)
                petsMaxCount = 3;
            else if (necrSpec3 >= 12)
                petsMaxCount = 2;
            
            if (((Character)_creature).Shield && ((Character)_creature).Shield.newPetsBuff != null && ((Character)_creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
            {
                petsMaxCount += (int)((Character)_creature).Shield.newPetsBuff.value;
            }
            
            if (SpawnedMobs.Count > petsMaxCount - 1)
            {
                int indx = 0;
                if (SpawnedMobs.Count > 1)
                {
                    var minHp = 999f;
                    for (var i = 0; i < SpawnedMobs.Count; i++)
                    {
                        if (SpawnedMobs[i].GetComponent<Creature>().HP_cur < minHp)
                        {
                            minHp = SpawnedMobs[i].GetComponent<Creature>().HP_cur;
                            indx = i;
                        }
                    }
                }
                if (BoltNetwork.IsConnected)
                {
                    BoltNetwork.Destroy(SpawnedMobs[indx]);
                }
                else
                {
                    SpawnedMobs[indx].GetComponent<Creature>()
                        .SetDamage(SpawnedMobs[indx].GetComponent<Creature>().HP_cur, 1, false, null, false, false, null, null, 100f);
                }
            }

            if (necrSpec3 >= 25)
            {
                if (SpawnedMobs.Count == 0 || !ListContainsMob(SpawnedMobs, Zombies[3].GetComponent<Mob>()))
                {
                    indxPets = 3;
                }
                else
                {
                    indxPets = 2;
                }
            }
            else if (necrSpec3 >= 16)
                indxPets = 2;
            else if (necrSpec3 >= 4)
                indxPets = 1;
        }

        // Spawn point search: it starts 0.5 units ahead and random-walks by up to ±0.3 per axis
        // each try, keeping the accumulated offset. After 26 blocked positions it falls back to
        // the caster's own position, which is not tested.
        Vector2 offsetGhost = transform.position + transform.right * 0.5f;
        int tryCount = 0;
        do
        {
            offsetGhost += new Vector2(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(-0.3f, 0.3f));
            if (tryCount > 25)
            {
                offsetGhost = transform.position;
                break;
            }

            tryCount += 1;
        } while (ObstacleToTarget(offsetGhost, true));

        // The prefab list follows `NecroSPEC`. Any other value falls through to `Zombies` with
        // tier 0 and cap 1.
        Creature SetPet = CustomPhotonNetwork.Instantiate(
            NecroSPEC == NecromSkillSpecial.necrSkeleton ? Skeletons[indxPets] : NecroSPEC == NecromSkillSpecial.necrSkeletonArcher ? SkeletonArchers[indxPets] : Zombies[indxPets],
            offsetGhost, transform.rotation).GetComponent<Creature>();
        // The summon's level is the matching skill level, truncated to an int.
        SetPet.lvl = (int)(NecroSPEC == NecromSkillSpecial.necrSkeleton ? necrSpec1 : NecroSPEC == NecromSkillSpecial.necrSkeletonArcher ? necrSpec2 : necrSpec3);
        SetPet.faction = _creature.faction;

        // Only a player's shield buff that is not `MaxPets` reaches the summon. `Lvl_mod` is added
        // before `Init`, while other buffs are added after `Init` with a value of `HP_max / 10`,
        // which needs the initialised `HP_max`.
        if (this is PlayerController && ((Character)_creature).Shield != null && ((Character)_creature).Shield.newPetsBuff != null && ((Character)_creature).Shield.newPetsBuff.buffType != BuffTypes.MaxPets)
        {
            if (((Character)_creature).Shield.newPetsBuff.buffType == BuffTypes.Lvl_mod)
            {
                SetPet.AddEffect(((Character)_creature).Shield.newPetsBuff);
                SetPet.Init();
            }
            else
            {
                SetPet.Init();
                Buff buff = ((Character)_creature).Shield.newPetsBuff;
                buff.value = SetPet.HP_max / 10;
                SetPet.AddEffect(buff);
            }
        }
        else SetPet.Init();

        // The summon follows this controller's transform and scans for targets immediately.
        SetPet.GetComponent<AIController>().followTarget = transform;
        SetPet.GetComponent<AIController>().firstTarget = true;
        SetPet.GetComponent<AIController>().OverlapTargets();
        SpawnedMobs.Add(SetPet.gameObject);
        GameManager.Instance.PetUI.AddCompanion(SetPet, SetPet.icon);
        // The local player's controller also refreshes its list and the pet UI, even when this
        // controller is someone else's.
        GameManager.Instance.Player_Mine(true).ctrl.UpdateSpawnedMobsList();
        // Kept across scene loads; `SetSpawnedMobsPositions` moves these summons next to the owner
        // afterwards.
        DontDestroyOnLoad(SetPet.gameObject);
        // The 14 ST cost is charged here with no check of the current ST.
        _creature.ST_cur -= 14f;

        if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn)
            MMVibrationManager.Haptic(HapticTypes.MediumImpact);
        CameraController.Instance.Shake(0.1f, 0.15f);
        SFXController.Instance.PlaySFX(SetPet.DeathSound);
        // The blood particle copy is destroyed after 1 second.
        Destroy(Instantiate(SetPet.bloodParticle, SetPet.transform.position, SetPet.transform.rotation), 1);
    }

    /// <summary>
    /// Re-places all summons and pets beside the owner and re-registers them in the pet UI, after
    /// pruning dead entries. Pass `addToUI` false to reposition without adding UI entries again.
    /// </summary>
    public void SetSpawnedMobsPositions(bool addToUI = true)
    {
        if (GameManager.Instance && !GameManager.Instance.PetUI)
        {
            // Re-links the pet UI from the `GameManager`'s children when the reference is missing.
            GameManager.Instance.PetUI = GameManager.Instance.GetComponentInChildren<PetUI_container>();
        }
        UpdateSpawnedMobsList();
        if (SpawnedMobs.Count > 0)
        {
            for (int i = SpawnedMobs.Count-1; i >= 0; i--)
            {
                // Summons go to a random clear point within 0.5 of the spot one unit ahead.
                SpawnedMobs[i].transform.position = GetPointNearby(0.5f, true);
                SpawnedMobs[i].GetComponent<AIController>().InitPetAfterLoad();
                if(GameManager.Instance & addToUI) GameManager.Instance.PetUI.AddCompanion(SpawnedMobs[i].GetComponent<Creature>(), SpawnedMobs[i].GetComponent<Creature>().icon);
            }
        }


        if (Pets.Count > 0)
        {
            for (int i = Pets.Count-1; i >= 0; i--)
            {
                // Pets use a random walk of ±0.5 per axis from one unit ahead, with the same
                // 26-try fallback to the owner's own position.
                Vector2 offsetGhost = transform.position + transform.right;
                int tryCount = 0;
                do
                {
                    offsetGhost += new Vector2(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f));
                    if (tryCount > 25)
                    {
                        offsetGhost = transform.position;
                        break;
                    }

                    tryCount += 1;
                } while (ObstacleToTarget(offsetGhost, true));

                Pets[i].transform.position = offsetGhost;
                Pets[i].GetComponent<AIController>().InitPetAfterLoad();
                if(GameManager.Instance & addToUI)
                    GameManager.Instance.PetUI.AddCompanion(Pets[i].GetComponent<Creature>(), Pets[i].GetComponent<Creature>().icon);
            }
        }
    }

    /// <summary>
    /// Returns a random point within `maxDistance` of the owner, or of the spot one unit ahead when
    /// `forwardOffset` is set. Unlike the random walks elsewhere, each try samples fresh from the
    /// same centre. After 46 blocked samples it returns the owner's own position untested.
    /// </summary>
    public Vector2 GetPointNearby(float maxDistance = 0.5f, bool forwardOffset = false)
    {
        Vector2 position;
        int tryCount = 0;
        do
        {
            position = transform.position;
            if (forwardOffset)
            {
                position += (Vector2)transform.right;
            }

            position += UnityEngine.Random.insideUnitCircle * maxDistance;
            if (tryCount > 45)
            {
                position = transform.position;
                break;
            }

            tryCount += 1;
        } while (ObstacleToTarget(position, true));

        return position;
    }

    /// <summary>
    /// True when any entry's Creature has the same `creatureID` as `mob`. Entries without a
    /// Creature are skipped, and an empty list gives false.
    /// </summary>
    public static bool ListContainsMob(List<GameObject> list, Mob mob)
    {
        foreach (var item in list)
        {
            if (item.GetComponent<Creature>() && item.GetComponent<Creature>().creatureID == mob.creatureID) return true;
        }
        return false;
    }

    /// <summary>
    /// Removes null, destroyed or inactive entries from both lists, destroying inactive ones that
    /// still exist, then refreshes the pet UI. It iterates backwards so `RemoveAt` does not skip
    /// the element after a removal.
    /// </summary>
    public void UpdateSpawnedMobsList()
    {
        try
        {
            if (SpawnedMobs.Count > 0)
            {
                for (int i = SpawnedMobs.Count - 1; i >= 0; i--)
                {
                    if (SpawnedMobs[i] == null || !SpawnedMobs[i].activeInHierarchy)
                    {
                        if (SpawnedMobs[i])
                        {
                            Destroy(SpawnedMobs[i].gameObject);
                        }

                        SpawnedMobs.RemoveAt(i);
                    }
                }
            }

            if (Pets.Count > 0)
            {
                for (int i = Pets.Count - 1; i >= 0; i--)
                {
                    if (Pets[i] == null || !Pets[i].activeInHierarchy)
                    {
                        if (Pets[i])
                        {
                            Destroy(Pets[i].gameObject);
                        }

                        Pets.RemoveAt(i);
                    }
                }
            }

            if (GameManager.Instance)
            {
                GameManager.Instance.PetUI.CheckComp();
                GameManager.Instance.CheckPetsUiRightButton();
            }
        } catch {}
    }

    /// <summary>
    /// Restores every summon and pet to full HP by adding the missing amount. Destroyed entries are
    /// skipped.
    /// </summary>
    public void HealPets()
    {
        foreach (var mob in SpawnedMobs)
        {
            if (mob && mob.GetComponent<Creature>())
            {
                mob.GetComponent<Creature>().AddHP(mob.GetComponent<Creature>().HP_max - mob.GetComponent<Creature>().HP_cur);
            }
        }

        foreach (var pet in Pets)
        {
            if (pet && pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().AddHP(pet.GetComponent<Creature>().HP_max - pet.GetComponent<Creature>().HP_cur);
            }
        }
    }
    /// <summary>
    /// Adds the same flat amount of HP to every summon and pet that has a Creature.
    /// </summary>
    public void HealPets(float value)
    {
        foreach (var mob in SpawnedMobs)
        {
            if (mob.GetComponent<Creature>())
            {
                mob.GetComponent<Creature>().AddHP(value);
            }
        }

        foreach (var pet in Pets)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().AddHP(value);
            }
        }
    }
    /// <summary>
    /// The same effect instance is passed to every summon and pet.
    /// </summary>
    public void AddEffect_Pets(IEffect effect)
    {
        foreach (var mob in SpawnedMobs)
        {
            if (mob.GetComponent<Creature>())
            {
                mob.GetComponent<Creature>().AddEffect(effect);
            }
        }

        foreach (var pet in Pets)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().AddEffect(effect);
            }
        }
    }
    
    public void RemoveEffect_Pets(IEffect effect)
    {
        foreach (var mob in SpawnedMobs)
        {
            if (mob.GetComponent<Creature>())
            {
                mob.GetComponent<Creature>().RemoveEffect(effect);
            }
        }

        foreach (var pet in Pets)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<Creature>().RemoveEffect(effect);
            }
        }
    }

    /// <summary>
    /// Makes every summon and pet with a Creature rescan for targets through its AIController.
    /// </summary>
    public void Pets_OverlapTargets()
    {
        foreach (var mob in SpawnedMobs)
        {
            if (mob.GetComponent<Creature>())
            {
                mob.GetComponent<AIController>().OverlapTargets();
            }
        }
        
        foreach (var pet in Pets)
        {
            if (pet.GetComponent<Creature>())
            {
                pet.GetComponent<AIController>().OverlapTargets();
            }
        }
    }

    /// <summary>
    /// The 12 ST checked here is the cost `Necr_CreateRune` charges.
    /// </summary>
    public void Necr_StrAttack_RUNES()
    {
        if (_creature.ST_cur >= 12f)
        {
            Necr_CreateRune();
        }
        else
        {
            NoMana();
        }
    }

    /// <summary>
    /// Places one rune of the chosen strength type and applies a copy of `mp_seal` to the caster
    /// for as long as the rune lasts. Only one rune exists at a time: the previous one is destroyed
    /// first.
    /// </summary>
    public void Necr_CreateRune()
    {
        if (NecrCurrentRune != null)
        {
            if (BoltNetwork.IsConnected)
            {
                BoltNetwork.Destroy(NecrCurrentRune);
            }
            else
            {
                Destroy(NecrCurrentRune);
            }
        }

        Vector2 position = transform.position + transform.right;
        int tryCount = 0;
        do
        {
            position += new Vector2(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(-0.3f, 0.3f));
            if (tryCount > 25)
            {
                position = transform.position;
                break;
            }

            tryCount += 1;
        } while (ObstacleToTarget(position, true));

        // The ST is charged and the debuff applied even when `NecroSTR` matches none of the three
        // types. In that case no rune spawns and the debuff keeps the time copied from `mp_seal`.
        _creature.ST_cur -= 12f;
        // A fresh instance is created so that setting `time` does not change the shared `mp_seal`
        // asset.
        Debuff debuff = ScriptableObject.CreateInstance<Debuff>();
        debuff.CopyEffect(mp_seal);
        if (NecroSTR == NecromSkillStrength.necrStrRune)
        {
            NecrCurrentRune = CustomPhotonNetwork.Instantiate(necroRune_Spawner, position, Quaternion.identity);

            if (BoltNetwork.IsConnected)
            {
                NecrCurrentRune.GetComponent<BoltEntity>().DestroyDelayed(4.5f + necrStrAtck1 * 0.5f);
            }
            else
            {
                Destroy(NecrCurrentRune, 4.5f + necrStrAtck1 * 0.5f);
            }

            // Rune lifetime is 4.5 s plus 0.5 per level: `necrStrAtck1` 3 gives 6 s.
            debuff.time = 4.5f + necrStrAtck1 * 0.5f;
        }
        else if (NecroSTR == NecromSkillStrength.necrStrBlood)
        {
            NecrCurrentRune = CustomPhotonNetwork.Instantiate(necroRune_Blood, position, Quaternion.identity);

            if (BoltNetwork.IsConnected)
            {
                NecrCurrentRune.GetComponent<BoltEntity>().DestroyDelayed(8f + necrStrAtck2 * 0.5f);
            }
            else
            {
                Destroy(NecrCurrentRune, 8f + necrStrAtck2 * 0.5f);
            }

            NecrCurrentRune.GetComponent<DeBuffZone>().Init();
            // The zone value is set after `Init`, growing by 1% per level: `necrStrAtck2` 10 gives
            // 1.1. The lifetime is 8 s plus 0.5 per level.
            NecrCurrentRune.GetComponent<DeBuffZone>().effect.value = 1f + 0.01f * necrStrAtck2;
            debuff.time = 8f + necrStrAtck2 * 0.5f;
        }
        else if (NecroSTR == NecromSkillStrength.necrStrRessurection)
        {
            NecrCurrentRune = CustomPhotonNetwork.Instantiate(necroRune_Ressurection, position, Quaternion.identity);
            
            if (BoltNetwork.IsConnected)
            {
                NecrCurrentRune.GetComponent<BoltEntity>().DestroyDelayed(7f + necrStrAtck3 * 0.5f);
            }
            else
            {
                Destroy(NecrCurrentRune, 7f + necrStrAtck3 * 0.5f);
            }

            NecrCurrentRune.GetComponent<DeBuffZone>().Init();
            // Here the value falls by 2% per level: `necrStrAtck3` 10 gives 0.8. It reaches 0 at
            // level 50 and goes negative above that.
            NecrCurrentRune.GetComponent<DeBuffZone>().effect.value = 1f - 0.02f * necrStrAtck3;
            debuff.time = 7f + necrStrAtck3 * 0.5f;
        }

        // `timeReal` starts equal to `time`.
        debuff.timeReal = debuff.time;
        _creature.AddEffect(debuff);
        SFXController.Instance.PlaySFX(_creature.WizShieldSound);
    }
    
    /// <summary>
    /// Applies a network-supplied velocity directly, bypassing every speed modifier in `Move`.
    /// </summary>
    public void MoveFromNet(Vector2 direction)
    {
        rigid.velocity = direction;
    }

    #endregion

    /// <summary>
    /// Sets the rigidbody velocity from input and updates the move animation. It ends early, with
    /// the animation stopped, when `canMove` is false. `a` is a percentage bonus on `speed_move`.
    /// </summary>
    protected void Move(Vector3 direction)
    {
        if (!canMove)
        {
            anim.SetBool("Move", false);
            return;
        }

        canRotate = true;
        float a = 0f;
        // Blocking slows non-Mob creatures according to the warrior special, and `spec2_getPain`
        // also locks rotation. `spec3_hollowBlock` with `warSpec3` 6 gives 0.5 + 0.2 = 0.7. A
        // blocking Mob gets a -0.7% speed penalty instead.
        if (anim.GetBool("Block"))
        {
            if (!(_creature is Mob))
            {
                switch (warriorSkill_Special)
                {
                    case WarriorSkillsSpecial.spec1_block:
                        direction *= 0.2f;
                        break;
                    case WarriorSkillsSpecial.spec2_getPain:
                        canRotate = false;
                        direction *= 0.1f;
                        break;
                    case WarriorSkillsSpecial.spec3_hollowBlock:
                        direction *= 0.5f + warSpec3 / 30f;
                        break;
                }
            }
            else a = -0.7f;
        }
        else if (_creature is not Mob || ((Mob)_creature).mobPriority != Mob.MobPriority.boss)
        {
            // Bosses keep their own animator speed. Other creatures get `animSpeed` only when it
            // differs, to avoid redundant animator writes.
            if (anim.GetFloat("speed") != animSpeed) 
                anim.SetFloat("speed", animSpeed);
        }

        // Clamping to length 1 keeps diagonal input from moving faster than straight input.
        if (direction.magnitude > 1f) direction.Normalize();

        // For Characters the base percentage is `Body.Speed`, reduced by `art_armorSpeedAnti`
        // percent, plus `art_moveSpeed`, plus 15 from an in- or out-of-battle speed effect, plus
        // agility (×0.7 for HUNTER or ARCHER, ×0.5 otherwise). Example: Speed 10, anti 20,
        // moveSpeed 2 and agility 10 on another class give 8 + 2 + 5 = 15.
        if (_creature is Character pc)
        {
            if (pc.Body != null)
            {
                a = pc.Body.Speed;
                if (pc.art_armorSpeedAnti > 0)
                    a -= a * (pc.art_armorSpeedAnti / 100f);
            }

            if (pc.art_moveSpeed > 0)
                a += pc.art_moveSpeed;

            if (pc.eff_speedOutOfBattle && !GameManager.Instance.InBattle(pc) ||
                pc.eff_speedInBattle && GameManager.Instance.InBattle(pc))
                a += 15;

            a += pc.charClass == CharacterClasses.HUNTER || pc.charClass == CharacterClasses.ARCHER
                ? pc.Att_Agility * 0.7f
                : pc.Att_Agility * 0.5f;

            try
            {
                // While run is held with input, `runSpeed` climbs 0.4 per second from 1 to 1.35,
                // taking 0.875 s; releasing decays it at 1.4 per second, taking 0.25 s. Running
                // also breaks stealth and shortens the step interval to 0.2 s.
                if (controlled)
                {
                    if (((PlayerController)this).RP.panelPress && direction != Vector3.zero)
                    {
                        if (stealth) AlphaOff();
                        runSpeed = Mathf.Clamp(runSpeed + Time.deltaTime * 0.4f, 1, 1.35f);
                        run = true;
                        animSpeed = 1.32f;
                        stepTime = 0.2f;
                        anim.SetFloat("speed", animSpeed);
                    }
                    else
                    {
                        runSpeed = Mathf.Clamp(runSpeed - Time.deltaTime * 1.4f, 1, 1.35f);
                        run = false;
                        animSpeed = 1f;
                        stepTime = 0.45f;
                        anim.SetFloat("speed", animSpeed);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in the run handling are logged rather than aborting movement.
                Debug.LogError(ex);
            }

            ((PlayerController)this).trails.enabled = run;
        }

        // Velocity is direction × 20 × `staing` × `speed_move` × (1 + a/100) × the speed modifiers
        // × `runSpeed` × `fixedDeltaTime`. Example: `speed_move` 5, a 15, `fixedDeltaTime` 0.02
        // and other factors 1 give 20 × 5.75 × 0.02 = 2.3. A `staing` of 0 stops movement.
        rigid.velocity = direction * 20 * staing * (speed_move + (speed_move * a / 100)) * speed_mod * speed_modSlowly *
                         speed_modFloor * runSpeed * Time.fixedDeltaTime;

        if (rigid.velocity != Vector2.zero)
        {
            MovementEffects();
        }

        // Squared speed below 0.001 truncates to 0 and counts as standing, and `staing` 0 always
        // counts as standing.
        anim.SetBool("Move",
            (int)(GetComponent<Rigidbody2D>().velocity.sqrMagnitude * 1000f) > 0f && staing != 0f);
    }

    /// <summary>
    /// Plays a step sound every `stepTime` seconds, using water steps when available on water. It
    /// also spawns step particles on their own timer, cycling through the array.
    /// </summary>
    public void MovementEffects()
    {
        if (_creature.StepsSound.Length != 0 && Time.time > stepNext)
        {
            if (_creature.currentFloorType == FloorSurfaceTypes.Water &&
                _creature.AltStepsSounds_water != null &&
                _creature.AltStepsSounds_water.Length != 0)
            {
                SFXController.Instance.PlaySFX(_creature.AltStepsSounds_water, myTransform.position, 0, 1);
            }
            else
            {
                SFXController.Instance.PlaySFX(_creature.StepsSound, myTransform.position, 0, 1);
            }

            stepNext = Time.time + stepTime;
        }

        if (_creature.StepsParticles != null &&
            _creature.StepsParticles.Length != 0 &&
            Time.time > stepNextParticles)
        {
            // The counter wraps back to 0 when it passes the last particle. With one particle it
            // stays at 0.
            if (_creature._stepParticlesCounter > _creature.StepsParticles.Length - 1)
            {
                _creature._stepParticlesCounter = 0;
            }
            Instantiate(_creature.StepsParticles[_creature._stepParticlesCounter], transform.position, transform.rotation);
            if (_creature.StepsParticles.Length > 1)
            {
                _creature._stepParticlesCounter += 1;
            }
            stepNextParticles = Time.time + stepTimeParticles;
        }
    }

    /// <summary>
    /// Only dynamic bodies can be pushed; kinematic or static ones ignore the push.
    /// </summary>
    public void PushMe(float str)
    {
        if (rigid.bodyType == RigidbodyType2D.Dynamic)
        {
            PushMeRPC(str);
        }
    }

    /// <summary>
    /// Stops any running push first so pushes don't stack. The enumerator is kept so the next push
    /// can stop it.
    /// </summary>
    public void PushMeRPC(float str)
    {
        if (PushCoroutineTemp != null)
        {
            StopCoroutine(PushCoroutineTemp);
        }
        PushCoroutineTemp = PushCoroutine(str);
        StartCoroutine(PushCoroutineTemp);
    }
}
