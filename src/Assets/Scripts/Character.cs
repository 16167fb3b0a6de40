/*
 * Drives the player-controlled hero, a Creature subclass that keeps its base stats, level,
 * inventory and equipment, and layers item and artifact effects on top of them. Awake reads saved
 * building levels and per-class attributes from FileBasedPrefs, and Start restores saved items for
 * the local or owning player. After that, Update, FixedUpdate and the item, XP and effect methods
 * change the shared modifier fields that the derived properties such as Damage, ArmorDefence and
 * FOV_normal read. When a Bolt session is connected, XP, death and popups are split or mirrored to
 * the other players through network events.
 */
using Bolt;
using Bolt.Matchmaking;
using c;
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Random = UnityEngine.Random;

/// <summary>
/// Player character built on Creature. The derived stat properties below are recomputed on every
/// read from the shared modifier fields, so equipping, unequipping and effect code only has to
/// adjust those fields symmetrically.
/// </summary>
public class Character : Creature
{
    [Header("Character")]
    public RuntimeAnimatorController animatorNotRoot;
    public int realLvl;
    public bool colorsInited;
    private ContrastStretch contrStretch;
    /// <summary>
    /// Bonus parts of the four attributes. Artifacts change them and the Att_* getters add them on
    /// top of the saved base value.
    /// </summary>
    public int Att_Endurance_Mod;
    public int Att_Strength_Mod;
    public int Att_Agility_Mod;
    public int Att_Intelegence_Mod;

    /// <summary>
    /// Cache behind BoltEntityCharacter; it stays null until the first read fetches the component.
    /// </summary>
    private CharacterPhotonController _boltCharEntity;

    [Header("Body")]
    public SpriteRenderer HeadSprite;
    public SpriteRenderer BodySprite;
    public SpriteRenderer HandsSprite;
    public SpriteRenderer RightHandSprite;
    public SpriteRenderer LeftHandSprite;
    public Sprite HeadDefault;
    public Sprite BodyDefault;
    public Sprite HandsDefault;
    public Sprite RightHandDefault;
    public Sprite LeftHandDefault;

    [Header("Inventory")]
    public SO_ItemHead Head;
    public SO_ItemBody Body;
    public SO_ItemShield Shield;
    public SO_ItemShield ShieldTemp;
    public SO_ItemWeapon Weapon;
    public SO_ItemWeapon ShieldWeapon;
    public SO_ItemRing Ring;
    public SO_ItemAmulet Amulet;
    public SO_ItemTrash Art1;
    public SO_ItemTrash Art2;
    public SO_ItemTrash Art3;
    /// <summary>
    /// Quick-use slots. The array length is fixed in Awake from the "bld_pockets" building level,
    /// and AddItem fills the first null entry with a non-passive usable.
    /// </summary>
    public SO_ItemUsable[] usables;
    /// <summary>
    /// Base inventory capacity. It is cast to int and added to inv_mod wherever free space is
    /// checked.
    /// </summary>
    public InventorySize invSize;
    public int usablesSize;
    public int inv_mod;
    public ItemsDataBase ItemsDB;

    [Header("Character")]
    public CharacterClasses charClass;
    public WeaponTypes weaponType;
    public string DamageSourceUpper;
    public string DamageSource = "-";
    public int DamageSourceLvl = -1;
    public int ViewMod;
    /// <summary>
    /// Fraction from 0 to 1, kept in range by Mathf.Clamp01 in the artifact code, that pulls the
    /// helmet's view values toward the bare-head values in FOV_normal and FOV_mod.
    /// </summary>
    private float ViewModReducePercent;
    /// <summary>
    /// Set to true in Awake. While true, both field-of-view properties gain 1.75.
    /// </summary>
    private bool PC;

    /// <summary>
    /// XP gathered inside the current level. UpdateXPmax resets it to zero.
    /// </summary>
    public float xp_cur;

    /// <summary>
    /// XP needed at level 0, and the base of the xp_max formula in UpdateXPmax.
    /// </summary>
    private const float xp_max_normal = 150f;
    public float xp_max = 150f;
    /// <summary>
    /// XP added by AddXP but not yet moved into xp_cur. XPCoroutine drains it a step at a time.
    /// </summary>
    private float xp_mod;
    public float defaultMP;
    public string helpID;
    public int killedMobs;
    private float defAttackDamage;
    public bool ImEffects = true;
    /// <summary>
    /// Owned items, each one a copy made by ItemCopy. Usable entries act as stacks through their
    /// count field.
    /// </summary>
    public List<SO_Item> inventory = new List<SO_Item>();
    public List<SO_ItemEquip> equiped = new List<SO_ItemEquip>();
    public List<Creature> targetSources = new List<Creature>();

    /// <summary>
    /// Base critical chance before the weapon's bonus is added in CriticalChance.
    /// </summary>
    private float criticalChance = 1f;

    private Debuff zombieStenchDebuff;
    private Debuff terrorDebuff;

    public int art_spheresMod_hp;
    public int art_spheresMod_mp;
    public int art_armorSpeedAnti;
    public int art_moveSpeed;
    public float art_itemDropChanceMod;
    public float art_hpRegMod;
    public float art_mpRegMod;
    public bool art_Minimap;
    public bool eff_ignoreShield;
    public bool eff_devouring;
    public bool eff_murderer;
    public bool eff_paralysis;
    public bool eff_bum;
    public bool eff_speedOutOfBattle;
    public bool eff_speedInBattle;
    public bool eff_arrow_protection;
    public bool eff_arrow_mirror;
    public bool eff_bloodsucker;

    /// <summary>
    /// The getter returns base plus modifier, but the setter writes only the base. With a base of 5
    /// and Att_Endurance_Mod 2 it reads 7, and after assigning 10 it reads 12. The other three
    /// attributes follow the same pattern.
    /// </summary>
    public int Att_Endurance { get { return _attEndurance + Att_Endurance_Mod; } set { _attEndurance = value; } }
    public int _attEndurance { get; private set; }

    public int Att_Strength { get { return _attStrength + Att_Strength_Mod; } set { _attStrength = value; } }
    public int _attStrength { get; private set; }

    public int Att_Agility { get { return _attAgility + Att_Agility_Mod; } set { _attAgility = value; } }
    public int _attAgility { get; private set; }

    public int Att_Intelegence { get { return _attIntelegence + Att_Intelegence_Mod; } set { _attIntelegence = value; } }
    public int _attIntelegence { get; private set; }

    /// <summary>
    /// Hides Creature.ctrl with a typed view. The 'as' cast gives null if the stored controller is
    /// not a PlayerController.
    /// </summary>
    public new PlayerController ctrl { get { return base.ctrl as PlayerController; } set { base.ctrl = value; } }

    /// <summary>
    /// Lazily fetches the CharacterPhotonController on the same GameObject. Unity's overloaded null
    /// check also triggers a refetch after the cached component has been destroyed.
    /// </summary>
    public CharacterPhotonController BoltEntityCharacter
    {
        get
        {
            if (_boltCharEntity == null) _boltCharEntity = GetComponent<CharacterPhotonController>();
            return _boltCharEntity;
        }

        set
        {
            _boltCharEntity = value;
        }
    }

    /// <summary>
    /// True while the item count is below the capacity; for example, a capacity of 12 allows a 13th
    /// item only by stacking in AddItem.
    /// </summary>
    public bool IsInventoryHasPlace()
    {
        return inventory.Count < (int)invSize + inv_mod;
    }

    /// <summary>
    /// Adds the equipped weapon's CriticalChance to the base value of 1; with no weapon the base
    /// alone is returned.
    /// </summary>
    public float CriticalChance
    {
        get { return criticalChance + (Weapon != null ? Weapon.CriticalChance : 0); }
    }

    /// <summary>
    /// Starts at 1, adds a third of the weapon's SpeedAttack, and adds agility times 0.06 for
    /// archers and hunters or 0.04 for other classes. With SpeedAttack 3 and agility 10 an archer
    /// gets 1 + 1 + 0.6 = 2.6, and a warrior gets 2.4.
    /// </summary>
    public float AttackSpeed
    {
        get { return 1f + (Weapon != null ? (float)Weapon.SpeedAttack / 3f : 0f) + Att_Agility * ((charClass == CharacterClasses.ARCHER || charClass == CharacterClasses.HUNTER) ? 0.06f : 0.04f); }
    }

    /// <summary>
    /// Scales attackDamage by the percent modifier, then adds the flat modifier and strength times
    /// 0.75 for berserkers or 0.5 for others. With attackDamage 10, damageMod 0.2, damageMod_Value
    /// 3 and strength 8, a berserker deals 12 + 3 + 6 = 21 and other classes 19.
    /// </summary>
    public override float Damage
    {
        get { return attackDamage * (1f + damageMod) + damageMod_Value + Att_Strength * (charClass == CharacterClasses.BERSERKER ? 0.75f : 0.5f); }
    }

