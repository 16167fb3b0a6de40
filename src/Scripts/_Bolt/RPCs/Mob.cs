/*
 * Drives an enemy or pet creature's life cycle: setup, loot generation, upgrades and death. Init
 * runs only on the Bolt owner or offline. It scales stats by level and may roll or apply an
 * "upper" variant through GetUpper and UseUppers. It then calls base.Init and pre-spawns inactive
 * loot into dropedGo through GenerateLoot and NormalizeCoins. Death hands dropedGo to
 * GameManager.CreateLoot, grants XP and score, and then destroys the networked object or
 * deactivates it offline. Level and upper changes must finish before base.Init and GenerateLoot,
 * because the loot budget reads the already scaled mobPrice and maxLoot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bolt.Matchmaking;
using UnityEngine;

#pragma warning disable
public class Mob : Creature
{
    /// <summary>
    /// Init and UseUppers read and rewrite this category. UseUppers can change mobClass to undead,
    /// mutant or demon, and a mutant or elemental class also sets bloodType.
    /// </summary>
    public enum MobClassess
    {
        animal,
        undead,
        humanoid,
        mutant,
        elemental,
        demon,
        OTHER,
        mechanism,
    }


    /// <summary>
    /// NONE shares value 0 with normal. Init rolls uppers only for normal mobs, and UseUppers
    /// promotes them to upper. Elite and boss multiply maxLoot. Boss, hero and miniBoss lower the
    /// coin and heal threshold in GenerateLoot.
    /// </summary>
    public enum MobPriority
    {
        normal,
        NONE = normal,
        upper,
        elite,
        hero,
        miniBoss,
        boss,
    }


    /// <summary>
    /// GetUpper picks uniformly from ghostly up to the value just before _endValue, which serves as
    /// the exclusive bound. Any value inserted before _endValue therefore becomes rollable.
    /// </summary>
    public enum MobUppers
    {
        normal,
        ghostly,
        big,
        poison_1,
        poison_2,
        mad,
        vampire,
        strong,
        demonic,
        _endValue,
    }

    public AudioClip SeeTargetSound;
    /// <summary>
    /// OnGetDamage scans these from the last entry to the first and shows the first whose hpValue
    /// fraction of HP_max is at or below current HP.
    /// </summary>
    public DestroyableWall.CustomHealthSprite[] customSprites;
    /// <summary>
    /// When true, Init replaces lvl with Generation.GetRandomMobLvl(). InitializeSpawnedMob sets
    /// it, so it only matters if Init runs afterwards.
    /// </summary>
    public bool autoSetLvl = false;
    /// <summary>
    /// Init scales this by level and UseUppers multiplies it by 1.5. Death grants it to the local
    /// player.
    /// </summary>
    public int XP_price;
    public bool _fem;

    /// <summary>
    /// Only the demonic upper changes this here, adding 50 or 70.
    /// </summary>
    public int Armor;

    public bool autoSetScale = true;
    /// <summary>
    /// Per-creature counter read from FileBasedPrefs under a key built from creatureID.
    /// </summary>
    public int Score
    { get { return FileBasedPrefs.GetInt("besty_count_" + creatureID); } }
    /// <summary>
    /// Maps Score to a tier from 0 to 5. For example, 0 gives 0, 49 gives 1, 200 gives 3 and 500 or
    /// more gives 5.
    /// </summary>
    public int Rank
    {
        get
        {
            int _mpt = Score;
            if (_mpt >= 500) return 5;
            else if (_mpt >= 350) return 4;
            else if (_mpt >= 200) return 3;
            else if (_mpt >= 50) return 2;
            else if (_mpt >= 1) return 1;
            return 0;
        }
    }

    [Space]
    public GameObject Coins;
    /// <summary>
    /// GenerateLoot picks entries at random and charges PricePerUnit * Value against the loot
    /// budget.
    /// </summary>
    public List<ItemDrop> dropHeals;

    /// <summary>
    /// GenerateLoot removes each dropped entry from this list and from dropItems, so one mob never
    /// drops the same entry twice.
    /// </summary>
    public List<SO_Item> dropTrash;
    public List<SO_Item> dropItems;
    /// <summary>
    /// Loot slot budget. Coins, heals and trash each use 1 slot and an item uses 5. Init adds level
    /// bonuses and clamps the value to 0..40.
    /// </summary>
    public int maxLoot = 6;
    /// <summary>
    /// Drops spawned inactive by GenerateLoot, trimmed by NormalizeCoins and passed to
    /// GameManager.CreateLoot on Death.
    /// </summary>
    public List<GameObject> dropedGo = new List<GameObject>();
    public bool useLevelBonuses = true;
    /// <summary>
    /// FindOnThisLocation rewrites the entry for the current location and re-sorts the list.
    /// </summary>
    public List<LocationData> locations = new List<LocationData>();

    public Locations mainLocation = Locations.CUSTOM_MAP;


    /// <summary>
    /// Death passes the negation of this flag to GameManager.CheckMobsOnFloor.
    /// </summary>
    public bool uncheckInGM = false;

    public MobClassess mobClass;
    public MobPriority mobPriority;

    /// <summary>
    /// A preset non-normal value is applied by Init only when no random upper roll happened that
    /// call.
    /// </summary>
    public MobUppers upper = MobUppers.normal;


    public Color TargetOutline;




    /// <summary>
    /// Shadow caster cached by Init or lazily by EnableShadows.
    /// </summary>
    private SFPolygon _sfPolygon;
    /// <summary>
    /// When this holds a MonoBehaviour, Death passes that object's BoltEntity to AddXP.
    /// </summary>
    public UnityEngine.Object damageSourceTemp;
    /// <summary>
    /// Set by UseUppers so a variant's multipliers are never applied twice.
    /// </summary>
    public bool upperWasUsed;

    /// <summary>
    /// Owner-side setup. It clamps and raises lvl, rolls or applies an upper, scales stats, loot
    /// budget and scale, and only then calls base.Init and builds loot.
    /// </summary>
    public override void Init()
    {
        // Without a GameManager nothing runs, not even base.Init.
        if (!GameManager.Instance)
            return;


        if (BoltNetwork.IsConnected && !GetComponent<BoltEntity>())
            Debug.LogError("CAN'T GET BOLT ENTITY : " + gameObject.name);

        // Remote copies and entities not yet attached skip all scaling and loot. The owner
        // broadcasts final stats later with SendEvent_MobStats.
        if (BoltNetwork.IsConnected)
        {
            if (!GetComponent<BoltEntity>().IsAttached || !GetComponent<BoltEntity>().IsOwner)
            {
                base.Init();
                return;
            }
        }


        if (autoSetLvl)
            lvl = Generation.GetRandomMobLvl();

        if (useLevelBonuses)
        {
            // A level below 1 becomes 1. A level under normalLvl is lifted to normalLvl 75% of the
            // time.
            if (lvl < 1)
                lvl = 1;
            else if (lvl < normalLvl)
            {
                if (Random.value < 0.75f)
                    lvl = normalLvl;
            }


            if (!ctrl)
                ctrl = GetComponent<Controller>();

            // Uppers are applied before the level multipliers below, so their HP and damage
            // changes are scaled by level too.
            bool _upperRolled = false;
            // Random uppers are only for AI-controlled, normal-priority mobs of level 10 or more.
            if (ctrl is AIController && mobPriority == MobPriority.normal && lvl >= 10)
            {
                // This parses as (lvl > normalLvl*20 && roll < 0.15) || roll < 0.085. High-level
                // mobs get two chances: 15% and then 8.5% on a fresh roll.
                if (lvl > normalLvl * 20 && Random.value < 0.15f || Random.value < 0.085f)
                {
                    // Mobs with ESCAPE_APPROACHING never get a random upper.
                    if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.ESCAPE_APPROACHING))
                    {
                        _upperRolled = true;
                        // Mobs with followTarget receive the upper only when the roll is under
                        // 0.1. Because _upperRolled is already true, such a mob also skips any
                        // preset upper below.
                        if (((AIController)ctrl).followTarget && Random.value < 0.1f == false)
                        { }
                        else
                            GetUpper();
                    }

                }
            }
            // A preset upper from the inspector is applied only when the random roll branch was
            // not entered.
            if (!_upperRolled && ctrl is AIController && upper != MobUppers.normal && !upperWasUsed)
                UseUppers();



            // HP grows 5% per level, so lvl 20 doubles it. Stamina grows 2% per level, giving ×1.4
            // at lvl 20.
            HP_max *= (1f + (0.05f * lvl));

            ST_max *= (1f + (0.02f * lvl));

            // In sessions with more than one connection HP scales by connections/1.33. For
            // example, 3 connections multiply HP by about 2.26.
            if (BoltNetwork.IsConnected && BoltMatchmaking.CurrentSession.ConnectionsCurrent > 1)
                HP_max *= BoltMatchmaking.CurrentSession.ConnectionsCurrent / 1.33f;
            // Current HP is reset after every multiplier so the mob starts full.
            HP_cur = HP_max;

            // Damage grows 4% per level and price 6% per level, truncated. A price of 100 at lvl
            // 20 becomes 220.
            attackDamage *= (1f + (0.04f * lvl));

            mobPrice = (int)(mobPrice * (1f + (0.06f * lvl)));

            // Integer division gives 1 extra slot per 15 levels. For example, 6 at lvl 30 becomes
            // 8. An elite then gets 14 and a boss 28, before the 0..40 clamp.
            maxLoot += lvl / 15;
            if (mobPriority == MobPriority.elite)
                maxLoot = Mathf.RoundToInt(maxLoot * 1.8f);
            else if (mobPriority == MobPriority.boss)
                maxLoot = Mathf.RoundToInt(maxLoot * 3.5f);
            maxLoot = Mathf.Clamp(maxLoot, 0, 40);

            // Bosses and mobs with autoSetScale off keep their scale.
            if (mobPriority != MobPriority.boss && autoSetScale)
            {
                // Scale grows 0.4% per level and is clamped by level band. For example, scale 1 at
                // lvl 50 gives 1.2, which stays within 1..1.6. A random factor of 0.93..1.025 is
                // then applied and the result is written uniformly to all axes.
                transform.localScale *= (1f + (0.004f * lvl));
                float _scale = transform.localScale.x;
                if (lvl < 40)
                    _scale = Mathf.Clamp(_scale, 0.8f, 1.3f);
                else if (lvl < 120)
                    _scale = Mathf.Clamp(_scale, 1f, 1.6f);
                else
                    _scale = Mathf.Clamp(_scale, 1.2f, 2f);
                _scale *= Random.Range(0.93f, 1.025f);

                transform.localScale = new Vector3(_scale, _scale, _scale);
            }
            // XP grows 4% per level, truncated.
            XP_price = (int)(XP_price * (1f + (0.04f * lvl)));


            // NO_BODY mobs, and 30% of others, lose WALKABLE.
            if (Random.value < 0.3f || ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.NO_BODY))
            {
                if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.WALKABLE))
                    ((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.WALKABLE);
            }
        }
        // Caches the shadow polygon if one exists in children.
        if (GetComponentInChildren<SFPolygon>())
            _sfPolygon = GetComponentInChildren<SFPolygon>();


        // base.Init runs after all stat changes above. Loot is built only for mobs with a positive
        // price, because that price is the loot budget.
        base.Init();
        if (mobPrice > 0)
            GenerateLoot();
        // The owner syncs the final rolled stats to other peers.
        if (BoltNetwork.IsConnected && BoltEntityCreature.entity.IsOwner)
            BoltEntityCreature.SendEvent_MobStats();





        // The shadow caster follows the current video shadow setting.
        if (SettingsManager.Instance)
            EnableShadows(SettingsManager.Instance.vid_shadows.isOn);
    }

    /// <summary>
    /// Registers this mob's AIController with the GameManager. If the singleton is unset, it falls
    /// back to finding the object tagged GameController.
    /// </summary>
    public void AddToGM_RPC()
    {
        if (GameManager.Instance)
            GameManager.Instance.AddMob(GetComponent<AIController>(), false);
        else
            GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().AddMob(GetComponent<AIController>(), false);
    }

    /// <summary>
    /// Spends a cost budget of mobPrice. Each pass costs 1 plus the value of whatever drops, so the
    /// loop ends after at most mobPrice passes or when _currLoot reaches maxLoot. All drops are
    /// spawned inactive into dropedGo for Death to release.
    /// </summary>
    private void GenerateLoot()
    {
        int currCost_ = 0;
        int _currLoot = 0;
        bool _picked_trash = false;
        bool _picked_items = false;
        List<ItemDrop> _coinsList = new List<ItemDrop>();
        while (currCost_ < mobPrice && _currLoot < maxLoot)
        {
            currCost_++;

            float _rand_ = Random.value;
            // Each point of the player's art_itemDropChanceMod adds 0.03 to the roll, pushing it
            // past the coin and heal threshold toward items and trash.
            _rand_ += GameManager.Instance && GameManager.Instance.Player_Mine() ? GameManager.Instance.Player_Mine().art_itemDropChanceMod * 0.03f : 0f;
            // The coin and heal threshold starts at 0.986, minus 0.015 for each flag still false.
            // Bosses subtract 0.22, and hero or miniBoss 0.14. A fresh normal mob uses 0.956 and a
            // fresh boss 0.736.
            if (_rand_ < 0.986f - (_picked_trash ? 0f : 0.015f) - (_picked_items ? 0f : 0.015f) -
                (mobPriority == MobPriority.boss ? 0.22f :
                (mobPriority == MobPriority.hero || mobPriority == MobPriority.miniBoss ? 0.14f : 0f)))
            {
                // Within this branch, 65% of passes try coins and the rest try heals.
                if (Random.value < 0.65f)
                {
                    if (Coins)
                    {
                        float _rand = Random.value;
                        int finalCoins = 1;
                        // Higher tiers open as mobPrice grows. With mobPrice 120 and a roll of
                        // 0.25, 120/600=0.2 fails and 120/400=0.3 passes, giving 15..24 coins
                        // costing ×20. Integer Random.Range excludes its maximum.
                        if (_rand < mobPrice / 600f)
                        {
                            finalCoins = Random.Range(25, 34);
                            currCost_ += finalCoins * 15;
                        }
                        else if (_rand < mobPrice / 400f)
                        {
                            finalCoins = Random.Range(15, 25);
                            currCost_ += finalCoins * 20;
                        }
                        else if (_rand < mobPrice / 240f)
                        {
                            finalCoins = Random.Range(8, 15);
                            currCost_ += finalCoins * 18;
                        }
                        else if (_rand < mobPrice / 115f)
                        {
                            finalCoins = Random.Range(5, 8);
                            currCost_ += finalCoins * 10;
                        }
                        else
                        {
                            finalCoins = Random.Range(1, 5);
                            currCost_ += finalCoins * 6;
                        }

                        // The pile is tracked both in dropedGo and in _coinsList so NormalizeCoins
                        // can merge piles afterwards.
                        dropedGo.Add(CustomPhotonNetwork.Instantiate(Coins, transform.position, Quaternion.identity));
                        _coinsList.Add(dropedGo[dropedGo.Count - 1].GetComponent<ItemDrop>());
                        _coinsList[_coinsList.Count - 1].Value = finalCoins;
                        _coinsList[_coinsList.Count - 1].DefInit(false);
                        dropedGo[dropedGo.Count - 1].SetActive(false); // dirt fix
                    }
                }
                else
                {
                    // 55% of heal attempts drop one when the list is non-empty. Otherwise continue
                    // skips the slot count, but the pass still cost 1.
                    if (Random.value < 0.55f && dropHeals.Count > 0)
                    {
                        int _iter = 0;

                        if (dropHeals.Count == 1)
                            _iter = 0;
                        else _iter = Random.Range(0, dropHeals.Count);

                        currCost_ += dropHeals[_iter].PricePerUnit * dropHeals[_iter].Value;
                        dropedGo.Add(CustomPhotonNetwork.Instantiate(dropHeals[_iter].gameObject, transform.position, Quaternion.identity));
                        dropedGo[dropedGo.Count - 1].SetActive(false);
                    }
                    else
                        continue;
                }

                // A coin or heal pass uses one slot. This happens even when no Coins prefab is
                // set.
                _currLoot++;
            }

            else if (Random.value < 0.85f && _rand_ < 0.992f && dropItems.Count > 0)
            {

                // The item branch is reached when the roll beats the coin threshold, with 85%
                // odds, a roll under 0.992 and a non-empty dropItems. It tries up to 60 random
                // picks for an item whose PriceNormal/10 fits mobPrice, that the player neither
                // holds nor has equipped, and that CanGenerateItem allows.
                int _iter = 0;
                int _overload = 0;

                while (true)
                {
                    _iter = Random.Range(0, dropItems.Count);
                    _overload++;
                    // After 60 failed picks _overload ends at 61, and the check below skips the
                    // drop.
                    if (_overload > 60)
                        break;

                    // check drop cost /10 to mob cost ! and trash drop price(price/7)
                    if (dropItems[_iter].PriceNormal / 10 <= mobPrice)
                    {
                        // non-equip items dont exist in player inventoy
                        if (!GameManager.ListContainsItem(GameManager.Instance.Player_Mine().inventory, dropItems[_iter]))
                        {
                            // skip if item already equiped
                            if (dropItems[_iter] is SO_ItemEquip)
                                if (GameManager.ListContainsItem(GameManager.Instance.Player_Mine().equiped, (SO_ItemEquip)dropItems[_iter]))
                                    continue;

                            if (dropItems[_iter].CanGenerateItem())
                            {
                                break;
                            }

                        }
                    }
                }

                if (_overload <= 60)
                {
                    // For normal mobs, rolls between 0.98 and 0.992 drop nothing. The boss limit
                    // of 1.08 always passes.
                    if (_rand_ < 0.98f + (mobPriority == MobPriority.boss ? 0.10f : 0f))
                    {
                        if (dropItems[_iter].CanGenerateItem())
                        {
                            // Cost is Price/3 with integer division, times Quality for equipment.
                            // For example, Price 100 at Quality 2 costs 33*2=66.
                            currCost_ += dropItems[_iter].Price / 3 * (dropItems[_iter] is SO_ItemEquip ? (int)((SO_ItemEquip)dropItems[_iter]).Quality : 1);
                            dropedGo.Add(dropItems[_iter].CreateDrop((Vector2)transform.position, true));
                            dropedGo[dropedGo.Count - 1].GetComponent<ItemDrop>().DefInit(false);
                            dropedGo[dropedGo.Count - 1].SetActive(false);
                            GameManager.RemoveItemFromList(ref dropItems, dropItems[_iter], _sync: true);
                            // An item takes 5 slots, so the default maxLoot of 6 leaves room for
                            // little else.
                            _currLoot += 5;
                        }
                    }
                }
            }
            else if (dropTrash.Count > 0 && Random.value < 0.25f)
            {
                // Trash drops 25% of the time when available. If the player holds 12 or more
                // inventory entries, a further 50% check applies.
                if (GameManager.Instance.Player_Mine().inventory.Count < 12 || Random.value < 0.5f)
                {
                    int _iter = 0;
                    if (dropTrash.Count == 1)
                        _iter = 0;
                    else _iter = Random.Range(0, dropTrash.Count);

                    // Trash charges a seventh of its normal price against the budget.
                    currCost_ += dropTrash[_iter].PriceNormal / 7;
                    dropedGo.Add(dropTrash[_iter].CreateDrop((Vector2)transform.position, true));
                    dropedGo[dropedGo.Count - 1].GetComponent<ItemDrop>().DefInit(false);
                    dropedGo[dropedGo.Count - 1].SetActive(false);
                    // Once trash has dropped, the coin and heal threshold rises by 0.015 for later
                    // passes.
                    _picked_trash = true;
                    GameManager.RemoveItemFromList(ref dropTrash, dropTrash[_iter], _sync: true);
                    _currLoot++;
                }

            }
        }
        // Coin piles are merged only after all passes, when the total coin value is known.
        NormalizeCoins(_coinsList);
    }

    /// <summary>
    /// Reduces coin piles to 3 or 4 when there are more. It destroys piles from the end and
    /// revalues the rest at roughly an even share. For example, 6 piles totalling 60 with a target
    /// of 3 removes the last three and sets each remaining pile to a truncated value in 14..24, so
    /// the total is not kept exactly.
    /// </summary>
    private void NormalizeCoins(List<ItemDrop> coinsList)
    {
        if (coinsList.Count > 0)
        {
            int _count = 0;
            int _count2 = 0;
            foreach (ItemDrop _i in coinsList)
            {
                _count++;
                _count2 += _i.Value;
            }

            // Integer Random.Range(3, 5) yields 3 or 4. Reaching the division means _final is at
            // least 3, so it never divides by zero.
            int _final = Mathf.Min(_count, Random.Range(3, 5));
            if (_final == _count)
                return;

            int _price = _count2 / _final;

            for (int i = coinsList.Count - 1; i >= 0; i--)
            {
                if (_count > _final)
                {
                    dropedGo.Remove(coinsList[i].gameObject);
                    Destroy(coinsList[i].gameObject);
                    _count--;
                }
                else
                    coinsList[i].UpgradeCoinsState((int)Random.Range(_price * 0.7f, _price * 1.2f));
            }
        }
    }

    /// <summary>
    /// Picks any variant except normal and applies it immediately.
    /// </summary>
    protected void GetUpper()
    {
        upper = (MobUppers)Random.Range((int)MobUppers.normal + 1, (int)MobUppers._endValue);

        UseUppers();
    }

    /// <summary>
    /// Applies the current upper once. Variants whose requirements fail reset to normal and return
    /// before the shared tail. With upper still normal no case matches, yet the tail still runs.
    /// Casts ctrl to AIController throughout.
    /// </summary>
    public void UseUppers()
    {
        if (upperWasUsed) return;

        // The flag is set before the switch, and the failing branches clear it again.
        if (upper != MobUppers.normal)
            upperWasUsed = true;

        switch (upper)
        {
            // Ghostly requires a non-pet, embodied melee or pikeman mob. It becomes a fast,
            // translucent, bodiless undead one fifth larger.
            case MobUppers.ghostly:
                {
                    if (faction != c.Factions.Pet && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.NO_BODY) &&
                        (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) || ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN)))
                    {
                        mobClass = MobClassess.undead;

                        HP_max *= 1.25f;

                        ST_max *= 1.20f;
                        ST_max += 4;

                        HP_cur = HP_max;

                        // The layer is changed by name, so it relies on a layer called MonNoBody
                        // existing.
                        gameObject.layer = LayerMask.NameToLayer("MonNoBody");
                        ((AIController)ctrl).speed_move *= 1.25f;
                        ((AIController)ctrl).animSpeed *= 1.20f;

                        foreach (SpriteRenderer _obj in gameObject.GetComponentsInChildren<SpriteRenderer>())
                        {
                            _obj.color = new Color(1f, 1f, 1f, 0.32f);
                        }

                        // kinda floating
                        if (((AIController)ctrl)._ai)
                            ((AIController)ctrl)._ai.enabled = false;

                        ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.NO_BODY);
                        // RUN_ATTACK is dropped once the mob has no body.
                        if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.RUN_ATTACK))
                            ((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.RUN_ATTACK);


                        float _scale = transform.localScale.x * 1.2f;
                        transform.localScale = new Vector3(_scale, _scale, _scale);
                    }
                    else
                    {
                        upperWasUsed = false;
                        upper = MobUppers.normal;
                        return;
                    }

                    break;
                }


            // Big has no requirements. HP 100 becomes 125 and damage d becomes (d+2)*1.15. The mob
            // is slower and scaled ×1.45.
            case MobUppers.big:
                {
                    HP_max *= 1.2f;
                    HP_max += 5;

                    HP_cur = HP_max;

                    attackDamage += 2f;
                    attackDamage *= 1.15f;

                    ((AIController)ctrl).speed_move *= 0.9f;

                    ((AIController)ctrl).animSpeed *= 0.8f;

                    // STRENGTH_ATTACK is added only if missing. Ranged mobs also gain
                    // STRENGTH_DISTANCE.
                    if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_ATTACK))
                        ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_ATTACK);
                    if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_DISTANCE) &&
                        !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_DISTANCE))
                        ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_DISTANCE);

                    float _scale = transform.localScale.x * 1.45f;
                    transform.localScale = new Vector3(_scale, _scale, _scale);

                    break;
                }


            // Poison_1 needs a melee or pikeman mob without POISON_ATTACK, and unlike poison_2 it
            // also allows pets. It trades HP and speed for poison attacks and the mutant class.
            case MobUppers.poison_1:
                {
                    if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK)
                        && (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) || ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN)))
                    {
                        HP_max *= 0.8f;

                        HP_cur = HP_max;

                        ((AIController)ctrl).speed_move *= 0.9f;

                        ((AIController)ctrl).animSpeed *= 0.8f;

                        ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.POISON_ATTACK);

                        mobClass = MobClassess.mutant;

                        foreach (SpriteRenderer _obj in gameObject.GetComponentsInChildren<SpriteRenderer>())
                        {
                            _obj.color = new Color(0.6f, 1f, 0.75f, 1f);
                        }

                        float _scale = transform.localScale.x * 1.12f;
                        transform.localScale = new Vector3(_scale, _scale, _scale);
                    }
                    else
                    {
                        upperWasUsed = false;
                        upper = MobUppers.normal;
                        return;
                    }

                    break;
                }


            // Poison_2 is like poison_1 but excludes pets. It is faster and hits harder with 70%
            // HP.
            case MobUppers.poison_2:
                {
                    if (faction != c.Factions.Pet && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK) &&
                        (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) || ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN)))
                    {
                        HP_max *= 0.7f;

                        HP_cur = HP_max;

                        ST_max *= 1.1f;

                        attackDamage *= 1.15f;

                        ((AIController)ctrl).speed_move *= 1.1f;


                        ((AIController)ctrl).animSpeed *= 0.9f;

                        ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.POISON_ATTACK);

                        // Mutant or animal carriers respawn a copy of themselves on death, using
                        // their own object as spawnedGo.
                        if (mobClass == MobClassess.mutant || mobClass == MobClassess.animal)
                        {
                            ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.SPAWN_SELF_ON_DIE);
                            ((AIController)ctrl).spawnedGo = gameObject;
                        }

                        foreach (SpriteRenderer _obj in gameObject.GetComponentsInChildren<SpriteRenderer>())
                        {
                            _obj.color = new Color(0.45f, 1f, 0.55f, 1f);
                        }

                        float _scale = transform.localScale.x * 1.2f;
                        transform.localScale = new Vector3(_scale, _scale, _scale);
                    }
                    else
                    {
                        upperWasUsed = false;
                        upper = MobUppers.normal;
                        return;
                    }

                    break;
                }


            // Mad has no requirements. It trades 30% HP for stamina, damage and a 40% speed boost.
            case MobUppers.mad:
                {
                    HP_max *= 0.7f;

                    HP_cur = HP_max;

                    ST_max *= 1.4f;
                    ST_max += 6;

                    attackDamage *= 1.30f;
                    attackDamage += 1;

                    ((AIController)ctrl).speed_move *= 1.4f;

                    ((AIController)ctrl).animSpeed *= 1.25f;

                    foreach (SpriteRenderer _obj in gameObject.GetComponentsInChildren<SpriteRenderer>())
                    {
                        _obj.color = new Color(1f, 0.7f, 0.75f, 1f);
                    }

                    float _scale = transform.localScale.x * 1.25f;
                    transform.localScale = new Vector3(_scale, _scale, _scale);
                    break;
                }


            // Vampire needs a melee or pikeman mob without VAMPIRE already.
            case MobUppers.vampire:
                {
                    if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE)
                            && (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) || ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN)))
                    {
                        HP_max *= 0.8f;

                        HP_cur = HP_max;

                        ST_max *= 1.10f;
                        ST_max += 5;

                        attackDamage *= 1.10f;
                        attackDamage += 1;

                        ((AIController)ctrl).speed_move *= 1.30f;

                        ((AIController)ctrl).animSpeed *= 1.20f;

                        ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.VAMPIRE);
                        foreach (SpriteRenderer _obj in gameObject.GetComponentsInChildren<SpriteRenderer>())
                        {
                            _obj.color = new Color(1f, 0.4f, 0.5f, 0.9f);
                        }

                        float _scale = transform.localScale.x * 1.15f;
                        transform.localScale = new Vector3(_scale, _scale, _scale);
                    }
                    else
                    {
                        upperWasUsed = false;
                        upper = MobUppers.normal;
                        return;
                    }

                    break;
                }


            // Strong has no requirements. It gains HP, damage and strength behaviours, and melee
            // hits apply the inherited stuning debuff.
            case MobUppers.strong:
                {
                    HP_max *= 1.2f;
                    HP_cur = HP_max;

                    attackDamage *= 1.25f;

                    ((AIController)ctrl).speed_move *= 0.8f;

                    ((AIController)ctrl).animSpeed *= 0.85f;

                    if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_ATTACK))
                        ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_ATTACK);
                    if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_DISTANCE) &&
                        !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_DISTANCE))
                        ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_DISTANCE);

                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.MELEE_ATTACK_DEBUFF);
                    ctrl.AttackDebuff = stuning;

                    float _scale = transform.localScale.x * 1.4f;
                    transform.localScale = new Vector3(_scale, _scale, _scale);

                    break;
                }

            // Demonic is skipped for mobs that are already demons.
            case MobUppers.demonic:
                {
                    if (mobClass != MobClassess.demon)
                    {
                        foreach (SpriteRenderer _obj in gameObject.GetComponentsInChildren<SpriteRenderer>())
                        {
                            _obj.color = new Color(0.85f, 0.25f, 0.15f, 1f);
                        }

                        mobClass = MobClassess.demon;

                        // A stored realDeep value of 10 or more selects the stronger demonic
                        // bonuses.
                        if (FileBasedPrefs.GetInt("realDeep", 0) < 10)
                        {
                            HP_max *= 1.1f;
                            HP_max += 6;


                            attackDamage += 1;
                            Armor += 50;

                            HP_cur = HP_max;

                            ((AIController)ctrl).speed_move *= 1.1f;

                            ((AIController)ctrl).animSpeed *= 1.1f;
                        }
                        else
                        {
                            HP_max *= 1.2f;
                            HP_max += 15;

                            ST_max *= 1.5f;
                            ST_max += 5;

                            attackDamage += 2;
                            Armor += 70;

                            HP_cur = HP_max;

                            ((AIController)ctrl).speed_move *= 1.2f;

                            ((AIController)ctrl).animSpeed *= 1.2f;
                        }


                        float _scale = transform.localScale.x * 1.05f;
                        transform.localScale = new Vector3(_scale, _scale, _scale);
                    }
                    else
                    {
                        upperWasUsed = false;
                        upper = MobUppers.normal;
                        return;
                    }
                    break;
                }
        }

        // The shared tail adds flat HP equal to realDeep. Damage gets realDeep/3 clamped to
        // 0.5..10 when realDeep is above 3, so 6 adds 2. Above 4, lvl rises by 0.5..1.5 normalLvl,
        // and Init's level scaling then amplifies that rise.
        HP_max += (float)FileBasedPrefs.GetInt("realDeep", 0);
        HP_cur = HP_max;

        if (FileBasedPrefs.GetInt("realDeep", 0) > 3)
            attackDamage += Mathf.Clamp(FileBasedPrefs.GetInt("realDeep", 0) / 3f, 0.5f, 10f);
        if (FileBasedPrefs.GetInt("realDeep", 0) > 4)
            lvl += (int)Random.Range(normalLvl * 0.5f, normalLvl * 1.5f);

        // Upgraded mobs are worth 50% more price and XP, both truncated.
        mobPrice = (int)(mobPrice * 1.5f);
        XP_price = (int)(XP_price * 1.5f);

        // Marking the mob upper keeps Init's random roll, which requires normal priority, from
        // targeting it again.
        mobPriority = MobPriority.upper;
        if (mobClass == MobClassess.mutant)
            bloodType = BloodManager.BloodType.poison;
        else if (mobClass == MobClassess.elemental)
            bloodType = BloodManager.BloodType.plasma;
    }

    /// <summary>
    /// Finds the polygon lazily in case this is called before Init has cached it.
    /// </summary>
    public void EnableShadows(bool active)
    {
        if (!_sfPolygon)
            _sfPolygon = GetComponentInChildren<SFPolygon>();
        if (_sfPolygon)
            _sfPolygon.enabled = active;
    }

    /// <summary>
    /// Regeneration is off only while the target is both selected and lit by a torch.
    /// </summary>
    public void UpdateTargetProperties(bool selected = false, bool torch = false)
    {
        if (selected && torch)
        {
            canRegen = false;
        }
        else canRegen = true;
    }

    /// <summary>
    /// Prepares a temporary summoned mob. It gets a random level on Init, is excluded from floor
    /// checks in Death and auto-registers with the GameManager. It is force-killed after the given
    /// number of seconds.
    /// </summary>
    public void InitializeSpawnedMob(float time)
    {
        autoSetLvl = true;
        uncheckInGM = true;
        GetComponent<AIController>().autoAddToGM = true;
        StartCoroutine(KillDelay(time));
    }

    /// <summary>
    /// Strips every immortality source before dealing 5× HP_max damage. If the mob somehow
    /// survives, it calls OnDie directly. The object is destroyed either way.
    /// </summary>
    IEnumerator KillDelay(float time)
    {
        yield return new WaitForSeconds(time);
        if (((AIController)ctrl).additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL))
            GetComponent<AIController>().additional_behaviorsList.Remove(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL);
        alive = true;
        Immortal = false;
        StopPetsImmortal();
        SetDamage(HP_max * 5, 1f, false, null, false, true);
        if (alive)
            OnDie();
        Destroy(gameObject);
    }

    /// <summary>
    /// Swaps the hero sprite for damage stages. With hpValue [0.25, 0.5, 0.75] and HP 60 of 100,
    /// index 2 fails (75&gt;60) and index 1 matches. If nothing matches, the sprite stays
    /// unchanged.
    /// </summary>
    public void OnGetDamage()
    {
        if (customSprites != null && customSprites.Length > 0)
        {
            if (heroSprite)
            {
                for (int i = customSprites.Length - 1; i >= 0; i--)
                {
                    if ((HP_max * customSprites[i].hpValue) <= HP)
                    {
                        heroSprite.sprite = customSprites[i].sprite;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Death body runs inside try. Any exception is logged as a warning and the network or
    /// deactivation cleanup below still runs. The early return without a GameManager exits the
    /// method entirely.
    /// </summary>
    public override void Death()
    {
        // IF MY TARGET from any targetType
        try
        {
            if (!GameManager.Instance)
                return;

            // Clears this mob from every player's target. The local player picks a new target when
            // auto-target or target lock is on.
            foreach (Character ch in GameManager.Instance.playerList)
            {
                if (ch)
                    if (ch.ctrl.playerTarget == this)
                    {
                        ch.ctrl.playerTarget = null;
                        if (ch == GameManager.Instance.Player_Mine() && (SettingsManager.Instance.main_autoTarget.isOn || GameManager.Instance.Player_Mine().GetComponent<PlayerController>().lockTarget))
                            GameManager.Instance.Player_Mine().GetComponent<Controller>().UpdTarget(Vector2.zero);
                    }
            }


            if (GameManager.Instance.Player_Mine())
            {
                GameManager.Instance.Player_Mine().AddXP(XP_price, false, damageSourceTemp && damageSourceTemp is MonoBehaviour ? ((MonoBehaviour)damageSourceTemp).GetComponent<BoltEntity>() : null);
                ((PlayerController)GameManager.Instance.Player_Mine().ctrl).AddScore(mobPrice);
            }

            // The inactive drops built in GenerateLoot are handed to the GameManager here.
            GameManager.Instance.CreateLoot(dropedGo, this);
            CreateBlood();

            if (deadParticles)
            {
                // Particles spawn one unit toward -Z and are destroyed after 25 seconds.
                Destroy(Instantiate(deadParticles, transform.position - Vector3.forward, Quaternion.identity), 25f);
            }

            // Pet deaths update the pet UI and refresh the owner's spawned mob list 0.1 s later.
            if (faction == c.Factions.Pet)
            {
                GameManager.Instance.PetUI.OnDie(this);
                GameManager.Instance.Player_Mine().ctrl.Invoke("UpdateSpawnedMobsList", 0.1f);
            }


            // Bosses and mini-bosses with BossAI run only BossAI.OnDeath. All other mobs run
            // AIController.OnDeath followed by OnDeath_Root.
            if (mobPriority == MobPriority.boss || mobPriority == MobPriority.miniBoss)
            {
                if (ctrl is BossAI)
                {
                    ((BossAI)ctrl).OnDeath();
                }
                else
                {
                    ((AIController)ctrl).OnDeath();
                    OnDeath_Root();
                }
            }
            else
            {
                ((AIController)ctrl).OnDeath();
                OnDeath_Root();
            }
        }
        catch (System.Exception ex) { Debug.LogWarning("WARNING - " + gameObject + " Death: " + ex.ToString(), gameObject); }

        // Summoned mobs with uncheckInGM set pass false here.
        GameManager.Instance.CheckMobsOnFloor(gameObject, !uncheckInGM);
        if (BoltNetwork.IsConnected)
        {
            // Attached Bolt entities under the first child are unparented and destroyed on their
            // own before the mob's entity. This requires the mob to have at least one child.
            if (transform.GetChild(0).GetComponentInChildren<BoltEntity>())
            {
                BoltEntity[] _myEnitiyComps = transform.GetChild(0).GetComponentsInChildren<BoltEntity>();
                for (int i = _myEnitiyComps.Length - 1; i >= 0; i--)
                {
                    if (_myEnitiyComps[i].IsAttached)
                    {
                        _myEnitiyComps[i].transform.SetParent(null);
                        BoltNetwork.Destroy(_myEnitiyComps[i].gameObject);
                    }
                }
            }
            BoltNetwork.Destroy(gameObject);
        }
        else
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds this mob's LocationData for the GameManager's current location. It removes the old
    /// entries for that location, then records the 1-based first and last Generation level lists
    /// containing this exact GameObject.
    /// </summary>
    public void FindOnThisLocation()
    {
        GameManager gameManager_ = FindObjectOfType<GameManager>();
        Generation generation_ = gameManager_.GetComponentInChildren<Generation>();
        Locations location_ = gameManager_.location;

        if(locations.Count > 0)
        {
            for (int i = locations.Count - 1; i >= 0; i--)
            {
                if(locations[i].location == location_)
                {
                    locations.RemoveAt(i);
                }
            }
        }

        // _a is the first matching list and _b the last. The break leaves only the inner loop, so
        // later lists can still raise _b. If matches are in lists at indices 2 and 5, the result
        // is (3, 6).
        int _a = 0;
        int _b = 0;
        for (int i = 0; i < generation_.monstersLevelLists.Length; i++)
        {
            for (int m = 0; m < generation_.monstersLevelLists[i].mobsList.Count; m++)
            {
                if (generation_.monstersLevelLists[i].mobsList[m] == gameObject)
                {
                    if (_a == 0)
                    {
                        _a = i + 1;
                    }
                    _b = i + 1;
                    break;
                }
            }
        }

        // Being in GenerateOnAnyFloor makes the range open-ended at 99. It starts at 1 if no level
        // list matched.
        for (int i = 0; i < generation_.GenerateOnAnyFloor.mobsList.Count; i++)
        {
            if(generation_.GenerateOnAnyFloor.mobsList[i] == gameObject)
            {
                if(_a == 0)
                {
                    _a = 1;
                }
                _b = 99;
                break;
            }
        }

        // A match in the final level list is also treated as open-ended. For example, with 10
        // lists a last match at index 9 gives _b 10, which becomes 99.
        if (_b == generation_.monstersLevelLists.Length)
            _b = 99;

        // Nothing is added when the object appears in no list.
        if (_a != 0)
        {
            locations.Add(new LocationData(location_, _a, _b));
        }


        locations = locations.OrderBy(i => i.location).ToList();
    }
}
#pragma warning restore
