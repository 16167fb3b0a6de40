/*
 * Handles a character's ranged and hunter-style actions. ArchEvent works out stamina cost and
 * arrow damage from the charge multiplier, the character's class and its chosen skill branch, then
 * spawns one or more ArrowController projectiles, either locally or through CustomPhotonNetwork
 * depending on photonArrowSpawn. A warrior shield throw stores its projectile in shieldThrowTemp,
 * which ShieldThrowReturns and ShieldThrowGet later act on. HUNTER_MultiArch fires a timed volley
 * and uses staing while it runs. BackRollEvent, HunterAttack and HunterSpecial cover the backward
 * roll, the raycast melee hit and the animator triggers for hunter specials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using Bolt;
using Bolt.Matchmaking;
using JetBrains.Annotations;
using Pathfinding;
using Pathfinding.RVO;
using Pathfinding.Util;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Tilemaps;
using Random = UnityEngine.Random;

public partial class Controller : MonoBehaviour
{
    /// <summary>
    /// Fires a shot; mod above 1 means a charged (left-click) shot. Several branches spawn their
    /// own arrow and return early, skipping the shared spawn section and ArchSpecial. Example: an
    /// archer with strArchDamage at archStrAtck1 = 4 and mod = 2 gets mod = 2.2, so damage =
    /// (Damage + WeaponDamage) * 2.6.
    /// </summary>
    public void ArchEvent(float mod = 1)
    {
            // When this controller is not the local driver and the Bolt entity is attached but
            // owned by another peer, nothing is spawned, so only the owner creates the arrows.
            if(!controlled&&BoltNetwork.IsConnected&&_creature.BoltEntityCreature.entity.IsAttached&&!_creature.BoltEntityCreature.entity.IsOwner) //network shared controll
               return;
        // Each class branch below sets damage; the multi-arrow and shield-throw paths may scale or
        // replace it later.
        float damage = 0;
        Vector2 arrowSpawnOffset;
        // Captured before any skill bonus changes mod, and passed to every single-arrow Init as
        // the heavy-shot flag.
        bool heavyArrowSound = mod > 1;
        if (mod > 1) //leftclick
        {
            // A charged shot costs twice attackSTPrice; stamina is not checked before spending
            // here.
            _creature.ST_cur -= _creature.attackSTPrice * 2;
            if (this is PlayerController)
            {
                // The cast to Character assumes a PlayerController always drives a Character.
                if (((Character)_creature).charClass == CharacterClasses.ARCHER) //const archer
                {
                    // Only one strength-skill branch applies; each adds a per-level bonus to mod.
                    if (archerSkill_Strength == ArcherSkillsStrength.strArchDamage)
                    {
                        mod += 0.05f * archStrAtck1;
                    }
                    else if (archerSkill_Strength == ArcherSkillsStrength.stealthArchAttack)
                    {
                        mod += 0.03f * archStrAtck2;
                        // stealthDamageMod is a field, not a local, so this += carries into every
                        // later arrow that passes it to Init.
                        stealthDamageMod += (float)archStrAtck2 / 2;
                    }
                    else
                    {
                        mod += 0.03f * archStrAtck3;
                        // Adds floor(level / 2) extra pierces to the arrowThroughs field; for
                        // example level 5 adds 2.
                        arrowThroughs += (int)(archStrAtck3 / 2f);
                    }


                    // The extra 0.4 is added to the multiplier, not to the damage itself.
                    damage = (_creature.Damage + ((Character)_creature).WeaponDamage) * (mod + 0.4f);
                }
                else if (((Character)_creature).charClass == CharacterClasses.HUNTER) //const hunter
                {
                    if (hunterSkill_Strength == HunterSkillsStrength.huntArchMulti)
                    {
                        // Volley size is 2 + floor(huntStrAtck2 / 8); for example level 10 gives 3
                        // arrows. The return skips the spawn section and ArchSpecial, and the
                        // coroutine computes its own damage.
                        StartCoroutine(HUNTER_MultiArch(2 + Mathf.FloorToInt(huntStrAtck2 / 8f)));
                        return;
                    }
                    else damage = _creature.Damage * 0.6f + (((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor : 0);
                }
                else if (((Character)_creature).Weapon?.weaponType == WeaponTypes.bows) //arch
                {
                    (photonArrowSpawn
                            ? CustomPhotonNetwork.Instantiate(arrowGo.name, myTransform.position + myTransform.right / 8,
                            Quaternion.identity)
                            : Instantiate(arrowGo, myTransform.position + myTransform.right / 8, Quaternion.identity))
                        .GetComponent<ArrowController>().Init(myTransform.right,
                        _creature.faction,
                        ((Character)_creature).Damage * attackDamageMod * 0.75f,
                        attackStunningMod,
                        arrowThroughs,
                        _creature is Character ? ((Character)_creature).CriticalChance : 1,
                        stealthDamageMod,
                        0,
                        1,
                        SFXController.Instance, heavyArrowSound, this,
                        _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                    // Bow users of other classes fire a single arrow at 0.75 of Damage *
                    // attackDamageMod, ignoring mod. The return skips multiArch handling and
                    // ArchSpecial.
                    return;
                }
            }
            else
            {
                // Non-player charged shots deal 0.8 of base damage and ignore mod.
                damage = _creature.Damage * 0.8f;
                // AI controllers with MULTIARCH_HUNTER reuse the hunter volley, sized from this
                // controller's own huntStrAtck2.
                if (this is AIController)
                    if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.MULTIARCH_HUNTER))
                    {
                        StartCoroutine(HUNTER_MultiArch(2 + Mathf.FloorToInt(huntStrAtck2 / 8f)));
                        return;
                    }
            }
        }
        else
        {
            // Light shot. The low-stamina check happens before the cost is spent: below 1.5
            // stamina, a mod of 1 drops to 0.4.
            if (_creature.ST_cur < 1.5f)
                mod *= 0.4f;
            // A flat cost of 2 stamina, whatever attackSTPrice is.
            _creature.ST_cur -= 2;

            if (this is PlayerController)
            {
                if (((Character)_creature).charClass == CharacterClasses.ARCHER)
                {
                    #region archer spec

                    // Each speed skill adds a per-level bonus, cut to 65% when the stamina left
                    // after the cost is not above attackSTPrice. Example: archSpAtck1 = 4 with
                    // enough stamina turns mod 1 into 1.2.
                    if (archerSkill_Speed == ArcherSkillsSpeed.speedArchDamage)
                    {
                        mod += 0.05f * archSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1 : 0.65f);
                    }
                    else if (archerSkill_Speed ==
                             ArcherSkillsSpeed.speedArchNoStunAttack)
                    {
                        mod += 0.03f * archSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1 : 0.65f);
                    }
                    else
                    {
                        mod += 0.03f * archSpAtck3 * (_creature.ST_cur > _creature.attackSTPrice ? 1 : 0.65f);
                    }

                    // Inside this branch the PlayerController test is always true, so weapon
                    // damage is always added.
                    damage = _creature.Damage * mod + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0);

                    #endregion
                }
                else if (((Character)_creature).charClass == CharacterClasses.HUNTER) //hunter
                {
                    // Hunter light shots ignore mod and add the shield's armor to base damage.
                    damage = _creature.Damage + (((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor : 0);
                }
                else if (((Character)_creature).Shield?.type == SO_ItemShield.Types.CrossBow) //crossbow
                {
                    // pc adds up the level of the selected strength skill for warriors and
                    // berserkers. Skill choices with a bare break, and other classes, leave it at
                    // 0.
                    int pc = 0;

                    if (((Character)_creature).charClass == CharacterClasses.WARRIOR) //warrior skill level
                        switch (warriorSkill_Strength)
                        {
                            case WarriorSkillsStrength.str1_Blood: pc += (int)warStrAtck1; break;
                            case WarriorSkillsStrength.str2_ShieldBum: pc += (int)warStrAtck2; break;
                            case WarriorSkillsStrength.str3_ShieldThrow: pc += (int)warStrAtck3; break;
                            case WarriorSkillsStrength.str4_CounterBest: break;
                            case WarriorSkillsStrength.shStr1_ShieldBonus: break;
                            case WarriorSkillsStrength.shStr2_Explosions: break;
                        }
                    else if (((Character)_creature).charClass == CharacterClasses.BERSERKER)
                        switch (bersSkill_Strength)
                        {
                            case BerserkerSkillsStrength.str1_Bloodrequest: break;
                            case BerserkerSkillsStrength.bersStrRotate: pc += (int)bersStrAtck1; break;
                            case BerserkerSkillsStrength.bersStrRandom: pc += (int)bersStrAtck2; break;
                            case BerserkerSkillsStrength.bersStrRangeOnce: pc += (int)bersStrAtck3; break;
                        }

                    // Example: pc = 10 gives 0.6 * Damage. The stamina-reduced mod is not used on
                    // this path.
                    damage = _creature.Damage * (0.5f + 0.01f * pc);
                }
            }
            else
            {
                // Here the PlayerController test is always false, so non-player light shots get
                // Damage * mod only.
                damage = _creature.Damage * mod + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0);
            }
        }

        #region arrows spawn

        // Spread shots lower per-arrow damage by multiArch/12: 3 arrows give ×0.75, 5 give ×0.583,
        // 7 give ×0.417, and the side arrows are scaled further below.
        if (multiArch > 1)
            damage *= 1 - (multiArch / 12f);
        // All arrows spawn one eighth of a unit ahead along the facing; the Vector2 conversion
        // drops z.
        arrowSpawnOffset = myTransform.position + myTransform.right / 8;
        // multiArch values 1, 3, 5 and 7 each have a pattern. The spread patterns fan arrows along
        // ±up at fixed fractions of damage, pass literal 1s instead of attackDamageMod and the
        // other modifiers, and never use the heavy flag. Any other value spawns nothing, but
        // ArchSpecial still runs.
        if (multiArch == 1)
        {
            // Hunter single shots use their strength skill; other hunter skills fall through to
            // the plain arrow.
            if (this is PlayerController && ((Character)_creature).charClass == CharacterClasses.HUNTER) //hunting
            {
                if (hunterSkill_Strength == HunterSkillsStrength.huntArchStun) //slowy debuff arrow
                {
                    // Example: huntStrAtck3 = 10 raises damage by 25%.
                    damage *= 1 + 0.025f * huntStrAtck3;
                    var sarrow = (photonArrowSpawn
                            ? CustomPhotonNetwork.Instantiate(arrowGoSlowly.name, arrowSpawnOffset,
                            Quaternion.identity)
                            : Instantiate(arrowGoSlowly, arrowSpawnOffset, Quaternion.identity))
                        .GetComponent<ArrowController>();
                    // Weapon effects are passed as null, so this arrow carries only its debuff.
                    sarrow.Init(myTransform.right,
                        _creature.faction,
                        damage * attackDamageMod,
                        attackStunningMod,
                        arrowThroughs,
                        _creature is Character ? ((Character)_creature).CriticalChance : 1,
                        stealthDamageMod,
                        0,
                        1,
                        SFXController.Instance, heavyArrowSound, this,
                        null);
                    // A fresh Debuff copied from the prefab's own debuff, so the per-level changes
                    // below apply to this arrow's instance rather than to the prefab's debuff. It
                    // is assigned after Init has run.
                    sarrow.debuff = ScriptableObject.CreateInstance<Debuff>();
                    sarrow.debuff.CopyEffect(arrowGoSlowly.GetComponent<ArrowController>().debuff);
                    // Per level, the debuff chance rises by 1 and the debuff value falls by 0.01.
                    sarrow.debuffChance += huntStrAtck3;
                    sarrow.debuff.value -= huntStrAtck3 * 0.01f;

                    // This return skips ArchSpecial.
                    return;
                }
                else if (hunterSkill_Strength == HunterSkillsStrength.huntArchDamage) //common hunter arrow
                {
                    // Example: huntStrAtck1 = 10 gives ×1.3.
                    damage *= 1 + 0.03f * huntStrAtck1;
                    (photonArrowSpawn
                            ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                            : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                        .GetComponent<ArrowController>().Init(myTransform.right,
                        _creature.faction,
                        damage * attackDamageMod,
                        attackStunningMod,
                        arrowThroughs,
                        _creature is Character ? ((Character)_creature).CriticalChance : 1,
                        stealthDamageMod,
                        0,
                        1,
                        SFXController.Instance, heavyArrowSound, this,
                        _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
                    // This return also skips ArchSpecial.
                    return;
                }
            }
            else if (this is PlayerController && ((Character)_creature).charClass == CharacterClasses.WARRIOR) //shieldbum
            {
                // A warrior with a default-type shield, or no shield, throws it; other shield
                // types fall through to the plain arrow.
                if (((Character)_creature).Shield?.type == SO_ItemShield.Types._Def || ((Character)_creature).Shield == null) //def     
                {
                    // Replaces the earlier damage. Example: armor 20 at warStrAtck3 = 5 gives
                    // Damage + 20 * 0.2 = Damage + 4.
                    damage = _creature.Damage + (((Character)_creature).Shield != null
                        ? ((Character)_creature).Shield.Armor * (0.1f + 0.02f * warStrAtck3)
                        : 0);
                    // Kept in shieldThrowTemp so that ShieldThrowReturns and ShieldThrowGet can
                    // act on the same projectile; the hand sprite is hidden until ShieldThrowGet
                    // restores it.
                    shieldThrowTemp =
                        (photonArrowSpawn
                            ? CustomPhotonNetwork.Instantiate(arrowGoKnive.name, arrowSpawnOffset, Quaternion.identity)
                            : Instantiate(arrowGoKnive, arrowSpawnOffset, Quaternion.identity))
                        .GetComponent<ArrowController>();
                    // Set before Init: a 10% base chance plus 1 per skill level.
                    shieldThrowTemp.debuffChance = 10 + 1 * warStrAtck3;
                    ((Character)_creature).RightHandSprite.color = Color.clear;
                    // The pierce count and the ninth argument are both 1 + floor(level / 4); for
                    // example level 8 gives 3. The seventh and eighth arguments use 1 and 2 here,
                    // where other arrows pass stealthDamageMod and 0.
                    shieldThrowTemp.Init(myTransform.right,
                        _creature.faction,
                        damage * attackDamageMod,
                        attackStunningMod,
                        1 + Mathf.FloorToInt(warStrAtck3 / 4f),
                        _creature is Character ? ((Character)_creature).CriticalChance : 1,
                        1,
                        2,
                        1 + Mathf.FloorToInt(warStrAtck3 / 4f),
                        SFXController.Instance, heavyArrowSound, this, null);
                    // Unlike the hunter branches, the shield throw calls ArchSpecial before
                    // returning.
                    ArchSpecial();
                    return;
                }
            }

            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right,
                _creature.faction,
                damage * attackDamageMod,
                attackStunningMod,
                arrowThroughs,
                _creature is Character ? ((Character)_creature).CriticalChance : 1,
                stealthDamageMod,
                0,
                1,
                SFXController.Instance, heavyArrowSound, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
        }
        else if (multiArch == 3)
        {
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right,
                _creature.faction,
                damage,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 3,
                _creature.faction,
                damage * 0.7f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 3,
                _creature.faction,
                damage * 0.7f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
        }
        else if (multiArch == 7)
        {
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(transform.right,
                _creature.faction,
                damage,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 5,
                _creature.faction,
                damage * 0.35f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 5,
                _creature.faction,
                damage * 0.35f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 3.5f,
                _creature.faction,
                damage * 0.5f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 3.5f,
                _creature.faction,
                damage * 0.5f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 2,
                _creature.faction,
                damage * 0.7f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 2,
                _creature.faction,
                damage * 0.7f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
        }
        else if (multiArch == 5)
        {
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right,
                _creature.faction,
                damage,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 4,
                _creature.faction,
                damage * 0.5f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 4,
                _creature.faction,
                damage * 0.5f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right + myTransform.up / 2,
                _creature.faction,
                damage * 0.7f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
            (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, arrowSpawnOffset, Quaternion.identity)
                    : Instantiate(arrowGo, arrowSpawnOffset, Quaternion.identity))
                .GetComponent<ArrowController>().Init(myTransform.right - myTransform.up / 2,
                _creature.faction,
                damage * 0.7f,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, false, this,
                _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);
        }
        #endregion 
        
        
        // Reached only by paths that did not return early: the plain single arrow, the spread
        // patterns and the unmatched multiArch values.
        ArchSpecial();
    }

    /// <summary>
    /// Re-initialises the outstanding thrown shield with a zero direction, zero damage, the Human
    /// faction and no SFX controller. It does nothing when no throw is held.
    /// </summary>
    public void ShieldThrowReturns()
    {
        // Unity's overloaded bool test is also false for an object that has already been
        // destroyed.
        if (shieldThrowTemp)
        {
            shieldThrowTemp.Init(Vector3.zero, c.Factions.Human, 0, 0, 0, 0, 0, 0, 0, null, false, this, null);
        }
    }

    /// <summary>
    /// Ends a shield throw: makes the right-hand sprite visible again (ArchEvent cleared it) and
    /// destroys the projectile. Clearing the reference makes later calls no-ops.
    /// </summary>
    public void ShieldThrowGet()
    {
        if (shieldThrowTemp)
        {
            ((Character)_creature).RightHandSprite.color = Color.white;
            Destroy(shieldThrowTemp.gameObject);
            shieldThrowTemp = null;
        }
    }

    /// <summary>
    /// Fires count arrows 0.14 s apart, halving damage each time. Example: base 100 with
    /// huntStrAtck2 = 10 gives 120, then 60, then 30 for three arrows. staing is 0 while the volley
    /// runs and 1 once it finishes.
    /// </summary>
    IEnumerator HUNTER_MultiArch(int count)
    {
        // Only the controlling side runs the volley.
        if(!controlled) yield break;
        float damage = _creature.Damage;
        // Players add their shield's armor before the per-level bonus is applied.
        if (this is PlayerController)
            damage += ((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor : 0;
        damage *= 1 + 0.02f * huntStrAtck2;
        // The direction is fixed at the start, but the spawn position is read again for every
        // arrow, so moving during the volley shifts later arrows without turning them.
        Vector2 shootDirection = myTransform.right;
        while (count > 0)
        {
            ArrowController narrow =
                (photonArrowSpawn
                    ? CustomPhotonNetwork.Instantiate(arrowGo.name, myTransform.position + myTransform.right / 8,
                        Quaternion.identity)
                    : Instantiate(arrowGo, myTransform.position + myTransform.right / 8, Quaternion.identity))
                .GetComponent<ArrowController>();
            // Each arrow has a 50% chance to use the heavy flag.
            narrow.Init(shootDirection,
                _creature.faction,
                damage,
                1,
                1,
                1,
                1,
                0,
                1,
                SFXController.Instance, Random.value < 0.5f, this, null);
            damage /= 2;
            // Set on every iteration, so it stays 0 for as long as the loop runs.
            staing = 0;
            count--;
            // The wait also follows the last arrow, so staing returns to 1 about 0.14 s after the
            // final shot.
            yield return new WaitForSeconds(0.14f);
        }

        staing = 1;
    }

    /// <summary>
    /// Rolls backward by speed units in local space. A zero speed does nothing; hunters are sent to
    /// FrontRollEvent instead; without attackSTPrice stamina, NoMana is called. Example: speed 2
    /// with archSpec3 = 5 becomes 2.6 before the wall check.
    /// </summary>
    public void BackRollEvent(float speed)
    {
        if (speed == 0)
            return;
        if (((Character)_creature).charClass == CharacterClasses.HUNTER) //front only
        {
            FrontRollEvent(speed);
            return;
        }

        if (_creature.ST_cur >= _creature.attackSTPrice)
        {
            speed *= 1 + 0.06f * archSpec3;
            _creature.ST_cur -= _creature.attackSTPrice;
            Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 2);
            RaycastHit2D hit2D;
            // Checks the path behind against obstaclesLayer, using the already boosted distance.
            if (hit2D = Physics2D.Raycast(myTransform.position, -myTransform.right, speed, obstaclesLayer))
            {
                // Shortens the roll to the distance to a point half a unit forward of the hit, so
                // a wall 1.5 units behind limits the roll to about 1.
                speed = Vector2.Distance(myTransform.position, hit2D.point + (Vector2)myTransform.right / 2);
            }

            // Translate defaults to self space, so -Vector2.right moves opposite to the current
            // facing.
            myTransform.Translate(-Vector2.right * speed);
            // A second burst marks where the roll ends and is removed after 0.5 s.
            Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 0.5f);
        }
        else
        {
            NoMana();
        }
    }

    /// <summary>
    /// Melee hit along the facing, reaching every object in range on the targets layer. Each hit is
    /// handled by the first matching component type: Creature, Container, ActivateOnAttack, then
    /// DestroyableWall.
    /// </summary>
    public void HunterAttack()
    {
        // Plays a random hit sound when any exist.
        if (_creature.HitSound.Length != 0)
            SFXController.Instance.PlaySFX(_creature.HitSound[Random.Range(0, _creature.HitSound.Length)],
                SFXController.Instance.transform.position);
        else if (_creature.HitSound.Length != 0)
            SFXController.Instance.PlaySFX(_creature.HitSound[0], SFXController.Instance.transform.position);
        // Costs a flat 2 stamina without checking what is available.
        _creature.ST_cur -= 2;
        // The reach is 2.3 times attackDistance; attackDistance 1 reaches 2.3 units.
        RaycastHit2D[] hit2DS = Physics2D.RaycastAll(transform.position, transform.right,
            _creature.attackDistance * 2.3f, targets);
        foreach (var hit in hit2DS)
        {
            // An exception on one hit is swallowed so that the remaining hits still get processed.
            try
            {

                // Line of sight is tested to the collider's offset centre in world space, not to
                // the transform origin.
                if (hit.transform.TryGetComponent(out Creature c) &&
                    !ObstacleToTarget(
                        hit.transform.TransformPoint(hit.collider.offset.x, hit.collider.offset.y, 0)))
                {
                    // Creatures of the same faction are skipped entirely.
                    if (c.faction != _creature.faction)
                    {
                        // Overwrites the target's stunningMod before damage is applied.
                        c.stunningMod = attackStunningMod;
                        if (this is AIController)
                            if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                                c.AddPoison(AttackDebuff);

                        if (this is AIController)
                            if (((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE))
                                if (_creature.HP_cur < _creature.HP_max)
                                {
                                    // Vampire AIs heal half their base damage per enemy hit, but
                                    // only while below max HP.
                                    _creature.HP_cur += _creature.Damage / 2;
                                    PopupTextManager.Instance.CreatePopupText(
                                        CameraController.Instance.cam.WorldToScreenPoint(myTransform.position),
                                        "+" + Mathf.CeilToInt(_creature.Damage / 2), Color.green);
                                }

                        // Weapon damage is added only for players.
                        float damage = _creature.Damage * attackDamageMod + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0);
                        // A new roll is made for every creature hit.
                        float rnd = Random.value;
                        if (_creature is Character)
                            if (((Character)_creature).charClass == CharacterClasses.HUNTER)
                                if (hunterSkill_Speed == HunterSkillsSpeed.huntAtckBlood)
                                    if (damage >= c.HP_cur && rnd < 0.7f + 0.01f * huntSpAtck2)
                                    {
                                        // Kill heal: when damage is at least the target's current
                                        // HP and the roll passes. Example: huntSpAtck2 = 10 gives
                                        // an 80% chance to heal 30% of the target's max HP.
                                        _creature.HP_cur += c.HP_max * (0.2f + 0.01f * huntSpAtck2);
                                        PopupTextManager.Instance.CreatePopupText(
                                            CameraController.Instance.cam.WorldToScreenPoint(myTransform.position),
                                            "+" + Mathf.CeilToInt(c.HP_max * (0.2f + 0.01f * huntSpAtck2)), Color.green);
                                    }


                        // Stun attacks skip boss mobs; every other creature gets the creature's
                        // stuning effect.
                        if (stunAttack)
                            if (c is Mob)
                            {
                                 if(((Mob)c).mobPriority != Mob.MobPriority.boss)
                                    c.AddEffect(_creature.stuning, true, false);
                            }
                            else                    
                                c.AddEffect(_creature.stuning, true, false);

                        // Critical chance is 1 for creatures that are not Characters, and weapon
                        // effects are passed only when a weapon is equipped.
                        c.SetDamage(damage, _creature is Character ? ((Character)_creature).CriticalChance : 1, false, this,
                            false, false, null,  
                            _creature is Character && ((Character)_creature).Weapon ? ((Character)_creature).Weapon.effects : null);

                        // Pushes the target 0.75 away from the attacker's position after the
                        // damage.
                        c.ctrl.PushMeFromPoint(myTransform.position, 0.75f);
                    }
                }
                else if (hit.transform.TryGetComponent(out Container container) &&
                         !ObstacleToTarget(
                             hit.transform.TransformPoint(hit.collider.offset.x, hit.collider.offset.y, 0), false))
                {
                    // Characters with a weapon pass whether that weapon has the destroyContainers
                    // effect.
                    if (_creature is Character && ((Character)_creature).Weapon)
                    {
                        if (container.DamageParticles)
                        {
                            // Particles are spawned at the ray's hit point and removed after one
                            // second.
                            var dd = Instantiate(container.DamageParticles, hit.point, Quaternion.identity);
                            Destroy(dd, 1);
                        }

                        container.SetDamage(1, this is AIController,
                            Creature.WeaponEffects_Contains(((Character)_creature).Weapon.effects, WeaponEffects.destroyContainers),
                            _creature.BoltEntityCreature.entity);
                    }
                    else
                    {
                        if (container.DamageParticles)
                        {
                            var dd = Instantiate(container.DamageParticles, hit.point, Quaternion.identity);
                            Destroy(dd, 1);
                        }

                        // Without a weapon the hit counts as 1 damage and never destroys outright;
                        // the null-conditional lets a creature with no BoltEntityCreature pass
                        // null.
                        container.SetDamage(1, this is AIController, false, _creature.BoltEntityCreature?.entity);
                    }
                }
                else if (hit.transform.TryGetComponent(out ActivateOnAttack activate) &&
                         !ObstacleToTarget(hit.transform.position))
                {
                    // Activators receive the attacking creature itself.
                    activate.SetDamage(_creature);
                }
                else if (hit.transform.TryGetComponent(out DestroyableWall destroyableWall))
                {
                    // Walls take 1 damage from this position and have no line-of-sight check.
                    destroyableWall.SetDamage(1, myTransform.position);
                }
            }
            #pragma warning disable CS0168
            catch { }
            #pragma warning restore CS0168
        }
    }

    /// <summary>
    /// Only a press acts; it fires the animator trigger for the chosen special skill. A release, or
    /// any other skill value, does nothing.
    /// </summary>
    public void HunterSpecial(bool press)
    {
        if (press)
        {
            if (hunterSkill_Special == HunterSkillsSpecial.huntDefBack)
            {
                anim.SetTrigger("BackRoll");
            }
            else if (hunterSkill_Special == HunterSkillsSpecial.huntSpecThrow)
            {
                anim.SetTrigger("knives360");
            }
            else if (hunterSkill_Special == HunterSkillsSpecial.huntSpecSign)
            {
                anim.SetTrigger("hunterSpec");
            }
        }
    }
}