    /// <summary>
    /// Weapon damage scaled by damageMod. Archers and berserkers also add their shield-slot item's
    /// Armor, scaled the same way, because for them that slot holds the second weapon.
    /// </summary>
    public float WeaponDamage
    {
        get { return (Weapon != null ? Weapon.Damage * (1f + damageMod) : 0) + ((charClass == CharacterClasses.ARCHER || charClass == CharacterClasses.BERSERKER) ? (Shield != null ? Shield.Armor * (1f + damageMod) : 0) : 0); }
    }

    /// <summary>
    /// Unscaled version of WeaponDamage: the midpoint of the weapon's min and max damage, for
    /// example (4 + 8) / 2 = 6, plus the shield-slot Armor for archers and berserkers.
    /// </summary>
    public float WeaponDamageNormalized
    {
        get { return (Weapon != null ? (Weapon._damageMin + Weapon._damageMax) / 2f : 0) + ((charClass == CharacterClasses.ARCHER || charClass == CharacterClasses.BERSERKER) ? (Shield != null ? Shield.Armor : 0) : 0); }
    }

    /// <summary>
    /// With no shield this falls back to 0.7. Otherwise the shield's DamageDefence is returned.
    /// </summary>
    public float BlockDefence
    {
        get
        {
            return 0 + (Shield != null ? Shield.DamageDefence : 0.7f);
        }
    }

    /// <summary>
    /// Intelligence counts fully for wizards and necromancers and half for others, so intelligence
    /// 6 gives 6 or 3. The result adds armorMod and the Armor of body, shield and head, treating
    /// empty slots as zero.
    /// </summary>
    public float ArmorDefence
    {
        get { return Att_Intelegence * ((charClass == CharacterClasses.WIZARD || charClass == CharacterClasses.NECROM) ? 1f : 0.5f) +armorMod + (Body != null ? Body.Armor : 0) + (Shield != null ? Shield.Armor : 0) + (Head != null ? Head.Armor : 0); }
    }

    /// <summary>
    /// Without a helmet the base is 4. With one, FOW_main is moved toward 4 by
    /// ViewModReducePercent: FOW_main 3 at 0.5 gives 3.5. Then 1.75 is added when PC is set, 0.4
    /// with a torch and 0.1 per ViewMod point.
    /// </summary>
    public float FOV_normal
    {
        get { return (Head != null ? (Head.FOW_main + (4f - Head.FOW_main) * ViewModReducePercent) : 4f) + (PC ? 1.75f : 0) + (torch ? 0.4f : 0f) + ViewMod * 0.1f; }
    }

    /// <summary>
    /// Same shape as FOV_normal with a bare base of 4.65, a torch bonus of 0.3 and 0.05 per ViewMod
    /// point.
    /// </summary>
    public float FOV_mod
    {
        get { return (Head != null ? (Head.FOW_mod + (4.65f - Head.FOW_mod) * ViewModReducePercent) : 4.65f) + (PC ? 1.75f : 0) + (torch ? 0.3f : 0f) + ViewMod * 0.05f; }
    }

    /// <summary>
    /// Turns saved building levels into capacity, armor and scaled stats. The order matters:
    /// armorMod gets its bonus before being passed to InitializeStats, and defAttackDamage captures
    /// the prefab value before it is scaled.
    /// </summary>
    private void Awake()
    {
        base.Awake();

        PC = true;

        // Maps the "bld_boat" level to a capacity: 1 middle, 2 large, 3 veryLarge, 4 to 6 giant.
        // Zero, negatives and values above 6 fall to the default case and give small.
        switch (FileBasedPrefs.GetInt("bld_boat", 0))
        {
            default:
                invSize = InventorySize.small;
                break;
            case 1:
                invSize = InventorySize.middle;
                break;
            case 2:
                invSize = InventorySize.large;
                break;
            case 3:
                invSize = InventorySize.veryLarge;
                break;
            case 4:
            case 5:
            case 6:
                invSize = InventorySize.giant;
                break;
        }

        // Each "bld_defence" level adds 1.5 armor, so level 4 adds 6.
        armorMod += FileBasedPrefs.GetInt("bld_defence", 0) * 1.5f;

        defAttackDamage = attackDamage;

        // Attributes are read per class name, and the level comes from "curPoints" plus the class
        // index, which XPCoroutine writes on level-up. HP, stamina and damage each grow 3% per
        // level of their building, so level 5 multiplies hpMax by 1.15.
        InitializeStats(FileBasedPrefs.GetInt(charClass.ToString() + "_endurance", 0),
                FileBasedPrefs.GetInt(charClass.ToString() + "_strength", 0),
                FileBasedPrefs.GetInt(charClass.ToString() + "_agility", 0),
                FileBasedPrefs.GetInt(charClass.ToString() + "_intelegence", 0),
                FileBasedPrefs.GetInt("curPoints" + (int)this.charClass, 0),
                hpMax * (1f + FileBasedPrefs.GetInt("bld_hsptl", 0) * 0.03f),
                stMax * (1f + FileBasedPrefs.GetInt("bld_crit", 0) * 0.03f),
                defAttackDamage * (1f + FileBasedPrefs.GetInt("bld_fght", 0) * 0.03f),
                armorMod
        );

        // A saved "bld_pockets" value of 0 gives an empty array, so no quick slots are ever
        // filled.
        usablesSize = FileBasedPrefs.GetInt("bld_pockets", 0);
        usables = new SO_ItemUsable[usablesSize];

        // Needs the level that InitializeStats just set. It also zeroes xp_cur.
        UpdateXPmax();
    }

    /// <summary>
    /// Overwrites the base attributes, level, maximum HP and stamina, attack damage and armorMod.
    /// The attribute setters leave the *_Mod bonuses untouched.
    /// </summary>
    public void InitializeStats(int end, int str, int agl, int ing, int lvl, float hp, float st, float damage, float defence)
    {
        Att_Endurance = end;
        Att_Strength = str;
        Att_Agility = agl;
        Att_Intelegence = ing;

        this.lvl = lvl;

        HP_max = hp;
        ST_max = st;
        attackDamage = damage;
        armorMod = defence;
    }

    /// <summary>
    /// Collects mobs closer than the given distance. It compares squared lengths with
    /// distance*distance, so no square root is taken; a mob exactly at the distance is left out.
    /// </summary>
    public System.Collections.Generic.List<Mob> NearestMobs(float distance)
    {
        System.Collections.Generic.List<Mob> nearestMobs = new System.Collections.Generic.List<Mob>();
        if (GameManager.Instance)
        {
            foreach (AIController ai in GameManager.Instance.mobsAI)
            {
                // AIs with an empty spawnList skip this inner scan; spawned objects that are null
                // or have no Mob component are ignored.
                if (System.Linq.Enumerable.Count<UnityEngine.GameObject>(ai.spawnList) > 0)
                {
                    foreach (UnityEngine.GameObject obj in ai.spawnList)
                    {
                        if (obj != null && obj.GetComponent<Mob>())
                        {
                            if ((float)(obj.transform.position - base.transform.position).sqrMagnitude < distance*distance)
                            {
                                nearestMobs.Add(obj.GetComponent<Mob>());
                            }
                        }
                    }
                }
                // The AI's own creature is also tested, so both spawner-made mobs and AI-driven
                // mobs are included.
                if (ai != null && ai._creature is Mob)
                {
                    if ((float)(ai.transform.position - base.transform.position).sqrMagnitude < distance * distance)
                    {
                        nearestMobs.Add(ai._creature as Mob);
                    }
                }
            }
        }
        return nearestMobs;
    }

    /// <summary>
    /// Runs after every Awake, so the stats from InitializeStats are in place. defaultMP keeps the
    /// scaled stamina maximum as it is after Init.
    /// </summary>
    void Start()
    {
        Init();
        defaultMP = ST_max;

        // True when offline or when this peer owns the entity. Only then are the saved real level
        // and items restored, and items load only when FullHP is true.
        if (!(BoltNetwork.IsConnected && !BoltEntityCharacter.entity.IsOwner))
        {
            realLvl = FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0);

            if (FullHP)
                LoadItems();
        }

        // Runs after LoadItems so that slots left empty, or items without an EquipSprite, show the
        // default body sprites.
        EquipCheckDefaults();

