/*
 * Keeps one character's skill levels for six class skill trees and turns them into combat
 * behaviour. The levels come either from a colon-separated integer string (the RPC loader) or from
 * FileBasedPrefs, where the equipped weapon type decides which trees are read. Attack and
 * AttackRPC then read those levels to set the per-attack modifiers and animator triggers, guarded
 * by stamina and a cooldown. Block, ArchSpecial, ExplosionEvent and ChangeAlpha/AlphaOff handle
 * the block and special skills, sharing the stealth flag and speed_mod. UpdateTick handles a held
 * special key: after 0.75 seconds it sacrifices the weakest spawned mob.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Controller : MonoBehaviour
{
    #region Prefs LOAD

    /// <summary>
    /// Fills every skill level field from a colon-separated list of integers. Tokens that fail to
    /// parse are dropped rather than kept as zero, so every later value moves one slot earlier; for
    /// example "5:x:3" gives the list [5, 3]. The fields are read by position, 51 in total, so the
    /// string must hold at least 51 integers or the list indexer throws.
    /// </summary>
    public void LoadPlayerPrefs_RPC(string value)
    {
        List<int> list = new List<int>();
        int value_int;
        foreach (string savesStr in value.Split(':'))
            if (int.TryParse(savesStr, out value_int))
                list.Add(value_int);

        // value_int is reused here: it was the parse buffer and now becomes the read cursor into
        // the list.
        value_int = 0;

        warSpAtck1 = list[value_int];
        value_int++;
        warSpAtck2 = list[value_int];
        value_int++;
        warSpAtck3 = list[value_int];
        value_int++;
        // The strong-attack slots are read as 1, 3, 2, the same order LoadPrefs reads its warrior
        // keys in, so a string written in that order lands in the same fields.
        warStrAtck1 = list[value_int];
        value_int++; 
        // Slot five of the warrior block goes to warStrAtck3, not warStrAtck2.
        warStrAtck3 = list[value_int];
        value_int++;
        warStrAtck2 = list[value_int];
        value_int++;
        warSpec3 = list[value_int];
        value_int++;
        archSpAtck1 = list[value_int];
        value_int++;
        archSpAtck2 = list[value_int];
        value_int++;
        archSpAtck3 = list[value_int];
        value_int++;
        archStrAtck1 = list[value_int];
        value_int++;
        archStrAtck2 = list[value_int];
        value_int++;
        archStrAtck3 = list[value_int];
        value_int++;
        archSpec1 = list[value_int];
        value_int++;
        archSpec2 = list[value_int];
        value_int++;
        archSpec3 = list[value_int];
        value_int++;
        wizSpAtck1 = list[value_int];
        value_int++;
        wizSpAtck2 = list[value_int];
        value_int++;
        wizSpAtck3 = list[value_int];
        value_int++;
        wizStrAtck1 = list[value_int];
        value_int++;
        wizStrAtck2 = list[value_int];
        value_int++;
        wizStrAtck3 = list[value_int];
        value_int++;
        wizSpec1 = list[value_int];
        value_int++;
        wizSpec2 = list[value_int];
        value_int++;
        huntSpAtck1 = list[value_int];
        value_int++;
        huntSpAtck2 = list[value_int];
        value_int++;
        huntSpAtck3 = list[value_int];
        value_int++;
        huntStrAtck1 = list[value_int];
        value_int++;
        huntStrAtck2 = list[value_int];
        value_int++;
        huntStrAtck3 = list[value_int];
        value_int++;
        huntSpec1 = list[value_int];
        value_int++;
        huntSpec2 = list[value_int];
        value_int++;
        huntSpec3 = list[value_int];
        value_int++;
        bersSpAtck1 = list[value_int];
        value_int++;
        bersSpAtck2 = list[value_int];
        value_int++;
        bersSpAtck3 = list[value_int];
        value_int++;
        bersStrAtck1 = list[value_int];
        value_int++;
        bersStrAtck2 = list[value_int];
        value_int++;
        bersStrAtck3 = list[value_int];
        value_int++;
        bersSpec1 = list[value_int];
        value_int++;
        bersSpec2 = list[value_int];
        value_int++;
        bersSpec3 = list[value_int];
        value_int++;
        necrSpAtck1 = list[value_int];
        value_int++;
        necrSpAtck2 = list[value_int];
        value_int++;
        necrSpAtck3 = list[value_int];
        value_int++;
        necrStrAtck1 = list[value_int];
        value_int++;
        necrStrAtck2 = list[value_int];
        value_int++;
        necrStrAtck3 = list[value_int];
        value_int++;
        necrSpec1 = list[value_int];
        value_int++;
        necrSpec2 = list[value_int];
        value_int++;
        necrSpec3 = list[value_int];
    }

    /// <summary>
    /// Reads skill levels from FileBasedPrefs, but only for the trees that match the equipped
    /// weapon. Swords load the warrior, hunter and berserker trees, bows load the archer tree, and
    /// stuffs load the wizard and necromancer trees. Fields of the trees that are not read keep
    /// whatever values they already had.
    /// </summary>
    public void LoadPrefs()
    {
        WeaponTypes weaponCur = GetComponent<Character>().weaponType;

        if (weaponCur == WeaponTypes.swords)
        {
            #region war spellbook
            // When no level is saved, the first skill of each tree falls back to 1 and most of the
            // others fall back to 0.
            warSpAtck1 = FileBasedPrefs.GetInt("skill_spdAtck", 1);
            warSpAtck2 = FileBasedPrefs.GetInt("skill_spdAtckStun", 0);
            warSpAtck3 = FileBasedPrefs.GetInt("skill_spdAtckDmg", 0);
            warStrAtck1 = FileBasedPrefs.GetInt("skill_strAtck", 1);
            warStrAtck3 = FileBasedPrefs.GetInt("skill_strAtckRange", 0);
            warStrAtck2 = FileBasedPrefs.GetInt("skill_strAtck360", 0);
            warSpec3 = FileBasedPrefs.GetInt("blockWalkable", 0);
            #endregion
        }

        if (weaponCur == WeaponTypes.bows)
        {
            #region archer spellbook
            archSpAtck1 = FileBasedPrefs.GetInt("skill_spdArch", 1);
            archSpAtck2 = FileBasedPrefs.GetInt("skill_spdArchSpeed", 0);
            archSpAtck3 = FileBasedPrefs.GetInt("skill_spdArchMulti", 0);
            archStrAtck1 = FileBasedPrefs.GetInt("skill_strArch", 1);
            archStrAtck2 = FileBasedPrefs.GetInt("skill_strAtckSniper", 0);
            archStrAtck3 = FileBasedPrefs.GetInt("skill_strArchThrough", 0);
            archSpec1 = FileBasedPrefs.GetInt("skill_spcArchHide", 1);
            archSpec2 = FileBasedPrefs.GetInt("skill_spcArchExpl", 0);
            archSpec3 = FileBasedPrefs.GetInt("skill_spcArchRoll", 0);
            #endregion
        }

        if (weaponCur == WeaponTypes.stuffs)
        {
            #region wizard spellbook
            wizSpAtck1 = FileBasedPrefs.GetInt("skill_wizFireball", 1);
            wizSpAtck2 = FileBasedPrefs.GetInt("skill_wizLightball", 0);
            wizSpAtck3 = FileBasedPrefs.GetInt("skill_wizLightblade", 0);
            wizStrAtck1 = FileBasedPrefs.GetInt("skill_wizControl", 1);
            wizStrAtck2 = FileBasedPrefs.GetInt("skill_wizPoison", 0);
            // The heal skill is an exception among the strong wizard attacks: it defaults to level
            // 1, while the other two default to 0.
            wizStrAtck3 = FileBasedPrefs.GetInt("skill_wizHeal", 1);
            wizSpec1 = FileBasedPrefs.GetInt("skill_wizInferno", 0);
            wizSpec2 = FileBasedPrefs.GetInt("skill_wizBlackFire", 0);
            #endregion
        }

        if (weaponCur == WeaponTypes.swords)
        {
            #region hunter spellbook
            huntSpAtck1 = FileBasedPrefs.GetInt("skill_huntAtckSpd", 1);
            huntSpAtck2 = FileBasedPrefs.GetInt("skill_huntAtckBlood", 0);
            huntSpAtck3 = FileBasedPrefs.GetInt("skill_huntAtckRange", 0);
            huntStrAtck1 = FileBasedPrefs.GetInt("skill_huntArchMain", 1);
            huntStrAtck2 = FileBasedPrefs.GetInt("skill_huntArchMulti", 0);
            huntStrAtck3 = FileBasedPrefs.GetInt("skill_huntArchStun", 0);
            huntSpec1 = FileBasedPrefs.GetInt("skill_huntSpecStep", 1);
            huntSpec2 = FileBasedPrefs.GetInt("skill_huntSpecThrow", 0);
            huntSpec3 = FileBasedPrefs.GetInt("skill_huntSpecSign", 0);
            #endregion
        }

        if (weaponCur == WeaponTypes.swords)
        {
            #region berserker spellbook
            bersSpAtck1 = FileBasedPrefs.GetInt("skill_bersAtckStun", 1);
            bersSpAtck2 = FileBasedPrefs.GetInt("skill_bersAtckDefence", 0);
            bersSpAtck3 = FileBasedPrefs.GetInt("skill_bersAtckBloodMP", 0);
            bersStrAtck1 = FileBasedPrefs.GetInt("skill_bersStrRotate", 1);
            bersStrAtck2 = FileBasedPrefs.GetInt("skill_bersStrRandom", 0);
            bersStrAtck3 = FileBasedPrefs.GetInt("skill_bersStrRangeOnce", 0);
            bersSpec1 = FileBasedPrefs.GetInt("skill_bersSpecAngry", 1);
            bersSpec2 = FileBasedPrefs.GetInt("skill_bersSpecMad", 0);
            bersSpec3 = FileBasedPrefs.GetInt("skill_bersSpecBloodHP", 0);
            #endregion
        }

        if (weaponCur == WeaponTypes.stuffs)
        {
            #region necro spellbook
            necrSpAtck1 = FileBasedPrefs.GetInt("skill_necrSpd_DarkSphere", 1);
            necrSpAtck2 = FileBasedPrefs.GetInt("skill_necrSpd_Flame", 0);
            necrSpAtck3 = FileBasedPrefs.GetInt("skill_necrSpd_Soul", 0);
            necrStrAtck1 = FileBasedPrefs.GetInt("skill_necrStr_Spawner", 1);
            necrStrAtck2 = FileBasedPrefs.GetInt("skill_necrStr_Blood", 0);
            necrStrAtck3 = FileBasedPrefs.GetInt("skill_necrStr_Ress", 0);
            necrSpec1 = FileBasedPrefs.GetInt("skill_necrSpec_Skeletons", 1);
            necrSpec2 = FileBasedPrefs.GetInt("skill_necrSpec_Archers", 0);
            necrSpec3 = FileBasedPrefs.GetInt("skill_necrSpec_Zombies", 0);
            #endregion
        }

        // Only the owning, connected entity that has a CharacterPhotonController is asked to
        // refresh its stats after the reload. Offline the new levels simply stay local.
        if (BoltNetwork.IsConnected && GetComponent<BoltEntity>().IsOwner &&
            GetComponent<CharacterPhotonController>())
            GetComponent<CharacterPhotonController>()
                .UpdateCharacterStats();

    }
    #endregion

    /// <summary>
    /// Casts a 2D ray from this creature toward target, with a length equal to the distance between
    /// them, so anything beyond the target is ignored. It returns true when a collider is hit. With
    /// checkOnlyView the layer mask also includes the destructible obstacles; otherwise only
    /// obstaclesLayer can block.
    /// </summary>
    public bool ObstacleToTarget(Vector3 target, bool checkOnlyView = true)
    {
        bool collision = Physics2D.Raycast(myTransform.position, target - myTransform.position,
            Vector2.Distance(myTransform.position, target), checkOnlyView ? destrObstaclesLayer | obstaclesLayer : (int)obstaclesLayer);

        // In debug mode the checked line is drawn red when something blocks it and green when it
        // is clear.
        if (debugController)
            Debug.DrawLine(transform.position, target, collision ? Color.red : Color.green);

        return collision;
    }


    #region tick
    //m-m-m-m-m-m-m-m- NET TICK AND UPDATE METHODs -m-m-m-m--m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-m-

    public void UpdateTick()
    {

        // Uncontrolled instances skip all tick logic.
        if (!controlled)
            return;


        // specTimePress keeps growing while the special key is held. It is compared against a 0.75
        // second threshold.
        if (specPressed)
        {
            specTimePress += Time.deltaTime;

            // specTimeDestroyed lets the sacrifice happen once per hold. This method sets it but
            // never clears it. The guard also needs the first list entry to be non-null.
            if (specTimePress > 0.75f && !specTimeDestroyed && SpawnedMobs.Count >= 1 &&
                SpawnedMobs[0] != null)
            {
                int index = 0;

                // Looks for the mob with the lowest HP_cur using a strict less-than, so on ties
                // the earliest mob wins. Because hpMem starts at 999, mobs with 999 HP or more
                // never replace the default index 0.
                if (SpawnedMobs.Count > 1)
                {
                    float hpMem = 999;

                    for (int i = 0; i < SpawnedMobs.Count; i++)
                    {
                        if (SpawnedMobs[i].GetComponent<Creature>().HP_cur < hpMem)
                        {
                            hpMem = SpawnedMobs[i].GetComponent<Creature>().HP_cur;
                            index = i;
                        }
                    }

                }

                // When networked, the mob is removed through BoltNetwork.Destroy. Offline, it
                // takes damage equal to its own current HP.
                if (BoltNetwork.IsConnected)
                    BoltNetwork.Destroy(SpawnedMobs[index]);
                else
                    SpawnedMobs[index].GetComponent<Creature>().SetDamage(SpawnedMobs[index].GetComponent<Creature>().HP_cur, 1f, false, null, false, false, null, null, 100f);

                // The list is refreshed right after the removal, so later ticks do not see the
                // sacrificed mob.
                UpdateSpawnedMobsList();
                specTimeDestroyed = true;
            }
        }

    }


    public void FixedUpdateTick()
    {

    }
    //-----------------------XxX-----------------------------

    public virtual void OnDamage()
    {

    }
    #endregion

    #region attack
    /// <summary>
    /// Entry point for an attack by skill index. When networked with an attached entity, only the
    /// owner sends the attack event and then also runs the attack locally; non-owners return and do
    /// nothing here. Offline, or with the entity not attached, the attack runs locally at once.
    /// </summary>
    public void Attack(int index = 0)
    {
        if (BoltNetwork.IsConnected && _creature.BoltEntityCreature.entity.IsAttached)
        {
            if (_creature.BoltEntityCreature.entity.IsOwner)
                GetComponent<CreaturePhotonController>().SendEvent_Attack(index);
            else
                return;
        }

        AttackRPC(index);
    }

    /// <summary>
    /// Plays the attack chosen by index. It first requires an animator, positive staing and an
    /// elapsed cooldown. Each attack starts from reset baseline modifiers, and the case then
    /// overrides the ones its skill changes.
    /// </summary>
    public void AttackRPC(int index)
    {
        if (anim == null)
            return;

        // Attacking breaks stealth, but only 0.5 seconds later through AlphaOff. Code below that
        // tests stealth, such as the sniper shot, still sees it as on.
        if (stealth)
            Invoke("AlphaOff", 0.5f);

        if (staing > 0f && nextAttack < Time.time)
        {
            // These resets stop one attack's bonuses from carrying into the next one. The stealth
            // damage, slow and defence-debuff chances are set only by their own cases and are not
            // reset here.
            attackDamageMod = 1f;
            attackStunningMod = 1f;
            rangeMod = 1f + _creature.rangeMod;
            multiArch = 1;
            attackSpeedMod = 1f;
            attackDistanceMod = 1f;
            arrowThroughs = 1;
            stunAttack = false;

            switch (index)
            {
                #region WARRRIOR
                // Damage grows 3% per skill level and scales to 65% when stamina does not exceed
                // the attack price. For example, level 10 gives 1.3 with enough stamina and 1 +
                // 0.3 × 0.65 = 1.195 without.
                case 0:     //attack Fast
                    attackDamageMod = 1f + 0.030f * warSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    // AI creatures that are not bosses, not on the player faction and have
                    // defaultAttackAnimation off play the slow attack animation instead.
                    if (this is AIController && !(this is BossAI) && !((AIController)this).defaultAttackAnimation && _creature.faction != c.Factions.player)
                        anim.SetTrigger("AttackSlow");
                    else
                        anim.SetTrigger("Attack");

                    break;

                case 1:     //attack stun
                    attackDamageMod = 1f + 0.030f * warSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    if (this is AIController && !(this is BossAI) && !((AIController)this).defaultAttackAnimation && _creature.faction != c.Factions.player)
                        anim.SetTrigger("AttackSlow");
                    else
                        anim.SetTrigger("Attack");

                    break;

                case 2:     //attack add dmg
                    attackDamageMod = 1f + 0.030f * warSpAtck3 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    if (this is AIController && !(this is BossAI) && !((AIController)this).defaultAttackAnimation && _creature.faction != c.Factions.player)
                        anim.SetTrigger("AttackSlow");
                    else
                        anim.SetTrigger("Attack");

                    break;

                // Needs stamina above the attack price. Otherwise NoMana runs, yet the cooldown at
                // the end is still started.
                case 3:     //attackStrong
                    if (_creature.ST_cur > _creature.attackSTPrice)
                    {
                        anim.SetTrigger("AttackStr");
                        attackDamageMod = 1.85f + 0.05f * warStrAtck1;
                    }
                    else
                        NoMana();


                    break;

                case 4:     //attackStrongRange
                    // AI users do a wider, slower strong swing, while players throw the explosive
                    // skill instead, which needs 1.4 times the attack price. Example for AI at
                    // level 10: damage 2.0 and range 1.45 × (1 + rangeMod).
                    if (this is AIController)
                    {
                        attackSpeedMod = 1.4f;
                        attackDamageMod = 1.5f + 0.05f * warStrAtck2;
                        rangeMod = (1.15f + 0.03f * warStrAtck2) * (1f + _creature.rangeMod);
                        anim.SetTrigger("AttackStr");
                    }
                    else
                    {
                        if (_creature.ST_cur > _creature.attackSTPrice * 1.4f)
                            anim.SetTrigger("ArchExpl");
                        else
                            NoMana();
                    }
                    break;

                case 5:     //attackStrongRangeBall
                    // AI users get a 360-degree swing whose stun shrinks as the level rises: level
                    // 10 gives damage 2.1, range 1.57 × (1 + rangeMod) and stun 0.5.
                    // attackDistanceMod is set to 0 for this swing.
                    if (this is AIController)
                    {
                        attackDistanceMod = 0f;
                        attackDamageMod = 1.6f + 0.05f * warStrAtck3;
                        rangeMod = (1.27f + 0.03f * warStrAtck3) * (1f + _creature.rangeMod);
                        attackStunningMod = 0.6f - 0.01f * warStrAtck3;
                        anim.SetTrigger("Attack360");
                    }
                    else
                    {
                        // For players, pressing again while a shield is out recalls it instead of
                        // throwing another one, and this path costs no stamina check.
                        if (shieldThrowTemp != null)  //delete thrown shield if we are trying to throw new one
                            ShieldThrowReturns();

                        else if (_creature.ST_cur > _creature.attackSTPrice)
                            anim.SetTrigger("Arch");
                        else
                            NoMana();
                    }
                    break;

                #endregion
                #region ARCHER
                case 9:     //attackArchSpd
                    anim.SetTrigger("Arch");
                    break;

                // Speed bonus in two bands: below level 15 it is 1.1 + 0.05 × level; from 15 up it
                // is 1.85 + 0.03 × (level − 15). The band is picked from the raw level, while the
                // formula uses the stamina-scaled level. So level 20 gives 2.0 with stamina, but
                // 1.85 + 0.03 × (13 − 15) = 1.79 without.
                case 10:     //attackArchSpd
                    if (archSpAtck2 < 15)
                        attackSpeedMod = 1.1f + 0.05f * archSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    else
                        attackSpeedMod = 1.85f + 0.03f * ((archSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f) - 15));

                    anim.SetTrigger("Arch");
                    break;

                case 11:    //Multishot
                    // Only players get the spread. Levels 0–9 fire 3 arrows, 10–19 fire 5, and 20
                    // or more fire 7, all at 0.75 speed. AI keeps the single arrow set by the
                    // reset.
                    if (this is PlayerController)
                    {
                        attackSpeedMod = 0.75f;

                        if (archSpAtck3 < 10)
                            multiArch = 3;
                        else if (archSpAtck3 < 20)
                            multiArch = 5;
                        else
                            multiArch = 7;
                    }

                    anim.SetTrigger("Arch");
                    break;

                case 12:    //StrongShoot
                    // The strong archer shots need stamina above twice the attack price.
                    if (_creature.ST_cur > _creature.attackSTPrice * 2)
                    {
                        attackSpeedMod = 1.15f;

                        anim.SetTrigger("ArchStr");
                    }
                    else
                        NoMana();
                    break;

                case 13:    //StrongShootSniper
                    if (_creature.ST_cur > _creature.attackSTPrice * 2)
                    {
                        // The sniper bonus of 5% per level is added on top of the reset 1.0 only
                        // while stealthed, and stealth is still on at this point; see the delayed
                        // AlphaOff above.
                        if (stealth)
                            attackDamageMod += 0.05f * archStrAtck2;

                        attackSpeedMod = 0.7f;
                        attackStunningMod = 1.3f;
                        stealthDamageMod = 2f;
                        anim.SetTrigger("ArchStr");
                    }
                    else
                        NoMana();
                    break;

                case 14:    //StrongShootThrough
                    if (_creature.ST_cur > _creature.attackSTPrice * 2f)
                    {
                        attackDamageMod = 1;
                        // arrowThroughs 2 lets the arrow go through one target, compared with the
                        // reset value of 1.
                        arrowThroughs = 2;
                        anim.SetTrigger("ArchStr");
                    }
                    else
                        NoMana();
                    break;

                #endregion

                #region WIZARD

                // The wizard cases only pick an animation trigger. No wizard skill level is read
                // in this method.
                case 18:     //attackfireball
                    anim.SetTrigger("WizAtckSpd");

                    break;

                case 19:     //ligtbullet
                    anim.SetTrigger("WizAtckSpd");

                    break;

                case 20:     //lightbladeAttack
                    anim.SetTrigger("WizAtckSpd");

                    break;

                case 21:     //metalAttack(push)

                    anim.SetTrigger("WizStr");
                    break;

                case 22:     //GroundAttack(poison)

                    anim.SetTrigger("WizStr");
                    break;

                case 23:     //healingAttack(heal)

                    anim.SetTrigger("WizStr");
                    break;

                #endregion


                #region HUNTER
                // Hunter melee: 5% per level for the forward and ranged swings, and 3% per level
                // for case 28, all scaled by the same 0.65 stamina factor.
                case 27:     //attackForward
                    attackDamageMod = 1f + 0.05f * huntSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    anim.SetTrigger("attackForward");
                    break;

                case 28:     //attackBackRoll
                    attackDamageMod = 1f + 0.03f * huntSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    anim.SetTrigger("attackForward");
                    break;

                case 29:     //attackBackRoll
                    attackDamageMod = 1f + 0.05f * huntSpAtck3 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    // For example, huntSpAtck3 = 10 gives range (1.15 + 0.3) × (1 + rangeMod) =
                    // 1.45 × (1 + rangeMod).
                    rangeMod = (1.15f + 0.03f * huntSpAtck3) * (1f + _creature.rangeMod);

                    anim.SetTrigger("AttackStr");
                    break;

                case 30:     //ArchMain
                    anim.SetTrigger("Arch");
                    break;

                case 31:     //ArchMulti
                    // The multi-shot needs 1.5 times the attack price.
                    if (_creature.ST_cur > _creature.attackSTPrice * 1.5f)
                        anim.SetTrigger("ArchStr");
                    else
                        NoMana();

                    break;

                case 32:     //ArchInvis
                    anim.SetTrigger("Arch");
                    break;

                #endregion

                #region BERSERK

                case 36:     //attackslow
                    attackDamageMod = 1f + 0.05f * bersSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    // The slow chance starts at 15% and adds 3% per level, scaled by stamina.
                    // Level 5 with enough stamina gives 0.30.
                    slowlyChance = 0.15f + 0.03f * bersSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    if (this is AIController && !(this is BossAI) && !((AIController)this).defaultAttackAnimation && _creature.faction != c.Factions.player)
                        anim.SetTrigger("AttackSlow");
                    else
                        anim.SetTrigger("Attack");

                    break;

                case 37:     //attackDeff
                    attackDamageMod = 1f + 0.04f * bersSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    // The defence-debuff chance uses the same form as the slow chance: 15% plus 3%
                    // per scaled level.
                    defenceDebuffChance = 0.15f + 0.03f * bersSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    if (this is AIController && !(this is BossAI) && !((AIController)this).defaultAttackAnimation && _creature.faction != c.Factions.player)
                        anim.SetTrigger("AttackSlow");
                    else
                        anim.SetTrigger("Attack");

                    break;

                case 38:     //attackHP
                    attackDamageMod = 1f + 0.06f * bersSpAtck3 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    if (this is AIController && !(this is BossAI) && !((AIController)this).defaultAttackAnimation && _creature.faction != c.Factions.player)
                        anim.SetTrigger("AttackSlow");
                    else
                        anim.SetTrigger("Attack");

                    break;

                case 39:     //attackRotate
                    // The rotating attack is handed off to BersRotateAttackLoop and sets no
                    // modifiers here.
                    BersRotateAttackLoop(true);
                    break;

                case 40:     //attackAngry

                    anim.SetTrigger("DarkOn");
                    break;

                case 41:     //attackOnce

                    attackSpeedMod = 0.8f;
                    // Example at level 10: damage 1.75, range 1.28 × (1 + rangeMod), at 0.8 speed.
                    attackDamageMod = 1.25f + 0.05f * bersStrAtck3;
                    rangeMod = (1.08f + 0.02f * bersStrAtck3) * (1f + _creature.rangeMod);
                    anim.SetTrigger("AttackStr");
                    break;

                #endregion

                #region NECROMANT
                case 45:     //attackDarkBall
                    // Necromancer damage is 2% per level for the dark ball and 3% per level for
                    // the fireball. Indexes not listed here fall through with only the reset
                    // modifiers and no trigger.
                    attackDamageMod = 1f + 0.02f * necrSpAtck1 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    anim.SetTrigger("WizAtckSpd");

                    break;

                case 47:     //fireball
                    attackDamageMod = 1f + 0.03f * necrSpAtck2 * (_creature.ST_cur > _creature.attackSTPrice ? 1f : 0.65f);
                    anim.SetTrigger("WizAtckSpd");

                    break;
                #endregion
            }

            // The cooldown starts for every attack that passed the guard, including ones that
            // ended in NoMana or matched no case.
            nextAttack = Time.time + _creature.attackCD;
        }
    }

    public void PlayBowSFX()
    {
        // Plays the creature's BowSound at this creature's position through SFXController.
        SFXController.Instance.PlaySFX(_creature.BowSound, myTransform.position);
    }

    #endregion

    #region block
    /// <summary>
    /// Drives the Block animator flag on both press and release. Warrior characters also get one
    /// shield effect, chosen by warriorSkill_Special, and only on press.
    /// </summary>
    public void Block(bool press)
    {
        anim.SetBool("Block", press);

        if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.WARRIOR)
        {
            switch (warriorSkill_Special)
            {
                case WarriorSkillsSpecial.spec1_block:
                    if (press)
                        _creature.AddEffect(shield_Mirror, true);
                    break;
                case WarriorSkillsSpecial.spec2_getPain:
                    if (press)
                        _creature.AddEffect(shield_PushOnDamage, true);
                    break;
                case WarriorSkillsSpecial.spec3_hollowBlock:
                    if (press)
                        _creature.AddEffect(shield_UndeadStun, true);
                    break;
            }

            // Any shield still out is recalled on both press and release.
            if (shieldThrowTemp)
            {
                ShieldThrowReturns();
            }

        }
    }
    #endregion

    #region special skill

    /// <summary>
    /// Runs the archer special chosen by the player's custom skill if one is set, otherwise by
    /// archerSkill_Special. Each option acts only when press is true, so the default call does
    /// nothing.
    /// </summary>
    public void ArchSpecial(bool press = false)
    {
        ArcherSkillsSpecial classSpec;

        if (this is PlayerController && ((PlayerController)this).customSkill_Spec)
            classSpec = (ArcherSkillsSpecial)((PlayerController)this).customSkill_Spec.enumIndex;
        else
            classSpec = archerSkill_Special;

        switch (classSpec)
        {
            case ArcherSkillsSpecial.hide:
                if (press)
                {
                    // Hiding drops speed to 20% and starts the DarkOn animation.
                    speed_mod = 0.2f;
                    anim.SetTrigger("DarkOn");
                }
                break;
            case ArcherSkillsSpecial.roll:
                if (press)
                    anim.SetTrigger("BackRoll");

                break;
            case ArcherSkillsSpecial.explosion:
                if (press)
                    anim.SetTrigger("ArchExpl");

                break;
        }


    }

    /// <summary>
    /// A coroutine that clears stealth after 0.15 seconds. It does not touch sprite alpha or
    /// speed_mod.
    /// </summary>
    IEnumerator StealthTimeOut()
    {
        yield return new WaitForSeconds(0.15f);
        stealth = false;
    }

    /// <summary>
    /// Applies an area burst. It does nothing but NoMana when stamina is below the attack price.
    /// The archer branch also covers any creature that is not a Character, and warriors get their
    /// own branch.
    /// </summary>
    public void ExplosionEvent(int index)
    {
        if (_creature.ST_cur < _creature.attackSTPrice)
        {
            NoMana();
            return;
        }

        #region archer
        if (!(_creature is Character) || ((Character)_creature).charClass == CharacterClasses.ARCHER)
        {
            float stunTime = 1f;

            // Index 0 is the paid version: it costs twice the attack price, spawns the cloud and
            // stuns for only 0.35 seconds. Other indexes cost nothing here and stun for 1 second.
            if (index == 0)
            { 
                _creature.ST_cur -= _creature.attackSTPrice * 2f;
                Instantiate(ExplClouds, myTransform.position, Quaternion.identity);
                stunTime = 0.35f;
            }

            // The radius grows 5% per archSpec2 level, and each enemy in it takes 0.5 + 0.05 ×
            // level damage.
            foreach (Collider2D target in Physics2D.OverlapCircleAll(myTransform.position, explRadius * (1f + 0.05f * archSpec2)))
                if (target.GetComponent<Creature>() != null)
                {
                    Creature cret = target.GetComponent<Creature>();
                    if (cret.faction != _creature.faction)
                    {
                        cret.stunningMod = stunTime;
                        cret.SetDamage(0.5f + archSpec2 * 0.05f, 1, false, this, true, false, null, null, 0f);

                        //chance
                        if (UnityEngine.Random.value < archSpec2 / 40)
                        {
                            // Bosses never receive the stun effect.
                            if (!(cret is Mob) || ((Mob)cret).mobPriority != Mob.MobPriority.boss)
                                cret.AddEffect(_creature.stuning, true);
                        }

                        // Enemies are pushed away from the centre of the blast.
                        cret.ctrl.PushMeFromPoint(myTransform.position, 0.8f);
                    }
                }
        }
        #endregion

        #region warrior

        else if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.WARRIOR)
        {
            // The warrior burst costs twice the attack price and removes its cloud after one
            // second.
            SFXController.Instance.PlaySFX(_creature.BowSound, myTransform.position);

            _creature.ST_cur -= _creature.attackSTPrice * 2f;
            Destroy(Instantiate(ExplClouds, myTransform.position, Quaternion.identity), 1f);

            float baseDmg = 0.01f + Mathf.FloorToInt(warStrAtck2 / 50) / 2;

            foreach (Collider2D target in
                Physics2D.OverlapCircleAll(myTransform.position,
                    explRadius * 1.5f))
            {
                // Creatures need a clear view, where destructible obstacles also block. A creature
                // that fails this check falls through to the container and trigger tests below.
                if (target.GetComponent<Creature>() != null  && !ObstacleToTarget(target.transform.position))
                {
                    Creature cret = target.GetComponent<Creature>();
                    // Only enemies flagged lockAsTarget are hit. Their damage is a fraction of
                    // HP_max, and the stun chance is 20% plus 1% per warStrAtck2 level, so level
                    // 10 gives 30%.
                    if (cret.faction != _creature.faction && cret.lockAsTarget)
                    {
                        cret.SetDamage(cret.HP_max * baseDmg, 1, false, this, true, false, null, null, 0f);
                        //chance
                        if (UnityEngine.Random.value < 0.2f + warStrAtck2 * 0.01f)
                            if (!(cret is Mob) || ((Mob)cret).mobPriority != Mob.MobPriority.boss)
                                cret.AddEffect(_creature.stuning, true);

                        // Hit enemies are pushed with a fixed force of 70.
                        cret.ctrl.PushMe(70f);
                    }
                }
                else if (target.GetComponent<Container>() != null && !ObstacleToTarget(target.transform.position, false) && target.GetComponent<Container>().canBeDestroyedByTrap)
                {
                    // Containers use the hard-obstacle check only, so destructible obstacles do
                    // not shield them. Only containers marked canBeDestroyedByTrap take damage.
                    target.GetComponent<Container>().SetDamage(0.5f, false, false, _creature.BoltEntityCreature?.entity);
                }
                else if (target.GetComponent<ActivateOnAttack>() != null && !ObstacleToTarget(target.transform.position))
                    target.GetComponent<ActivateOnAttack>().SetDamage(_creature);
            }
        }
        #endregion
    }

    /// <summary>
    /// Toggles stealth. The code assumes this is a PlayerController on a Character. A berserker
    /// without a custom special, or whose custom special belongs to the berserker class, charges a
    /// target instead and leaves stealth unchanged.
    /// </summary>
    public void ChangeAlpha()
    {
        if (((Character)_creature).charClass == CharacterClasses.BERSERKER)
        {
            if (((PlayerController)this).customSkill_Spec == null || ((PlayerController)this).customSkill_Spec.defaultClass == CharacterClasses.BERSERKER)
            {
                BersMoveToTargetAttack();
                return;
            }
        }

        if (!stealth)
        {
            //stealth
            float stealthAtrMax = archSpec1;

            // A custom special sets the stealth strength to half of the chosen attribute instead
            // of archSpec1.
            if (((PlayerController) this).customSkill_Spec != null)
            {
                switch (((PlayerController)this).customSkill_Spec_stat)
                {
                    case CharacterStats.END:
                        stealthAtrMax = ((Character)_creature).Att_Endurance / 2;
                        break;
                    case CharacterStats.AGL:
                        stealthAtrMax = ((Character)_creature).Att_Agility / 2;
                        break;
                    case CharacterStats.STR:
                        stealthAtrMax = ((Character)_creature).Att_Strength / 2;
                        break;
                    case CharacterStats.INT:
                        stealthAtrMax = ((Character)_creature).Att_Intelegence / 2;
                        break;

                }
            }
           

            // Stealth removes the torch buff.
            if (_creature.BuffsContainsType(BuffTypes.GetWeapon_Torch))
                _creature.RemoveEffect(BuffTypes.GetWeapon_Torch);

            // Stealth fades every sprite except those named ShieldEffect or Light down to 30%
            // alpha.
            foreach (SpriteRenderer rend in transform.GetComponentsInChildren<SpriteRenderer>())
                if (rend.gameObject.name != "ShieldEffect" && rend.name != "Light")
                    rend.color = new Color(1, 1, 1, 0.3f);

            // For example, archSpec1 = 5 gives speed 0.35 + 0.15 = 0.5 and a 0.23 + 0.10 = 33%
            // chance for each mob to lose track.
            speed_mod = 0.35f + 0.03f * stealthAtrMax;

            // Only mobs that already have a target and whose line of sight to this creature is
            // blocked can drop the target. Each one that does stops and resumes walking one second
            // later.
            foreach (GameObject mob in GameManager.Instance.mobsGo)
                if (UnityEngine.Random.value < 0.23f + stealthAtrMax * 0.02 && mob.GetComponent<AIController>()._target != null &&
                ObstacleToTarget(mob.transform.position))
                {
                    mob.GetComponent<AIController>()._target = null;
                    mob.GetComponent<AIController>().rigid.velocity = Vector2.zero;
                    mob.GetComponent<AIController>().Invoke("Walk", 1);
                }
        }
        else
        {
            // Leaving stealth restores full alpha and normal speed.
            foreach (SpriteRenderer rend in transform.GetComponentsInChildren<SpriteRenderer>())
                if (rend.gameObject.name != "ShieldEffect" && rend.name != "Light")
                    rend.color = new Color(1, 1, 1, 1f);

            speed_mod = 1f;
        }

        stealth = !stealth;
    }

    /// <summary>
    /// Forces full visibility on every sprite except Light, including ShieldEffect, which
    /// ChangeAlpha leaves alone. Speed and the stealth flag are reset only if stealth was on.
    /// </summary>
    public void AlphaOff()
    {
        foreach (SpriteRenderer rend in transform.GetComponentsInChildren<SpriteRenderer>())
            if (rend.name != "Light")
                rend.color = new Color(1, 1, 1, 1);

        if (stealth)
        {
            speed_mod = 1f;
            stealth = false;
        }
    }


    #endregion
}