        // The owning peer pushes its freshly loaded stats through the photon controller.
        if (BoltNetwork.IsConnected && BoltEntityCharacter.entity.IsOwner)
        {
            if (GetComponent<CharacterPhotonController>() != null)
                GetComponent<CharacterPhotonController>().UpdateCharacterStats();
        }
    }

    /// <summary>
    /// Per-frame updates run only while the PlayerController reports this character as controlled.
    /// </summary>
    void Update()
    {
        if (!ctrl.controlled) return;

        UpdateTick();
    }

    /// <summary>
    /// Restores saved items from per-name counters in FileBasedPrefs. For stackables and artifacts
    /// a stored N adds N - 1 copies, so 3 adds two and 1 adds none. For equipment a stored value
    /// above 100 marks the piece as worn.
    /// </summary>
    void LoadItems()
    {
        UnityEngine.Debug.Log("FullHP : " + FullHP.ToString() + ", so I try load items.");
        int count = 0;

        // Loads the ItemsDB prefab from Resources and keeps its ItemsDataBase. UseItemCharacter
        // relies on this field being set.
        ItemsDB = (Resources.Load("ItemsDB") as GameObject).GetComponent<ItemsDataBase>();

        foreach (SO_ItemUsable item in ItemsDB.usableItems)
        {
            count = FileBasedPrefs.GetInt(item.Name, 0);
            // Counts down to 1 without writing back, so the saved counter for usables stays
            // unchanged.
            for (; count > 1; count--)
            {
                AddItem(item, null, false);
            }
        }
        // Passive items are restored once at most. An item kept on use goes to the inventory; one
        // destroyed on use only has its effect reapplied. The counter is then reset to 1.
        foreach (SO_ItemUsable item in ItemsDB.passiveItems)
        {
            count = FileBasedPrefs.GetInt(item.Name, 0);
            if (count > 1)
            {
                if (!item.destroyOnUsePassive)
                {
                    AddItem(item, null, false);
                }
                else 
                {
                    AddEffect(item.effect, false, false);
                }
                count--;
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }
        // Adds N - 1 copies of each artifact and then resets its counter to 1, so a second load
        // without new saves adds none.
        foreach (SO_ItemTrash item in ItemsDB.artifactItems)
        {
            count = FileBasedPrefs.GetInt(item.Name, 0);
            if (count > 1)
            {
                for (; count > 1; count--)
                {
                    AddItem(item, null, false);
                }
                FileBasedPrefs.SetInt(item.Name, 1);
            }
        }

        // Every matching helmet above 100 is copied into Head, requalified, equipped, and has its
        // counter lowered by one. Body armour below works the same way.
        foreach (SO_ItemHead item in ItemsDB.equipmentHead)
        {
            if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
            {
                Head = SO_ItemHead.Copy(item, Head);
                Head.ChangeQuality(Head.Quality, true);
                FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                EquipItem(Head);
            }
        }
        foreach (SO_ItemBody item in ItemsDB.equipmentBody)
        {
            if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
            {
                Body = SO_ItemBody.Copy(item, Body);
                Body.ChangeQuality(Body.Quality, true);
                FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                EquipItem(Body);
            }
        }

        // Weapons and shield-slot items are loaded from lists kept per class. The berserker branch
        // loads only a weapon list.
        if ((int)this.charClass == 0) //WARRIOR
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_WARRIOR)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = SO_ItemWeapon.Copy(item, Weapon);
                    Weapon.ChangeQuality(Weapon.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Weapon);
                }
            }
            foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_WARRIOR)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Shield = SO_ItemShield.Copy(item, Shield);
                    Shield.ChangeQuality(Shield.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Shield);
                }
            }
        }
        else if (charClass == CharacterClasses.ARCHER) //ARCHER
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_ARCHER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = SO_ItemWeapon.Copy(item, Weapon);
                    Weapon.ChangeQuality(Weapon.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Weapon);
                }
            }
            foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_ARCHER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Shield = SO_ItemShield.Copy(item, Shield);
                    Shield.ChangeQuality(Shield.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Shield);
                }
            }
        }
        else if (charClass == CharacterClasses.WIZARD) //WIZARD
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_WIZARD)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = SO_ItemWeapon.Copy(item, Weapon);
                    Weapon.ChangeQuality(Weapon.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Weapon);
                }
            }
            foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_WIZARD)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Shield = SO_ItemShield.Copy(item, Shield);
                    Shield.ChangeQuality(Shield.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Shield);
                }
            }
        }
        else if (charClass == CharacterClasses.HUNTER) //HUNTER
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_HUNTER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = SO_ItemWeapon.Copy(item, Weapon);
                    Weapon.ChangeQuality(Weapon.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Weapon);
                }
            }
            foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_HUNTER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Shield = SO_ItemShield.Copy(item, Shield);
                    Shield.ChangeQuality(Shield.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Shield);
                }
            }
        }
        else if (charClass == CharacterClasses.BERSERKER) //BERSERKER
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_BERSERKER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = SO_ItemWeapon.Copy(item, Weapon);
                    Weapon.ChangeQuality(Weapon.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Weapon);
                }
            }
        }
        else if (charClass == CharacterClasses.NECROM) //NECROMANCER
        {
            foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_NECROMANCER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Weapon = SO_ItemWeapon.Copy(item, Weapon);
                    Weapon.ChangeQuality(Weapon.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Weapon);
                }
            }
            foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_NECROMANCER)
            {
                if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                {
                    Shield = SO_ItemShield.Copy(item, Shield);
                    Shield.ChangeQuality(Shield.Quality, true);
                    FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
                    EquipItem(Shield);
                }
            }
        }
        // Tells the network controller about the new gear once all slots have been restored.
        GetComponent<CharacterPhotonController>().ChangeEquip();
    }

    /// <summary>
    /// Matches by Name, not by reference. As a side effect it drops null entries from the inventory
    /// before the scan.
    /// </summary>
    public bool InventoryContainsItem(SO_Item item)
    {
        if (inventory != null && inventory.Count > 0 && item != null)
        {
            inventory.RemoveAll(i => i == null);

            foreach (SO_Item inventoryItem in inventory)
            {
                if (item.Name == inventoryItem.Name)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only items still listed in ItemsDB.items are handled. Their saved counter drops by one but
    /// never below 1, and the item is taken out of that list.
    /// </summary>
    public void UseItemCharacter(SO_ItemUsable item)
    {
        if (ItemsDB.items.Contains(item))
        {
            if (FileBasedPrefs.GetInt(item.Name, 0) > 1) FileBasedPrefs.SetInt(item.Name, FileBasedPrefs.GetInt(item.Name, 0) - 1);
            ItemsDB.items.Remove(item);
        }
    }

    /// <summary>
    /// Picks a multiplier from the highest level band passed, from 1 at level 5 or less up to 5
    /// above 70. Then it sets xp_max = 150 + (150 * mod / 3) * lvl. Level 3 gives 150 + 50 * 3 =
    /// 300, and level 12 (mod 1.6) gives 150 + 80 * 12 = 1110.
    /// </summary>
    public void UpdateXPmax()
    {
        xp_cur = 0;
        float mod = 1;
        if (lvl > 70) mod =5;
        else if (lvl > 60) mod = 4;
        else if (lvl > 50) mod = 3.5f;
        else if (lvl > 40) mod = 3.2f;
        else if (lvl > 30) mod = 2.8f;
        else if (lvl > 20) mod = 2.4f;
        else if (lvl > 15) mod = 2.1f;
        else if (lvl > 10) mod = 1.6f;
        else if (lvl > 5) mod = 1.2f;

        xp_max = xp_max_normal + ((xp_max_normal * mod / 3) * lvl);
    }

    /// <summary>
    /// Spawns the PlayerController's heal particles just behind the character and destroys them
    /// after one second. Then it heals through Creature and plays WizHealSound when both it and the
    /// SFX controller exist.
    /// </summary>
    public void AddHP(float value)
    {
        Destroy(Instantiate(GetComponent<PlayerController>().healParticles, transform.position - transform.forward, Quaternion.identity), 1);
        base.AddHP(value);

        if (SFXController.Instance && WizHealSound)
        {
            SFXController.Instance.PlaySFX(WizHealSound);
        }
    }

    /// <summary>
    /// Adds XP with a popup. Positive amounts go into xp_mod and are fed into xp_cur by XPCoroutine
    /// rather than added at once.
    /// </summary>
    public void AddXP(int value, bool fromCloud = false, BoltEntity xpSource = null)
    {
        // Zero or negative amounts matter only in a session. There xp_cur is cut but not below
        // zero, pending XP is dropped, and the loss is shown locally and to other peers. Offline
        // such calls do nothing.
        if (value <= 0)
        {
            if (BoltNetwork.IsConnected)
            {
                // With xp_cur 40, a value of -60 adds -40 and leaves 0, while -10 leaves 30.
                xp_cur += (xp_cur + (float)value < 0) ? (0 - xp_cur) : value;
                xp_mod = 0;
                StopCoroutine(XPCoroutine());
                PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position),
                value + "XP", new Color(1, 0.606f, 0, 1), 1);
                GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, value + "XP", "", new Color(1, 0.606f, 0, 1));
            }
            return;
        }

        // A local award is divided evenly by integer division among the session's connections, for
        // example 100 with 3 connections gives 33, and broadcast. It still continues below, so the
        // local player is credited too. A networked award from another peer's kill is limited to
        // 20% of xp_max, for example 222 when xp_max is 1110.
        if (BoltNetwork.IsConnected)
        {
            if (!fromCloud)
            {
                value /= BoltMatchmaking.CurrentSession.ConnectionsCurrent; //Для каждого игрока мы делим сумму начисляемых очков (как для босса так и для моба) на кол-во игроков
                GlobalEventListener_Dungeon.SendEvent_GetXP(value); //Потом мы отправляем команду на начисление этих очков убийце босса(моба).
            }
            else
            {
                if (xpSource != BoltEntityCharacter.entity)//Если событие идет не от убийцы босса(моба)
                {
                    value = Mathf.Clamp(value, 0, (int)(xp_max * 0.2f));//мы не обнуляем полученные очки, а лишь ограничиваем их.
                }
            }
        }

        // Dead characters, and sleeping players in a session, receive nothing after the split and
        // broadcast above.
        if (alive == false)
            return;

        if (BoltNetwork.IsConnected && PlayerInputManager.Instance.PlayerIsSleeped) return;

        // Applies the xpMod percent bonus and truncates to int; 40 XP with xpMod 25 becomes 50.
        value = (int)(value * (1 + (float)xpMod / 100f));
        if (CameraController.Instance && CameraController.Instance.cam )
        {
            PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position),
                "+" + value + "XP", Color.yellow, 1);
        }
        // Pending XP accumulates, so several quick awards are drained together.
        xp_mod += value;

        StopCoroutine(XPCoroutine());
        StartCoroutine(XPCoroutine());
    }

    /// <summary>
    /// Maps 2 to 120, 3 to 150, 4 to 170 and 5 to 200; any other input gives 100.
    /// </summary>
    int XP_Bonus(int i)
    {
        switch (i)
        {
            case 2:
                return 120;
            case 3:
                return 150;
            case 4:
                return 170;
            case 5:
                return 200;
            default:
                return 100;
        }
    }

    /// <summary>
    /// Moves pending XP into xp_cur over 30 frames, one yield per step; 60 pending XP moves 2 per
    /// frame. The step is fixed when the coroutine starts.
    /// </summary>
    IEnumerator XPCoroutine()
    {
        float step = xp_mod / 30;
        while (xp_mod > 0)
        {
            xp_cur += step;
            xp_mod -= step;

            if (xp_mod < 0) xp_mod = 0;

            // On passing xp_max the level rises and UpdateXPmax zeroes xp_cur, so any overshoot in
            // that frame is not carried into the new level.
            if (xp_cur > xp_max)
            {
                if (LevelUpSFX)
                {
                    SFXController.Instance.PlaySFX(LevelUpSFX, SFXController.Instance.transform.position);
                }

                lvl++;

                if (CameraController.Instance && CameraController.Instance.cam)
                {
                    PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("LEVEL_UP"), Color.yellow, Random.Range(1.3f, 1.5f));
                }

                UpdateXPmax();
                // Saves the new level under the per-class "curPoints" key that Awake reads back,
                // and counts the level-up in "LvlUp".
                FileBasedPrefs.SetInt("curPoints" + (int)this.charClass, lvl);
                FileBasedPrefs.SetInt("LvlUp", FileBasedPrefs.GetInt("LvlUp", 0) + 1);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Adds a copy of the item with sound and popup. Passive effects are applied, matching usable
    /// stacks are merged, empty gear and artifact slots are auto-equipped, and anything else is
    /// appended to the inventory, with a quick slot also filled for active usables.
    /// </summary>
    public void AddItem(SO_Item item, AudioClip SFX_OnGet = null, bool showPoput = true)
    {
        bool checkStackOk = false;

        // Pre-check so a full inventory can still take a non-passive usable that fits an existing
        // stack. A stack takes more while its count is below 3 plus the "bld_stacks" level, so
        // with level 2 a stack grows up to 5.
        if (item is SO_ItemUsable && inventory.Count > 0)
        {
            foreach (SO_Item inventoryItem in inventory)
            {
                if ((inventoryItem is SO_ItemUsable) && inventoryItem.Name == item.Name && ((SO_ItemUsable)item).passive == false &&
                    ((SO_ItemUsable)inventoryItem).count < 3 + FileBasedPrefs.GetInt("bld_stacks", 0))
                {
                    checkStackOk = true;
                    break;
                }
            }
        }

        // A null item, or a full inventory with no stack to join, leaves everything unchanged.
        if (item != null && (inventory.Count < (int)invSize + inv_mod || checkStackOk == true))
        {
            if (!PIM) PIM = GameManager.Instance.GetComponent<PlayerInputManager>();
            // From here on the method works on the copy, so the database asset passed in is never
            // stored in the inventory.
            item = ItemCopy(item);

            if (SFXController.Instance && SFX_OnGet)
                SFXController.Instance.PlaySFX(SFX_OnGet, transform.position);

            Color popupColor = Color.white;

            // Equipment gets a colour by quality (common stays white) and a title. The title uses
            // the English or Russian field by the "lang" pref, or a localized key when TitleEN is
            // empty.
            if (item is SO_ItemEquip)
            {
                if (showPoput == true)
                {
                    string title = "";

                    if (((SO_ItemEquip)item).Quality != Qualities.COMMON1)
                    {
                        switch (((SO_ItemEquip)item).Quality)
                        {
                            case Qualities.UNCOMMON2:
                                popupColor = SO_ItemEquip.rare1_color;
                                break;
                            case Qualities.RARE3:
                                popupColor = SO_ItemEquip.rare2_color;
                                break;
                            case Qualities.EPIC4:
                                popupColor = SO_ItemEquip.rare3_color;
                                break;
                            case Qualities.LEGENDARY5:
                                popupColor = SO_ItemEquip.rare4_color;
                                break;
                        }
                    }

                    if (!string.IsNullOrEmpty(item.TitleEN))
                        title += FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU;
                    else
                        title += LanguageManager.Instance.GetTextValue("item_" + item.Name);

                    // Non-common gear appends the title modifier of its last listed effect, so an
                    // item with three effects shows the third one's modifier.
                    if (((SO_ItemEquip)item).Quality != Qualities.COMMON1)
                    {
                        if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects != null && ((SO_ItemWeapon)item).effects.Count > 0)
                        {
                            title += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemWeapon)item).effects[((SO_ItemWeapon)item).effects.Count - 1].TitleMod_EN :
                                ((SO_ItemWeapon)item).effects[((SO_ItemWeapon)item).effects.Count - 1].TitleMod_RU);
                        }
                        else if (item is SO_ItemBody && ((SO_ItemBody)item).effects != null && ((SO_ItemBody)item).effects.Count > 0)
                        {
                            title += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemBody)item).effects[((SO_ItemBody)item).effects.Count - 1].TitleMod_EN :
                                ((SO_ItemBody)item).effects[((SO_ItemBody)item).effects.Count - 1].TitleMod_RU);
                        }
                        else if (item is SO_ItemHead && ((SO_ItemHead)item).effects != null && ((SO_ItemHead)item).effects.Count > 0)
                        {
                            title += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemHead)item).effects[((SO_ItemHead)item).effects.Count - 1].TitleMod_EN :
                                ((SO_ItemHead)item).effects[((SO_ItemHead)item).effects.Count - 1].TitleMod_RU);
                        }
                        else if (item is SO_ItemShield && ((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0)
                        {
                            title += " " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? ((SO_ItemShield)item).effects[((SO_ItemShield)item).effects.Count - 1].TitleMod_EN :
                                ((SO_ItemShield)item).effects[((SO_ItemShield)item).effects.Count - 1].TitleMod_RU);
                        }
                    }


                    if (CameraController.Instance && CameraController.Instance.cam)
                    {
                        GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, title, "", popupColor);

                        PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), title, popupColor, 1);
                    }
                }
                // Marks the inventory button and the "NewItem" pref so the UI shows that new gear
                // arrived.
                GameManager.Instance.showInvNew = true;
                PlayerPrefs.SetInt("NewItem", 1);
            }
            else
            {
                // Non-equipment colours: artifacts, passives and active usables each use their own
                // inventory colour; other trash stays white.
                if (item is SO_ItemTrash && ((SO_ItemTrash)item).Artifact)
                {
                    popupColor = GameManager.Instance.Inventory.colorArtifacts;
                }
                else if (item is SO_ItemUsable) //big potions, books, other active items
                {
                    if (((SO_ItemUsable)item).passive)
                        popupColor = GameManager.Instance.Inventory.colorPassives;
                    else popupColor = GameManager.Instance.Inventory.colorUsables;
                }

                if (showPoput == true)
                {
                    if (!string.IsNullOrEmpty(item.TitleEN))
                    {
                        GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU, "", popupColor);
                        if (CameraController.Instance && CameraController.Instance.cam)
                        {
                            PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position),
                            FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU, popupColor, 1.2f);
                        }
                    }
                    else
                    {
                        GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, LanguageManager.Instance.GetTextValue("trash_" + item.Name), "", popupColor);
                        if (CameraController.Instance && CameraController.Instance.cam)
                        {
                            PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position),
                            LanguageManager.Instance.GetTextValue("trash_" + item.Name), popupColor, 1.2f);
                        }
                    }

                }

                // A passive is applied at once. If effects of the same kind are already present,
                // each weaker one is removed, and the new effect is added only if at least one was
                // weaker. Equal or stronger existing effects block it.
                if (item is SO_ItemUsable && ((SO_ItemUsable)item).passive)
                {
                    List<IEffect> oldBuffs;
                    if (ContainsEffects(((SO_ItemUsable)item).effect, out oldBuffs))
                    {
                        bool isBetter = false;

                        foreach (IEffect buff in oldBuffs)
                        {
                            if (buff.value < ((SO_ItemUsable)item).effect.value)
                            {
                                isBetter = true;
                                RemoveEffect(buff);
                            }
                        }

                        if (isBetter)
                            AddEffect(((SO_ItemUsable)item).effect, showPoput, false);
                    }
                    else
                        AddEffect(((SO_ItemUsable)item).effect, showPoput, false);

                    // Passives that are destroyed on use never enter the inventory.
                    if (((SO_ItemUsable)item).destroyOnUsePassive == true)
                        return;
                }
            }

            // Stacking runs after the popup, so a merged pickup is still announced. The matching
            // stack's count rises by one and the method ends.
            if (item is SO_ItemUsable) //Если предмет укладывается в стак, увеличиваем кол-во в нем на 1
            {
                if (inventory.Count > 0)
                {
                    foreach (SO_Item inventoryItem in inventory)
                    {
                        if ((inventoryItem is SO_ItemUsable) && inventoryItem.Name == item.Name && ((SO_ItemUsable)item).passive == false &&
                            ((SO_ItemUsable)inventoryItem).count < 3 + FileBasedPrefs.GetInt("bld_stacks", 0))
                        {
                            ((SO_ItemUsable)inventoryItem).count++;
                            PIM.UpdateSlots();
                            return;
                        }
                    }
                }
            }

            if (item)
            {
                bool autoEquip = true;
                // With the auto-equip setting on, gear goes straight into an empty matching slot.
                // Weapons must match weaponType, and shield-slot items must list this class. The
                // local variable stays true only when nothing was equipped, and then the item goes
                // into the inventory.
                if (item is SO_ItemEquip || (item is SO_ItemTrash && ((SO_ItemTrash)item).Artifact))
                {
                    if (SettingsManager.Instance && SettingsManager.Instance.main_autoEquip.isOn)
                    {
                        if ((Head == null && item is SO_ItemHead)
                            || (Weapon == null && item is SO_ItemWeapon && ((SO_ItemWeapon)item).weaponType == weaponType)
                            || (Body == null && item is SO_ItemBody)
                            || (Shield == null && item is SO_ItemShield && ((SO_ItemShield)item).characterClasses.Contains(charClass)))
                        {
                            GameManager.Instance.Inventory.EquipItem((SO_ItemEquip)item);
                            autoEquip = false;
                        }
                        else if (item is SO_ItemTrash && ((SO_ItemTrash)item).Artifact)
                        {
                            // Artifacts fill Art1 first. Art2 needs "bld_arts" at 1 or more and
                            // Art3 needs it at 2 or more.
                            if (Art1 == null)
                            {
                                Art1 = ((SO_ItemTrash)item);
                                EquipArtifact((SO_ItemTrash)item);
                                autoEquip = false;
                            }
                            else if (Art2 == null && FileBasedPrefs.GetInt("bld_arts", 0) >= 1)
                            {
                                Art2 = ((SO_ItemTrash)item);
                                EquipArtifact((SO_ItemTrash)item);
                                autoEquip = false;
                            }
                            else if (Art3 == null && FileBasedPrefs.GetInt("bld_arts", 0) >= 2)
                            {
                                Art3 = ((SO_ItemTrash)item);
                                EquipArtifact((SO_ItemTrash)item);
                                autoEquip = false;
                            }
                        }
                    }
                }
                if (autoEquip == true)
                {
                    inventory.Add(item);
                }
            }
            // An active usable that was added to the inventory also takes the first empty quick
            // slot. Both places hold the same copy, which RemoveItem relies on.
            for (int i = 0; i < usables.Length; i++)
            {
                if (usables[i] == null && item is SO_ItemUsable && ((SO_ItemUsable)item).passive == false)
                {
                    usables[i] = ((SO_ItemUsable)item);
                    PIM.UpdateSlots();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Replaces the item with the result of its concrete type's Copy. Usable is tested first, and
    /// any other type is returned unchanged.
    /// </summary>
    public SO_Item ItemCopy(SO_Item item)
    {
        if (item is SO_ItemUsable)
            item = SO_ItemUsable.Copy((SO_ItemUsable)item, null);
        else if (item is SO_ItemBody)
            item = SO_ItemBody.Copy((SO_ItemBody)item, null);
        else if (item is SO_ItemHead)
            item = SO_ItemHead.Copy((SO_ItemHead)item, null);
        else if (item is SO_ItemWeapon)
            item = SO_ItemWeapon.Copy((SO_ItemWeapon)item, null);
        else if (item is SO_ItemShield)
            item = SO_ItemShield.Copy((SO_ItemShield)item, null);
        else if (item is SO_ItemTrash)
            item = SO_ItemTrash.Copy((SO_ItemTrash)item, null);

        return item;
    }

    /// <summary>
    /// Announces a learned recipe in purple and applies a passive usable's effect. The item itself
    /// is not added to the inventory here, and nothing happens for equipment or when the inventory
    /// is full.
    /// </summary>
    public void AddRecipe(SO_Item item, AudioClip[] SFX_OnGet = null)
    {
        if (inventory.Count < (int)invSize + inv_mod)
        {
            if (SFXController.Instance && SFX_OnGet != null && SFX_OnGet.Length > 0)
                SFXController.Instance.PlaySFX(SFX_OnGet, transform.position, 0, 1);

            if (!(item is SO_ItemEquip))
            {
                if (CameraController.Instance && CameraController.Instance.cam)
                {
                    if (!string.IsNullOrEmpty(item.TitleEN))
                    {
                        PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position),
                        LanguageManager.Instance.GetTextValue("itemGetRecipe") + ": " + (FileBasedPrefs.GetInt("lang", 0) == 0 ? item.TitleEN : item.TitleRU), new Color(0.6f, 0.1f, 0.8f), 2f);
                    }
                    else
                    {
                        PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position),
                        LanguageManager.Instance.GetTextValue("itemGetRecipe") + ": " + LanguageManager.Instance.GetTextValue("trash_" + item.Name), new Color(0.6f, 0.1f, 0.8f), 2f);
                    }
                }
                if (item is SO_ItemUsable && ((SO_ItemUsable)item).passive)
                {
                    AddEffect(((SO_ItemUsable)item).effect, true, false);
                }
            }
        }
    }

    /// <summary>
    /// Reverses EquipArtifact effect by effect, so equip and unequip must stay paired with the same
    /// item for the modifier fields to return to their earlier values.
    /// </summary>
    public void UnequipArtifact(SO_ItemTrash item)
    {
        if (item != null && item.Artifact && item.ArtEffects.Length > 0)
        {
            foreach (ItemEffectArtifact eff in item.ArtEffects)
            {
                switch (eff.effect)
                {
                    case ArtifactEffects.AddHP:
                        hpMod -= eff.value;
                        break;

                    case ArtifactEffects.AddMP:
                        mpMod -= eff.value;
                        break;

                    case ArtifactEffects.AddDamage:
                        damageMod_Value -= eff.value;
                        break;

                    case ArtifactEffects.AddSpeed_move:
                        art_moveSpeed -= eff.value;
                        break;

                    case ArtifactEffects.AddDropChance:
                        art_itemDropChanceMod -= eff.value;
                        // The drop-chance bonus is floored at zero on removal.
                        if (art_itemDropChanceMod < 0) art_itemDropChanceMod = 0;
                        break;

                    case ArtifactEffects.AddStat:
                        switch (eff.targetStat)
                        {
                            case CharacterStats.STR:
                                Att_Strength_Mod -= eff.value;
                                break;
                            case CharacterStats.AGL:
                                Att_Agility_Mod -= eff.value;
                                break;
                            case CharacterStats.END:
                                Att_Endurance_Mod -= eff.value;
                                break;
                            case CharacterStats.INT:
                                Att_Intelegence_Mod -= eff.value;
                                break;
                        }
                        break;

                    case ArtifactEffects.AddSpherePower:
                        art_spheresMod_hp -= eff.value;
                        art_spheresMod_mp -= eff.value;
                        break;

                    case ArtifactEffects.RareAdd_HpReg:
                        // Regeneration effects are stored at a tenth of their value, so 5 becomes
                        // 0.5; equip adds the same amount.
                        art_hpRegMod -= eff.value * 0.1f;
                        break;

                    case ArtifactEffects.RareAdd_MpReg:
                        art_mpRegMod -= eff.value * 0.1f;
                        break;

                    case ArtifactEffects._IgnoreArmorSpeed:
                        art_armorSpeedAnti -= eff.value;
                        // Values under 0.01 are snapped to zero after subtraction. Equip does not
                        // clamp.
                        if (art_armorSpeedAnti < 0.01f) art_armorSpeedAnti = 0;
                        break;

                    case ArtifactEffects._DamageMirror:
                        // The mirror value is a percent, so 15 adds 0.15 to mirrorDamageMod, and
                        // removal floors values under 0.01 to zero.
                        mirrorDamageMod -= eff.value / 100f;
                        if (mirrorDamageMod < 0.01f) mirrorDamageMod = 0;
                        break;

                    // Removing the minimap artifact always shows the fog-of-war object again. The
                    // equip side shows it only when "bld_map" is 0.
                    case ArtifactEffects._Minimap:
                        art_Minimap = false;
                        GameManager.Instance.rightBar.UpdMinimapLvl();
                        GameManager.Instance.rightBar.FOW_go.SetActive(true);
                        break;

                    case ArtifactEffects._ViewRange:
                        ViewMod -= eff.value;
                        break;

                    case ArtifactEffects.ReduceViewRange:
                        // The value is a percent, so 30 shifts the view reduction by 0.3, clamped
                        // to the range 0 to 1.
                        ViewModReducePercent = Mathf.Clamp01(ViewModReducePercent - (eff.value * 0.01f));
                        break;

                    // Pet effects are removed through the PlayerController, which handles the
                    // pets.
                    case ArtifactEffects.AddPetsEffect:
                        ctrl.RemoveEffect_Pets(eff.effectBuff);
                        break;

                    case ArtifactEffects.AddArmor:
                        armorMod -= eff.value;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Adds each artifact effect to the matching modifier field. The derived properties and other
    /// systems read those fields later, so nothing is recomputed here.
    /// </summary>
    public void EquipArtifact(SO_ItemTrash item)
    {
        if (item != null && item.Artifact && item.ArtEffects.Length > 0)
        {
            foreach (ItemEffectArtifact eff in item.ArtEffects)
            {
                switch (eff.effect)
                {
                    case ArtifactEffects.AddHP:
                        hpMod += eff.value;
                        break;

                    case ArtifactEffects.AddMP:
                        mpMod += eff.value;
                        break;

                    case ArtifactEffects.AddDamage:
                        damageMod_Value += eff.value;
                        break;

                    case ArtifactEffects.AddSpeed_move:
                        art_moveSpeed += eff.value;
                        break;

                    case ArtifactEffects.AddDropChance:
                        art_itemDropChanceMod += eff.value;
                        break;

                    case ArtifactEffects.AddStat:
                        switch (eff.targetStat)
                        {
                            case CharacterStats.STR:
                                Att_Strength_Mod += eff.value;
                                break;
                            case CharacterStats.AGL:
                                Att_Agility_Mod += eff.value;
                                break;
                            case CharacterStats.END:
                                Att_Endurance_Mod += eff.value;
                                break;
                            case CharacterStats.INT:
                                Att_Intelegence_Mod += eff.value;
                                break;
                        }
                        break;

                    case ArtifactEffects.AddSpherePower:
                        art_spheresMod_hp += eff.value;
                        art_spheresMod_mp += eff.value;
                        break;

                    case ArtifactEffects.RareAdd_HpReg:
                        art_hpRegMod += eff.value * 0.1f;
                        break;

                    case ArtifactEffects.RareAdd_MpReg:
                        art_mpRegMod += eff.value * 0.1f;
                        break;

                    case ArtifactEffects._IgnoreArmorSpeed:
                        art_armorSpeedAnti += eff.value;
                        break;

                    case ArtifactEffects._DamageMirror:
                        mirrorDamageMod += eff.value / 100f;
                        break;

                    case ArtifactEffects._Minimap:
                        art_Minimap = true;
                        GameManager.Instance.rightBar.UpdMinimapLvl();
                        // Hides fog of war unless the "bld_map" building is present, in which case
                        // it stays as it was.
                        GameManager.Instance.rightBar.FOW_go.SetActive(FileBasedPrefs.GetInt("bld_map", 0) == 0);
                        break;

                    case ArtifactEffects._ViewRange:
                        ViewMod += eff.value;
                        break;

                    case ArtifactEffects.ReduceViewRange:
                        ViewModReducePercent = Mathf.Clamp01(ViewModReducePercent + (eff.value * 0.01f));
                        break;

                    case ArtifactEffects.AddPetsEffect:
                        ctrl.AddEffect_Pets(eff.effectBuff);
                        break;

                    case ArtifactEffects.AddArmor:
                        armorMod += eff.value;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Removes the effects that EquipItem added for this item. Armour effects are removed only when
    /// ArmorEffect_Contains reports false for that slot type.
    /// </summary>
    public void UnequipItem(SO_ItemEquip item)
    {
        if (item is SO_ItemWeapon)
        {
            // A weapon effect is removed only if a buff of the same buffType is in buffsList, and
            // at most once per effect because of the break.
            foreach (ItemEffectWeapon e in ((SO_ItemWeapon)item).effects)
            {
                if (e.effectBuff != null)
                {
                    foreach (Buff b in buffsList)
                    {
                        if (e.effectBuff.buffType == b.buffType)
                        {
                            RemoveEffect(e.effectBuff);
                            if (e.useEffectToPets) ctrl.RemoveEffect_Pets(e.effectBuff);
                            break;
                        }
                    }
                }
            }
        }
        if (item is SO_ItemBody)
        {
            foreach (ItemEffectArmor e in ((SO_ItemBody)item).effects)
            {
                if (e.effectBuff != null)
                {
                    if (ArmorEffect_Contains(e, EquipmentTypes.Body) == false)
                    {
                        // Effects marked zeroingOnRemove are cleared by buff type through the
                        // Creature overload; others go through this class's RemoveEffect, which
                        // also resets the character flags.
                        if (e.zeroingOnRemove)
                        {
                            base.RemoveEffect(e.effectBuff.buffType);
                        }
                        else
                        {
                            RemoveEffect(e.effectBuff);
                        }

                        if (e.useEffectToPets) ctrl.RemoveEffect_Pets(e.effectBuff);
                    }
                }
            }
        }
        if (item is SO_ItemHead)
        {
            foreach (ItemEffectArmor e in ((SO_ItemHead)item).effects)
            {
                if (e.effectBuff != null)
                {
                    if (ArmorEffect_Contains(e, EquipmentTypes.Head) == false)
                    {
                        if (e.zeroingOnRemove)
                        {
                            base.RemoveEffect(e.effectBuff.buffType);
                        }
                        else
                        {
                            RemoveEffect(e.effectBuff);
                        }

                        if (e.useEffectToPets) ctrl.RemoveEffect_Pets(e.effectBuff);
                    }
                }
            }
        }
        if (item is SO_ItemShield)
        {
            if (((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0)
            {
                foreach (ItemEffectArmor e in ((SO_ItemShield)item).effects)
                {
                    if (e.effectBuff != null)
                    {
                        if (ArmorEffect_Contains(e, EquipmentTypes.Shield) == false)
                        {
                            if (e.zeroingOnRemove)
                            {
                                base.RemoveEffect(e.effectBuff.buffType);
                            }
                            else
                            {
                                RemoveEffect(e.effectBuff);
                            }

                            if (e.useEffectToPets) ctrl.RemoveEffect_Pets(e.effectBuff);
                        }
                    }
                }
            }
            // The shield's weapon-style effects are removed only when WeaponEffect_Contains
            // reports false for the shield slot and the buff is currently held. The loop stops
            // after the first removal.
            if (((SO_ItemShield)item).effectsWeapon != null && ((SO_ItemShield)item).effectsWeapon.Count > 0)
            {
                foreach (ItemEffectWeapon e in ((SO_ItemShield)item).effectsWeapon)
                {
                    if (e.effectBuff != null)
                    {
                        if (WeaponEffect_Contains(e.effectBuff, EquipmentSlots.Shield) == false && BuffsContains(e.effectBuff, false))
                        {
                            RemoveEffect(e.effectBuff);
                            if (e.useEffectToPets) ctrl.RemoveEffect_Pets(e.effectBuff);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the item's sprite and adds its effects. It does not assign the Head, Body, Weapon or
    /// Shield fields, so callers set those first, as LoadItems does.
    /// </summary>
    public void EquipItem(SO_ItemEquip item)
    {
        if (item != null)
        {
            if (item.EquipSprite != null)
                switch (item.EquipSlot)
                {
                    case EquipmentSlots.Head:
                        HeadSprite.sprite = item.EquipSprite;
                        break;

                    case EquipmentSlots.Weapon:
                    case EquipmentSlots.Bow:
                    case EquipmentSlots.Staff:
                        // The left-hand sprite is not changed when the item is the ShieldWeapon,
                        // the second weapon kept in the shield slot.
                        if (item != ShieldWeapon) LeftHandSprite.sprite = item.EquipSprite;
                        break;

                    case EquipmentSlots.Shield:
                    case EquipmentSlots.Arrows:
                    case EquipmentSlots.Book:
                        // The right-hand sprite is mirrored while a ShieldWeapon is set, so a
                        // second weapon faces the other way.
                        RightHandSprite.flipX = (ShieldWeapon != null);
                        RightHandSprite.sprite = item.EquipSprite;
                        break;

                    case EquipmentSlots.Body:
                        BodySprite.sprite = item.EquipSprite;
                        break;
                }


            // Every weapon effect with a buff is added. Body, head and shield effects are added
            // only when ArmorEffect_Contains reports false for their slot type, and each can also
            // go to pets.
            if (item is SO_ItemWeapon)
            {
                foreach (ItemEffectWeapon e in ((SO_ItemWeapon)item).effects)
                {
                    if (e.effectBuff != null)
                    {
                        AddEffect(e.effectBuff, true, false);
                        if (e.useEffectToPets) ctrl.AddEffect_Pets(e.effectBuff);
                    }
                }
            }

            if (item is SO_ItemBody)
            {
                foreach (ItemEffectArmor e in ((SO_ItemBody)item).effects)
                {
                    if (e.effectBuff != null && ArmorEffect_Contains(e, EquipmentTypes.Body) == false)
                    {
                        AddEffect(e.effectBuff, true, false);
                        if (e.useEffectToPets) ctrl.AddEffect_Pets(e.effectBuff);
                    }
                }
            }
            if (item is SO_ItemHead)
            {
                foreach (ItemEffectArmor e in ((SO_ItemHead)item).effects)
                {
                    if (e.effectBuff != null && ArmorEffect_Contains(e, EquipmentTypes.Head) == false)
                    {
                        AddEffect(e.effectBuff, true, false);
                        if (e.useEffectToPets) ctrl.AddEffect_Pets(e.effectBuff);
                    }
                }
            }
            if (item is SO_ItemShield)
            {
                if (((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > 0)
                {
                    foreach (ItemEffectArmor e in ((SO_ItemShield)item).effects)
                    {
                        if (e.effectBuff != null && ArmorEffect_Contains(e, EquipmentTypes.Shield) == false)
                        {
                            AddEffect(e.effectBuff, true, false);
                            if (e.useEffectToPets) ctrl.AddEffect_Pets(e.effectBuff);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts default sprites back for empty slots or items without an EquipSprite. The hands sprite
    /// has no equipment source and is always reset.
    /// </summary>
    public void EquipCheckDefaults()
    {
        if (Head == null || Head.EquipSprite == null)
        {
            HeadSprite.sprite = HeadDefault;
        }
        if (Body == null || Body.EquipSprite == null)
        {
            BodySprite.sprite = BodyDefault;
        }
        HandsSprite.sprite = HandsDefault;
        if (Weapon == null || Weapon.EquipSprite == null)
        {
            LeftHandSprite.sprite = LeftHandDefault;
        }
        if (Shield == null || Shield.EquipSprite == null)
        {
            RightHandSprite.sprite = RightHandDefault;
        }
    }

    /// <summary>
    /// Removes one unit of the first item whose Name matches. A usable stack above 1 just loses one
    /// count; otherwise the entry is removed and any matching quick slot is cleared.
    /// </summary>
    public void RemoveItem(SO_Item item)
    {
        if (inventory != null && inventory.Count > 0 && item != null)
        {
            for (int i = 0; i < inventory.Count; i++)
            {
                if (item.Name == inventory[i].Name)
                {
                    //Если в стаке несколько предметов, то мы уменьшаем стак
                    if ((item is SO_ItemUsable && inventory[i] is SO_ItemUsable) && ((SO_ItemUsable)inventory[i]).count > 1)
                    {
                        ((SO_ItemUsable)inventory[i]).count--;
                    }
                    else//иначе, если один предмет использован
                    {
                        // A quick slot is cleared only if its count equals the inventory entry's
                        // count, which is how it is tied to the stack being removed.
                        for (int is_usable = 0; is_usable < usables.Length; is_usable++)
                        {
                            if (usables[is_usable] != null && usables[is_usable].Name == item.Name)
                            {
                                int checkMain = usables[is_usable].count;
                                int checkStack = ((SO_ItemUsable)inventory[i]).count;
                                if (checkMain == checkStack)
                                {
                                    usables[is_usable] = null;
                                }
                            }
                        }

                        inventory.RemoveAt(i);
                    }

                    // The slot UI is refreshed in both branches before the search stops.
                    PIM.UpdateSlots();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Runs only while controlled. It handles the poison screen effect and aura debuffs on nearby
    /// mobs, and heals on blood when bloodsucker is active.
    /// </summary>
    void FixedUpdate()
    {
        if (!ctrl.controlled) return;

        // The camera's ContrastStretch is fetched once a camera exists and starts disabled.
        // Without it the rest of this method is skipped.
        if (contrStretch == null && CameraController.Instance)
        {
            contrStretch = CameraController.Instance.GetComponent<ContrastStretch>();
            contrStretch.enabled = false;
        }
        if (contrStretch == null) return;

        // With the poison-effect setting on, the stretch effect tracks whether debuffDamage is
        // above zero; with the setting off it is kept disabled.
        if (SettingsManager.Instance.vid_efPoisn.isOn)
        {
            if (debuffDamage <= 0 && contrStretch.enabled)
            {
                contrStretch.enabled = false;
            }
            else if (debuffDamage > 0 && contrStretch.enabled == false)
            {
                contrStretch.enabled = true;
            }
        }
        else if (contrStretch.enabled)
        {
            contrStretch.enabled = false;
        }

        // Mobs within 3 units that are not undead, mutants or mechanisms get the stench debuff
        // once. BuffsContains stops it from being stacked every physics step.
        if (zombieStench)
        {
            if (zombieStenchDebuff == null) zombieStenchDebuff = Resources.Load<Debuff>("ZombieStenchDebuff");
            foreach (Mob mob in NearestMobs(3))
            {
                if(mob!= null && mob.mobClass != Mob.MobClassess.undead && mob.mobClass != Mob.MobClassess.mutant && mob.mobClass != Mob.MobClassess.mechanism)
                {
                    if (mob.BuffsContains(zombieStenchDebuff, true) == false)
                    {
                        mob.AddEffect(zombieStenchDebuff, true, false);
                    }
                }
            }
        }

        // Terror follows the same pattern but leaves only undead and mechanisms out, so mutants
        // are affected.
        if (terrorValue > 0)
        {
            if (terrorDebuff == null) terrorDebuff = Resources.Load<Debuff>("TerrorDebuff");
            foreach (Mob mob in NearestMobs(3))
            {
                if (mob != null && mob.mobClass != Mob.MobClassess.undead && mob.mobClass != Mob.MobClassess.mechanism)
                {
                    if (mob.BuffsContains(terrorDebuff, true) == false)
                    {
                        mob.AddEffect(terrorDebuff, true, false);
                    }
                }
            }
        }

        // Adds 0.01 HP per physics step while standing on blood within 0.2 units; at Unity's
        // default 0.02 s fixed step that is 0.5 HP per second.
        if (eff_bloodsucker)
        {
            if (BloodManager.Instance.CheckStaingOnBlood(ctrl.myTransform.position, 0.2f))
            {
                HP_cur += 0.01f;
            }
        }

    }
    
    /// <summary>
    /// If the given AI is the one currently under this player's control, control is released and
    /// the Control buff is removed.
    /// </summary>
    public void CheckControlled(AIController c)
    {
        if (ctrl.controlledMob != null && ctrl.controlledMob == c)
        {
            ctrl.controlledMob = null;
            base.RemoveEffect(BuffTypes.Control);
        }
    }

    /// <summary>
    /// Pets are switched to the same faction so they keep fighting on this character's side.
    /// </summary>
    public void ChangeFaction(Factions faction)
    {
        this.faction = faction;
        if (ctrl.HasPets())
        {
            ctrl.ChangePetsFaction(faction);
        }
    }

    /// <summary>
    /// Clears immortality and class specials. In a session the character is marked dead, its owner
    /// is set not ready and floor transition is stopped. If offline or no player is left alive the
    /// dungeon reloads; otherwise the character stays as a ghost.
    /// </summary>
    public override void Death()
    {
        Immortal = false;

        ctrl.ArchSpecial(false);
        ctrl.WizSpecial(false);

        if (BoltNetwork.IsConnected)
        {
            BoltEntityCharacter.ChangeDiedState(true);

            if (BoltEntityCharacter.entity.IsAttached && BoltEntityCharacter.entity.IsOwner)
            {
                BoltEntityCharacter.PlayerInfo.state.Ready = false;
            }

            if (DungeonNetworkManager.Instance)
            {
                DungeonNetworkManager.Instance.StopNextFloor();
            }
        }

        if (!BoltNetwork.IsConnected || GameManager.Instance.Players_Alived().Count == 0)
        {
            StopAllCoroutines();
            GameManager.Instance.ReloadDungeon();
        }
        else
        {
            // The ghost loses all current and pending XP. The negative AddXP call with fromCloud
            // set drives xp_cur to zero and clears xp_mod.
            if (xp_cur > 0 || xp_mod > 0)
            {
                AddXP(-(int)(xp_cur + xp_mod), true, BoltEntityCharacter.entity);
            }

            // Resets held speed-attack and block input so the ghost does not keep those states.
            if (PlayerInputManager.Instance.spdAtck) PlayerInputManager.Instance.spdAtck = false;
            if (PlayerInputManager.Instance.blockWasPressed) PlayerInputManager.Instance.Block(false);

            PopupTextManager.Instance.CreatePopupText_WorldPosition(transform.position,
                FileBasedPrefs.GetInt("lang", 0) == 1 ? "Призрак" : "Ghost", Color.magenta, 1);
            GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position,
                FileBasedPrefs.GetInt("lang", 0) == 1 ? "Призрак" : "Ghost", "", Color.magenta);
        }
    }

    /// <summary>
    /// Sets the character-level flags and modifiers for a buff type and then lets Creature apply
    /// it. RemoveEffect undoes each case, so new buff types need handling in both.
    /// </summary>
    public void UseEffect(IEffect effect, bool pop = true)
    {
        if (effect is Buff)
        {
            switch (((Buff)effect).buffType)
            {
                case BuffTypes.WeaponEff_IgnoreShield:
                    eff_ignoreShield = true;
                    break;

                case BuffTypes.WeaponEff_Devouring:
                    eff_devouring = true;
                    break;

                case BuffTypes.WeaponEff_Murderer:
                    eff_murderer = true;
                    break;

                case BuffTypes.WeaponEff_Range:
                    // Range and damage percent values are percents: 25 adds 0.25 to rangeMod, and
                    // 20 adds 0.2 to damageMod. ItemEff_DefencePersent adds its raw value to
                    // damageResist.
                    rangeMod += effect.value / 100f;
                    break;

                case BuffTypes.WeaponEff_AddDamageValue:
                case BuffTypes.ItemEff_DamageMod:
                    damageMod_Value += effect.value;
                    break;

                case BuffTypes.WeaponEff_Paralysis:
                    eff_paralysis = true;
                    break;

                case BuffTypes.WeaponEff_Bum:
                    eff_bum = true;
                    break;

                case BuffTypes.WeaponEff_Duel:
                    armorMod += effect.value;
                    break;

                case BuffTypes.ItemEff_SpeedMod_OutOfBattle:
                    eff_speedOutOfBattle = true;
                    break;

                case BuffTypes.ItemEff_SpeedMod_InBattle:
                    eff_speedInBattle = true;
                    break;

                case BuffTypes.ItemEff_DefencePersent:
                    damageResist += effect.value;
                    break;

                case BuffTypes.ItemEff_DamagePersent:
                    damageMod += effect.value / 100f;
                    break;

                case BuffTypes.ItemEff_ArrowsDefence:
                    eff_arrow_protection = true;
                    break;

                case BuffTypes.ItemEff_ArrowsMirror:
                    eff_arrow_mirror = true;
                    break;

                case BuffTypes.ItemEff_Bloodsucker:
                    eff_bloodsucker = true;
                    break;

                // Custom skill buffs store the skill and its target stat on the controller when
                // _customSO is an SO_Skill, then refresh the skill icons.
                case BuffTypes.CustomSkill_Spd:
                    if (((Buff)effect)._customSO is SO_Skill)
                    {
                        ctrl.customSkill_Spd = (SO_Skill)((Buff)effect)._customSO;
                        ctrl.customSkill_Spd_stat = ((Buff)effect).targetStat;
                    }
                    PlayerInputManager.Instance.UpdateSkillsIcons();
                    break;

                case BuffTypes.CustomSkill_Str:
                    if (((Buff)effect)._customSO is SO_Skill)
                    {
                        ctrl.customSkill_Str = (SO_Skill)((Buff)effect)._customSO;
                        ctrl.customSkill_Str_stat = ((Buff)effect).targetStat;
                    }
                    PlayerInputManager.Instance.UpdateSkillsIcons();
                    break;

                case BuffTypes.CustomSkill_Spec:
                    UnityEngine.Debug.Log("Try change custom spec skill");
                    UnityEngine.Debug.Log("_customSO is SO_Skill: " + (((Buff)effect)._customSO is SO_Skill).ToString());
                    if (((Buff)effect)._customSO is SO_Skill)
                    {
                        ctrl.customSkill_Spec = (SO_Skill)((Buff)effect)._customSO;
                        ctrl.customSkill_Spec_stat = ((Buff)effect).targetStat;
                    }
                    if (ctrl.stealth) ctrl.AlphaOff();
                    if (PlayerInputManager.Instance)
                    {
                        PlayerInputManager.Instance.UpdateSkillsIcons();
                    }
                    else
                    {
                        // When PlayerInputManager.Instance is not set, the manager is found on the
                        // object tagged "GameController".
                        GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayerInputManager>().UpdateSkillsIcons();
                    }
                    break;
            }
        }

        // Creature's UseEffect runs after the character fields are set, for every effect including
        // non-Buff ones.
        base.UseEffect(effect, pop);
    }

    /// <summary>
    /// Mirrors UseEffect. Flags are cleared and modifiers are subtracted before the Creature
    /// removal runs.
    /// </summary>
    public void RemoveEffect(IEffect effect)
    {
        if (effect is Buff)
        {
            switch (((Buff)effect).buffType)
            {
                case BuffTypes.WeaponEff_IgnoreShield:
                    eff_ignoreShield = false;
                    break;

                case BuffTypes.WeaponEff_Devouring:
                    eff_devouring = false;
                    break;

                case BuffTypes.WeaponEff_Murderer:
                    eff_murderer = false;
                    break;

                case BuffTypes.WeaponEff_Range:
                    rangeMod -= effect.value / 100f;
                    // After subtraction, a range modifier below 0.1 is snapped to zero.
                    if (rangeMod < 0.1f) rangeMod = 0;
                    break;

                case BuffTypes.WeaponEff_Paralysis:
                    eff_paralysis = false;
                    break;

                case BuffTypes.WeaponEff_Bum:
                    eff_bum = false;
                    break;

                case BuffTypes.WeaponEff_Duel:
                    armorMod -= effect.value;
                    break;

                case BuffTypes.WeaponEff_AddDamageValue:
                case BuffTypes.ItemEff_DamageMod:
                    damageMod_Value -= effect.value;
                    break;

                case BuffTypes.ItemEff_SpeedMod_OutOfBattle:
                    eff_speedOutOfBattle = false;
                    break;

                case BuffTypes.ItemEff_SpeedMod_InBattle:
                    eff_speedInBattle = false;
                    break;

                case BuffTypes.ItemEff_DefencePersent:
                    damageResist -= effect.value;
                    break;

                case BuffTypes.ItemEff_DamagePersent:
                    damageMod -= effect.value / 100f;
                    break;

                case BuffTypes.ItemEff_ArrowsDefence:
                    eff_arrow_protection = false;
                    break;

                case BuffTypes.ItemEff_ArrowsMirror:
                    eff_arrow_mirror = false;
                    break;

                case BuffTypes.ItemEff_Bloodsucker:
                    eff_bloodsucker = false;
                    break;

                case BuffTypes.CustomSkill_Spd:
                    ctrl.customSkill_Spd = null;
                    ctrl.customSkill_Spd_stat = CharacterStats._null;
                    PlayerInputManager.Instance.UpdateSkillsIcons();
                    break;

                case BuffTypes.CustomSkill_Str:
                    ctrl.customSkill_Str = null;
                    ctrl.customSkill_Str_stat = CharacterStats._null;
                    PlayerInputManager.Instance.UpdateSkillsIcons();
                    break;

                case BuffTypes.CustomSkill_Spec:
                    ctrl.customSkill_Spec = null;
                    ctrl.customSkill_Spec_stat = CharacterStats._null;
                    if (ctrl.stealth) ctrl.AlphaOff();
                    PlayerInputManager.Instance.UpdateSkillsIcons();
                    break;
            }
        }

        base.RemoveEffect(effect);
    }

    /// <summary>
    /// The running WaitHostCoroutine, kept so a new WaitHost call can stop it.
    /// </summary>
    IEnumerator tempWaitHost;

    /// <summary>
    /// Only one wait runs at a time: a new call stops the previous coroutine before starting
    /// another for the new host.
    /// </summary>
    public void WaitHost(Transform host)
    {
        if (tempWaitHost != null)
        {
            StopCoroutine(tempWaitHost);
        }

        tempWaitHost = WaitHostCoroutine(host);
        StartCoroutine(tempWaitHost);
    }

    /// <summary>
    /// Turns off physics for the Rigidbody2D until the host is within sqrt(5), about 2.24 units,
    /// checking once per fixed update, then turns it back on.
    /// </summary>
    IEnumerator WaitHostCoroutine(Transform host)
    {
        Rigidbody2D rigid = GetComponent<Rigidbody2D>();

        rigid.simulated = false;
        rigid.isKinematic = true;

        while ((host.transform.position - transform.position).sqrMagnitude > 5f)
        {
            yield return new WaitForFixedUpdate();
        }

        rigid.simulated = true;
        rigid.isKinematic = false;
    }
}
