/*
 * Tracks a game creature's health, stamina, and its poison and petrification build-up, and runs
 * the full incoming-damage pipeline and the buff/debuff bookkeeping. Damage enters through
 * SetDamage, which plays hit visuals and, in a Bolt session, decides which peer applies and
 * broadcasts the hit. SetDamageRPC then stacks facing, range, weapon, shield, armor, crit and
 * clamp modifiers, DamageReaction subtracts HP, and OnDie and Death handle the kill. AddEffect
 * applies instant effects directly; otherwise it copies the effect, clears same-type entries and
 * lets UseEffect add modifiers to the shared mod fields, which RemoveEffect later undoes. An
 * outside caller must drive UpdateTick every frame for regeneration, poison ticks, effect expiry
 * and zero-HP death, and Init must have run first because almost everything dereferences the
 * cached Controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using c;
using SmartLocalization;

using MoreMountains.NiceVibrations;
using Pathfinding;
using UnityEngine.Rendering;
using System.Linq;
using Random = UnityEngine.Random;

/// <summary>
/// Shared base for characters, mobs and NPCs; most class-specific rules are chosen inside these
/// methods with type tests on Character and Mob, while Init, Damage and Death are virtual for
/// subclasses.
/// </summary>
public class Creature : MonoBehaviour
{
    #region VARS
    // genegal
    public string creatureID;

    /// <summary>
    /// Runtime level, read into a character's death-source record and copied onto resurrected
    /// copies; each Lvl_mod buff adds 5 to it.
    /// </summary>
    [HideInInspector] public int lvl = 0;
    /// <summary>
    /// Base level that a summoned creature is reset to in UseEffect before attribute-based levels
    /// are added on top.
    /// </summary>
    public int normalLvl = 0;
    /// <summary>
    /// Cleared while a downed immortal creature recovers in ImmortalPetCoroutine and set again when
    /// it stands up or is revived by a pet-healing item.
    /// </summary>
    public bool lockAsTarget = true;
    /// <summary>
    /// PoisonMax is the base size of the poison build-up meter, with PoisonMaxFull adding
    /// resistances on top; poisonDamageMod scales every once-per-second poison tick in UpdateTick.
    /// </summary>
    public float PoisonMax = 10f, poisonDamageMod = 1f;
    /// <summary>
    /// Base size of the petrification meter; PertificationMaxFull adds resistance buffs, level and
    /// strength.
    /// </summary>
    public float PertificationMax = 8f;
    /// <summary>
    /// Base stamina regeneration per second, before ST_reg adds intelligence and artifact bonuses.
    /// </summary>
    public float st_reg = 3;
    
    /// <summary>
    /// When true, Init fills HP and ST to their computed maxima; when false, values set beforehand,
    /// for example through SetHP_afterLoad, are kept.
    /// </summary>
    public bool FullHP = true;
    public bool checkPet = true;

    [Space]
    public float attackDistance = 0.3f;
    public float attackRange = 0.6f;
    public float attackCD = 0.2f;
    public float attackDamage = 3f;
    /// <summary>
    /// Length of the invulnerability window in ImmortalCoroutine; non-characters get half, so the
    /// default 0.2 s becomes 0.1 s for mobs.
    /// </summary>
    public float immortalCD = 0.2f;
    /// <summary>
    /// Multiplier a blocking non-warrior applies to incoming damage, so the default 0.3 lets 30%
    /// through; warriors use Character.BlockDefence instead.
    /// </summary>
    [Range(0f, 1f)]
    public float blockMod = 0.3f;

    /// <summary>
    /// Applied to this creature when a strength attack breaks its block; the same asset is also put
    /// on attackers by the stoneForce armor effect and by the undead-stun block skill.
    /// </summary>
    public Debuff stuning;
    /// <summary>
    /// Holds a prefab in the inspector; Init replaces the reference with an instance under the
    /// first child, and the rest of the class toggles that instance.
    /// </summary>
    public GameObject stuningParticles;
    public Sprite icon;

    public float attackSTPrice = 5f;
    /// <summary>
    /// Init overwrites this for mobs: mutants get poison blood and elementals plasma.
    /// </summary>
    public BloodManager.BloodType bloodType = BloodManager.BloodType.normal;
    public float stunningMod = 1f;
    /// <summary>
    /// Active effects; AddEffect stores fresh copies here, each counting down its own timeReal in
    /// UpdateBuffs.
    /// </summary>
    [HideInInspector] public List<IEffect> buffsList = new List<IEffect>();

    /// <summary>
    /// Cleared by the CantRegen debuff; while false, both AddHP and passive regeneration in
    /// UpdateTick do nothing.
    /// </summary>
    public bool canRegen = true;

    // -----------------------------
    // Bolt vars:
    CreaturePhotonController _boltEntity = null;
    /// <summary>
    /// Resolved lazily from this object on first read; Init may instead assign a controller found
    /// on a parent.
    /// </summary>
    public CreaturePhotonController BoltEntityCreature
    {
        get
        {
            if (this._boltEntity == null)
                this._boltEntity = GetComponent<CreaturePhotonController>();
            return this._boltEntity;
        }
        set { this._boltEntity = value; }
    }
    /// <summary>
    /// Always true offline; in a session it is true only when this peer owns the attached entity,
    /// which SetDamage uses to pick the single peer that applies a hit.
    /// </summary>
    public bool BoltConfirm { get { if (BoltNetwork.IsConnected) return this.BoltEntityCreature.entity.IsAttached == true && this.BoltEntityCreature.entity.IsOwner == true; return true; } }
    // -----------------------------


    // Hp
    [SerializeField] protected float hpMax = 10f;
    /// <summary>
    /// Maximum HP: base hpMax plus buff hpMod plus endurance for characters, counted 1.5 times for
    /// warriors. Example: a warrior with hpMax 10, hpMod 5 and Att_Endurance 10 gets 10 + 5 + 15 =
    /// 30.
    /// </summary>
    public float HP_max
    {
        get
        {
            float retMax = hpMax;

            float it = 0f;
            // In a session, peers that do not own the entity, or have none attached, see only the
            // base value, so their clamps and percentages ignore buffs and attributes.
            if (BoltNetwork.IsConnected && (BoltEntityCreature == null || BoltEntityCreature.entity.IsAttached == false || BoltEntityCreature.entity.IsOwner == false)) it = 0f;
            else
                it = hpMod + (this is Character ? (int)((Character)this).charClass == (int)CharacterClasses.WARRIOR ? ((Character)this).Att_Endurance * 1.5f : ((Character)this).Att_Endurance : 0f);

            return retMax + it;
        }
        set { this.hpMax = value; }
    }
    /// <summary>
    /// Raw current HP; writes through HP_cur are clamped, while Init and SetHP_afterLoad write it
    /// directly.
    /// </summary>
    protected float HP = 10f;
    public float HP_cur
    {
        get { return HP; }
        // The clamp uses the maximum at write time only, so when a buff that raised the maximum is
        // removed, the removal code reassigns HP_cur to trim it.
        set { HP = Mathf.Clamp(value, 0f, HP_max); }
    }
    /// <summary>
    /// Writes HP without the clamp, so a saved value survives even before the buffs that raise the
    /// maximum are restored.
    /// </summary>
    public void SetHP_afterLoad(float v)
    {
        HP = v;
    }
    /// <summary>
    /// Percentage from 0 to 100 of the maximum; a zero maximum yields a NaN or infinite float
    /// rather than an exception.
    /// </summary>
    public float HP_persent { get { return (HP_cur / HP_max) * 100f; } }
    public float hp_reg = 0.2f;

    // Mana (Stamina)
    [SerializeField] protected float stMax = 10f;
    /// <summary>
    /// Maximum stamina: base stMax plus mpMod, plus shield armor and 1.5× intelligence for wizards
    /// and necromancers, or plain intelligence for other characters. Example: a wizard with stMax
    /// 10, shield armor 4 and Att_Intelegence 8 gets 10 + 4 + 12 = 26. Rage, battle madness and
    /// MP_Seal lower mpMod, so the maximum shrinks while they last.
    /// </summary>
    public float ST_max
    {
        get
        {
            float retMax = stMax;

            float it = 0f;
            if (BoltNetwork.IsConnected && (BoltEntityCreature == null || BoltEntityCreature.entity.IsAttached == false || BoltEntityCreature.entity.IsOwner == false)) it = 0f;
            else
                it = mpMod +
                    (this is Character && (((Character)this).charClass == CharacterClasses.WIZARD || ((Character)this).charClass == CharacterClasses.NECROM) && ((Character)this).Shield != null ? ((Character)this).Shield.Armor : 0f) +
                    (this is Character ? 
                    ((Character)this).charClass == CharacterClasses.WIZARD || ((Character)this).charClass == CharacterClasses.NECROM ? ((Character)this).Att_Intelegence * 1.5f : ((Character)this).Att_Intelegence 
                    : 0f);
            return retMax + it;
        }
        set { this.stMax = value; }
    }
    /// <summary>
    /// Raw current stamina; it also serves as the mana that wizard shields and blocks consume.
    /// </summary>
    protected float ST = 10f;
    public float ST_cur
    {
        get { return ST; }
        set { ST = Mathf.Clamp(value, 0f, ST_max); }
    }
    /// <summary>
    /// Regeneration multiplier that UpdateTick recomputes every tick for characters from block,
    /// shield, stealth and run state; it stays 1 for other creatures.
    /// </summary>
    private float stMod = 1f;

    // poison
    private float pois = 0f;
    /// <summary>
    /// Time.time of the next poison tick, so ticks fire at most once per second.
    /// </summary>
    private float nextPoison;

    /// <summary>
    /// Build-up toward poisoning, clamped to 0..PoisonMaxFull; AddPoison fills it, and UpdateTick
    /// drains it by one per second while no poison damage is active.
    /// </summary>
    public float PoisonCur
    {
        get { return pois; }
        set { pois = Mathf.Clamp(value, 0f, PoisonMaxFull); }
    }
    /// <summary>
    /// Poison threshold: base plus poison-resistance buffs, plus for characters a third of realLvl
    /// and agility (1.5× for archers and hunters). Example: an archer with PoisonMax 10, realLvl 9
    /// and Att_Agility 4 needs 10 + 3 + 6 = 19.
    /// </summary>
    public float PoisonMaxFull
    {
        get
        {
            return PoisonMax + buff_poisonResist + (this is Character ?
                ((Character)this).realLvl / 3f +
                (((Character)this).charClass == CharacterClasses.ARCHER || ((Character)this).charClass == CharacterClasses.HUNTER ? ((Character)this).Att_Agility * 1.5f : ((Character)this).Att_Agility)
                : 0f);
        }
    }

    // stoning
    private float pert = 0f;

    /// <summary>
    /// Petrification build-up, clamped to 0..PertificationMaxFull; AddPetrification fills it and
    /// UpdateTick drains it by one per second.
    /// </summary>
    public float PertificationCur
    {
        get { return pert; }
        set { pert = Mathf.Clamp(value, 0f, PertificationMaxFull); }
    }
    /// <summary>
    /// Same shape as the poison threshold but based on strength, counted 1.5 times for berserkers.
    /// Example: a berserker with PertificationMax 8, realLvl 6 and Att_Strength 4 needs 8 + 2 + 6 =
    /// 16.
    /// </summary>
    public float PertificationMaxFull
    {
        get
        {
            return PertificationMax + buff_stoneResist + (this is Character ?
                ((Character)this).realLvl / 3f +
                (((Character)this).charClass == CharacterClasses.BERSERKER ? ((Character)this).Att_Strength * 1.5f : ((Character)this).Att_Strength)
                : 0f);
        }
    }

    // faction
    public Factions faction;

    // particles
    public GameObject[] StepsParticles;
    [HideInInspector] public int _stepParticlesCounter = 0;

    // control
    public int mobPrice = 1;
    /// <summary>
    /// While true, SetDamageRPC ignores every hit; ImmortalCoroutine toggles it.
    /// </summary>
    public bool Immortal = false;
    public GameObject bloodParticle;
    /// <summary>
    /// One pooled blood instance per creature, created in Awake off-screen at (-100, -100);
    /// CreateBlood and OnDestroy move it and restart it instead of instantiating new ones.
    /// </summary>
    public GameObject cachedBloodParticle;
    /// <summary>
    /// Spawned in OnDestroy on session clients for mobs and destroyed after 25 seconds.
    /// </summary>
    public GameObject deadParticles;
    [HideInInspector] public Controller ctrl;
    /// <summary>
    /// Time.time before which CreateBlood does nothing, which limits blood to one burst per 0.1 s.
    /// </summary>
    private float bloodTimer = 0f;

    // material damage
    public Material NormalMaterial;
    /// <summary>
    /// Put on every child sprite while petrified; NormalMaterial is restored when slowing or
    /// petrification is removed.
    /// </summary>
    public Material DamagedMaterial;

    public Buff DefenceOnStart;

    // buffs
    protected float hpReg_mod = 0, stReg_mod = 0;
    /// <summary>
    /// hpMod and mpMod are flat additions to the maxima; damageMod is a fraction (0.1 means +10%)
    /// and damageMod_Value a flat bonus in Damage; XP buffs stack into xpMod.
    /// </summary>
    protected float hpMod = 0, mpMod = 0, damageMod = 0, damageMod_Value = 0, xpMod = 0;
    /// <summary>
    /// debuffDamage is the summed per-second damage of poison and bleeding; debuffGetDamageMod is
    /// an extra fraction of incoming damage, so 0.2 makes hits 20% stronger.
    /// </summary>
    protected float debuffDamage = 0, debuffGetDamageMod = 0;
    /// <summary>
    /// Extra amount added to HP_max when a NecroLife corpse heals nearby creatures.
    /// </summary>
    protected float necrBloodHpRes = 0;
    protected float armorMod = 0;
    /// <summary>
    /// Percent cut applied after armor, so 20 removes 20% of what armor left.
    /// </summary>
    protected float damageResist = 0;
    /// <summary>
    /// Fraction of armor stripped per hit taken, set from the TerrorDebuff value given in percent.
    /// </summary>
    protected float reduceDefenceOnHitPersent = 0f;
    [HideInInspector] public float getGoldModEffect = 0;
    /// <summary>
    /// Fraction subtracted from incoming damage; zombie stench can push it negative, which raises
    /// damage instead.
    /// </summary>
    [HideInInspector] public float defenceMod = 0;
    [HideInInspector] public float rangeMod = 0;
    /// <summary>
    /// Fraction of each melee hit from an AI attacker that is sent back to that attacker.
    /// </summary>
    [HideInInspector] public float mirrorDamageMod = 0;
    [HideInInspector] public float buff_itemsPriceMod = 0;
    /// <summary>
    /// Flat additions to the poison and petrification thresholds.
    /// </summary>
    [HideInInspector] public float buff_poisonResist = 0, buff_stoneResist = 0;
    [HideInInspector] public int coinsPrice = 0;

    protected bool maxDefence = false;
    protected bool rageDamageMod = false;
    protected bool combatMadness = false;
    protected bool battleHPonKill = false;
    protected bool necroLife = false;
    protected bool necroRessurection = false;
    /// <summary>
    /// Read by OnDeath_Root: the two resurrection flags spawn a copy of this creature, and
    /// necroLife heals nearby creatures of other factions.
    /// </summary>
    protected bool monsterRessurection = false;
    protected bool explOnDie = false;
    protected bool zombieStench = false;

    /// <summary>
    /// Each capped at 15 increments: rage adds 0.01 to damageMod per hit taken and combat madness
    /// 0.03 per kill, so at most +0.15 and +0.45.
    /// </summary>
    protected int rageKilledCount = 0;
    protected int combatMadKilledCount = 0;
    protected int terrorValue = 0;
    /// <summary>
    /// Counts hits taken while reduceDefenceOnHitPersent is set; only increments happen here, so
    /// each later hit strips more armor.
    /// </summary>
    protected int terrorHitsCount = 0;

    /// <summary>
    /// Set by the Gold_GetMe buff and cleared when it is removed.
    /// </summary>
    [HideInInspector] public bool GetGoldNow = false;

    //customSO
    [HideInInspector] public bool shield_AddDamage = false;
    [HideInInspector] public bool shield_heal = false;
    //Unique:
    [HideInInspector] public bool ghostIgnore = false;

    #region SOUNDS

    /// <summary>
    /// Fraction of HP_max drained over time in UpdateTick; any nonzero value also stops passive
    /// regeneration. The _temp value is what a resurrection debuff stores for the copy it will
    /// spawn.
    /// </summary>
    [HideInInspector] public float hpDamagePerSecond = 0f;
    [HideInInspector] public float hpDamagePerSecond_temp = 0f;

    public FloorSurfaceTypes currentFloorType;

    public AudioClip[] StepsSound;
    public AudioClip[] AltStepsSounds_water;
    public AudioClip[] HitSound;
    public AudioClip BowSound;
    public AudioClip[] GetDamageSound;
    public AudioClip DeathSound;
    

    // skill sounds
    public AudioClip ExplosionSound;
    public AudioClip ShieldHit;

    public AudioClip WizShieldSound;
    public AudioClip WizHealSound;

    public AudioClip[] MagicCastSounds;
    public AudioClip WizCntrlSound;
    
    public AudioClip[] FireCoroutineSound;
    // levelup
    public AudioClip LevelUpSFX;

    #endregion
    #region LIGHT

    /// <summary>
    /// _light is the creature's own light; the Light buff hides it and creates _lightAlternative,
    /// and a torch turns off whichever of the two exists.
    /// </summary>
    public SFLight _light;
    public SFLight _lightAlternative;
    public bool torch = false;
    #endregion

    // Abilities and related things
    public GameObject ShieldEffectPrefab;

    // New HUD/status:
    public PetEffect[] UI_stats_PetEffects;

    #endregion
    #region PROPS

    [HideInInspector] public CircleCollider2D coll;
    public Sprite customPreviewSprite;
    private SpriteRenderer _heroSprite;
    public SpriteRenderer[] underWater_spritesHide;
    public SpriteRenderer headSprite;

    public Controller Ctrl
    {
        get
        {
            return ctrl;
        }
        set
        {
            ctrl = value;
        }
    }
    /// <summary>
    /// Stamina regeneration per second: wizards and necromancers gain 0.03 per intelligence point,
    /// other characters 0.02, plus art_mpRegMod. Example: a wizard with st_reg 3 and intelligence
    /// 10 regenerates 3.3 per second before stMod.
    /// </summary>
    public float ST_reg
    {
        get
        {
            return st_reg + (this is Character ? (((Character)this).charClass == CharacterClasses.WIZARD || ((Character)this).charClass == CharacterClasses.NECROM ? (((Character)this).Att_Intelegence * 0.03f) : ((Character)this).Att_Intelegence * 0.02f) + ((Character)this).art_mpRegMod : 0f);
        }
        set
        {
            st_reg = value; 
        }
    }
    /// <summary>
    /// HP regeneration per second: warriors gain 0.02 per endurance point, other characters 0.01,
    /// plus art_hpRegMod. Example: a warrior with hp_reg 0.2 and endurance 10 regenerates 0.4 per
    /// second.
    /// </summary>
    public float HP_reg
    {
        get
        {
            return hp_reg + (this is Character ? ((int)((Character)this).charClass == (int)CharacterClasses.WARRIOR ? (((Character)this).Att_Endurance * 0.02f) : (((Character)this).Att_Endurance * 0.01f)) + ((Character)this).art_hpRegMod : 0f);
        }
        set
        {
            hp_reg = value;
        }
    }
    /// <summary>
    /// Outgoing damage: attackDamage scaled by damageMod, plus the flat bonus. Example:
    /// attackDamage 3, damageMod 0.2 and damageMod_Value 3 give 3 × 1.2 + 3 = 6.6.
    /// </summary>
    public virtual float Damage { get { return (attackDamage * (1f + damageMod)) + damageMod_Value; } }
    public Vector2 Direction { get { return ctrl.Direction; } }

    /// <summary>
    /// Looks up the child named "Hero_warrior" on first use; if it is missing, the field stays null
    /// and the lookup repeats on every access.
    /// </summary>
    public SpriteRenderer heroSprite
    {
        get 
        {
            if (_heroSprite == null)
                transform.Find("Hero_warrior")?.TryGetComponent<SpriteRenderer>(out _heroSprite);
            return _heroSprite;
        }
    }

    // control
    private float nextAliveMiracle = 0f;
    /// <summary>
    /// Time.time after which an AI may switch its target to a new attacker; each switch sets it 4 s
    /// ahead.
    /// </summary>
    private float nextTargetChange = 0f;
    public bool alive = true;

    // Skill Tree
    [HideInInspector] public int warSpec1, warSpec2, warSpec3, wizSpec3;


    /// <summary>
    /// Handle to the short post-hit defence window; _defenceAfterDamage stays true for 0.15 s after
    /// a hit, during which further hits are cut.
    /// </summary>
    private Coroutine DefenceAfterDamage;
    private bool _defenceAfterDamage = false;

    /// <summary>
    /// Handle to the running ImmortalPetCoroutine, so a new downing or a revive can stop it.
    /// </summary>
    private Coroutine tempImPet;

    /// <summary>
    /// Keeps Init from running twice, which would instantiate stun particles from the
    /// already-instantiated copy.
    /// </summary>
    [HideInInspector] public bool initialed = false;

    [HideInInspector] protected PlayerInputManager PIM = null;

    #endregion
    #region  UNITY
    /// <summary>
    /// Creates the pooled blood particle once, unless one was assigned already.
    /// </summary>
    public void Awake()
    {
        if (bloodParticle && !cachedBloodParticle)
            cachedBloodParticle = Instantiate(bloodParticle, new Vector3(-100f, -100f), Quaternion.identity);
    }
    private void Start()
    {
        Init();
    }
    /// <summary>
    /// Sets up references and starting state once. ctrl is fetched first because most later steps
    /// dereference it, and the network entity is resolved before the HP fill because HP_max reads
    /// it. Subclasses override it, and it can be called before Start, as OnDeath_Root does for
    /// resurrected copies.
    /// </summary>
    public virtual void Init()
    {
        if (initialed) return;
        
        ctrl = GetComponent<Controller>();

        if (GetComponent<CreaturePhotonController>())
            BoltEntityCreature = GetComponent<CreaturePhotonController>();
        else if (GetComponentInParent<CreaturePhotonController>())
            BoltEntityCreature = GetComponentInParent<CreaturePhotonController>();
        
        // Bosses skip the instancing, so for them stuningParticles remains the prefab reference.
        if(!(this is Mob) ||  ((Mob)this).mobPriority != Mob.MobPriority.boss)
        {
            if (stuningParticles != null)
            {
                stuningParticles = Instantiate(stuningParticles, transform.GetChild(0));
                stuningParticles.transform.localPosition = new Vector2(0, 0.15f);
                stuningParticles.SetActive(false);
            }
        }

        if (this is Mob)
        {
            if (((Mob)this).mobClass == Mob.MobClassess.mutant)
                bloodType = BloodManager.BloodType.poison;
            else if (((Mob)this).mobClass == Mob.MobClassess.elemental)
                bloodType = BloodManager.BloodType.plasma;
        }

        // HP is written raw while ST goes through the clamp; both end up at the full maximum.
        if (FullHP)
        {
            this.HP = HP_max;
            ST_cur = ST_max;
        }


        // The wizard shield object always starts inactive.
        if (ctrl.wizShield != null)
            ctrl.wizShield.SetActive(false);

        if (buffsList == null || buffsList.Count == 0)
            buffsList = new List<IEffect>();

        // Characters read skill ranks from prefs only offline; in a session they keep the values
        // they already have.
        if (this is Character)
        {
            if (!BoltNetwork.IsConnected)
                LoadPrefs();

            PIM = PlayerInputManager.Instance;
            _light = GetComponentInChildren<SFLight>();
        }
        // The shield effect is looked up by name, so a second call, or an existing child with that
        // name, adds no second copy.
        if (ShieldEffectPrefab && !transform.Find("ShieldEffect"))
        {
            GameObject shield = Instantiate(ShieldEffectPrefab, transform.GetChild(0));
            shield.name = "ShieldEffect";
        }
        (ctrl.anim ?? GetComponent<Animator>()).Rebind();
        (ctrl.anim ?? GetComponent<Animator>()).SetFloat("speed", ctrl.animSpeed);
        (ctrl.anim ?? GetComponent<Animator>()).SetFloat("speedAttack", 1f);

        coll = GetComponent<CircleCollider2D>();

        initialed = true;
    }
    /// <summary>
    /// Sets only the base maxima; current HP and ST are not refilled, so callers wanting full
    /// values need Init with FullHP or their own assignment.
    /// </summary>
    public void SetBaseStats(float hpMax, float stMax)
    {
        this.hpMax = hpMax;
        this.stMax = stMax;
    }
    /// <summary>
    /// Missing keys default to rank 0.
    /// </summary>
    public void LoadPrefs()
    {
        warSpec1 = FileBasedPrefs.GetInt("skill_block", 0);
        warSpec2 = FileBasedPrefs.GetInt("skill_blockIron", 0);
        warSpec3 = FileBasedPrefs.GetInt("blockWalkable", 0);

        wizSpec3 = FileBasedPrefs.GetInt("skill_wizShield", 0);
    }
    /// <summary>
    /// Flips root motion, waits, flips it back and rebinds the animator, with half a second between
    /// each step.
    /// </summary>
    private IEnumerator AnimatorReset()
    {
        yield return new WaitForSeconds(0.5f);
        
        GetComponent<Animator>().applyRootMotion = !GetComponent<Animator>().applyRootMotion;

        yield return new WaitForSeconds(0.5f);

        GetComponent<Animator>().applyRootMotion = !GetComponent<Animator>().applyRootMotion;
        GetComponent<Animator>().Rebind();
    }

    /// <summary>
    /// Stops every coroutine on this component when it is re-enabled, so burning, downed-pet
    /// recovery, the post-hit defence window and footstep swaps do not carry over.
    /// </summary>
    private void OnEnable()
    {
        StopAllCoroutines();
    }

    #endregion
    #region HP, MP calculate
    /// <summary>
    /// Heals through the clamped HP_cur and shows the requested amount as a popup, both locally and
    /// broadcast; it does nothing at all while canRegen is false.
    /// </summary>
    public void AddHP(float value)
    {
        if (!canRegen) return;
        HP_cur += value;
        if (CameraController.Instance && CameraController.Instance.cam && PopupTextManager.Instance)
        {
            PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), value.ToString("F1"), Color.green, 1);
            GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, value.ToString("F1"), "", Color.green);
        }
    }

    #endregion
    #region damage/ death
    /// <summary>
    /// Entry point for damage. Hit visuals run first, and any exception inside them is swallowed so
    /// it cannot block the damage. Offline, the hit always goes to SetDamageRPC. In a session, only
    /// the peer that owns the attacking controller applies and broadcasts it, or, for sourceless
    /// damage, the owner of this entity; every other peer returns after the visuals. The RPC's
    /// popup flag is left false on this path.
    /// </summary>
    public void SetDamage(float dmg, float critical = 1f, bool notPlayerDamage = false, UnityEngine.Object source = null, bool strAttack = false, bool ignoreShield = false, ArrowController arrowSource = null, List<ItemEffectWeapon> effects = null, float ignoreDefencePersent = 0, bool ignoreRedFur = false)
    {
        try
        {
            // Zero or negative values show no blood, no shield clang and no hit sound.
            if (dmg > 0f)
                DamageReactionVisual(source, arrowSource, notPlayerDamage);
        }
        catch { }

        if (BoltNetwork.IsConnected)
        {
            // The attacker's owner applies the hit and then sends the event along with the
            // attacker and the arrow.
            if (source && source is Controller && ((Controller)source)._creature.BoltConfirm)
            {
                SetDamageRPC(dmg, critical, notPlayerDamage, source, strAttack, ignoreShield, arrowSource, effects, ignoreDefencePersent);
                BoltEntityCreature.SendEvent_GetDamage(dmg, source && source is Controller ? (Controller)source : null, arrowSource);
            }
            else if (BoltEntityCreature.entity.IsOwner && source == null)
            {
                // Sourceless damage such as poison ticks or burning is decided by this entity's
                // owner, which sends the event before applying it.
                BoltEntityCreature.SendEvent_GetDamage(dmg);
                SetDamageRPC(dmg, critical, notPlayerDamage, source, strAttack, ignoreShield, arrowSource, effects, ignoreDefencePersent);
            }
            else return;
        }
        else
            SetDamageRPC(dmg, critical, notPlayerDamage, source, strAttack, ignoreShield, arrowSource, effects, ignoreDefencePersent);
    }
    /// <summary>
    /// Applies one hit. The raw value passes, in order, through the post-hit window, facing and
    /// range, the AI first-hit bonus and dodge, weapon effects, pet arts, the wizard shield,
    /// blocking, armor and resistance, buff multipliers and crit, then presentation, last-chance
    /// rules and random clamping, before DamageReaction subtracts it. Immortal, dead or zero-HP
    /// creatures take nothing, though a dead body that still has HP is pushed away by arrows. A
    /// dodge returns early and leaves HP untouched.
    /// </summary>
    public void SetDamageRPC(float dmg, float critical = 1f, bool notPlayerDamage = false, 
        UnityEngine.Object source = null, bool strAttack = false, bool ignoreShield = false, ArrowController arrowSource = null, List<ItemEffectWeapon> effects = null, float ignoreDefencePersent = 0, bool sendPopup = false)
    {

        // getting damage
        if (!Immortal && alive && HP_cur > 0f)
        {
            #region damage mods


            #region defence damage mods

            // Hits inside the 0.15 s window after the previous one are cut to 25% for characters
            // and 50% for others; an ignoreDefencePersent of 100 or more skips this.
            if (ignoreDefencePersent < 100 && _defenceAfterDamage)
            {
                if (this is Character)
                    dmg *= 0.25f;
                else
                    dmg *= 0.5f;
            }

            // Angle between the direction to the attacker and this transform's right axis.
            // Example: an attacker directly behind gives 180°, so the hit is ×1.5; one at 90°
            // gives ×1.25; anything within 80° is unchanged. Hits without a positional source keep
            // 0.
            float angle = 0f;

            if (source != null && source is MonoBehaviour)
            {
                angle = Vector2.Angle(((MonoBehaviour)source).transform.position - transform.position, transform.right);

                if (angle > 140f)
                    dmg *= 1.5f;
                else if (angle > 80f)
                    dmg *= 1.25f;

                // Arrow range rules: within 2 units (squared distance under 4) the hit is ×1.15;
                // otherwise, unless defence is ignored, the player's arrow-protection pet art
                // gives ×0.8, and beyond about 7.75 units (squared distance 60) the hit is ×0.6.
                if (arrowSource)
                {
                    //close
                    if ((transform.position - ((MonoBehaviour)source).transform.position).sqrMagnitude < 4f)
                        dmg *= 1.15f;
                    else if (ignoreDefencePersent < 100)
                    {
                        //PetArt 'ArrowProtection'
                        if (source is PlayerController && ((Character)((PlayerController)source)._creature).eff_arrow_protection)
                            dmg *= 0.8f;

                        // arrow dist
                        if ((transform.position - ((MonoBehaviour)source).transform.position).sqrMagnitude > 60f)
                            dmg *= 0.6f;
                    }
                }
            }

            // An AI with no target that takes a counted hit gets ×1.35 and locks onto the
            // attacker; an AI that already has a target may instead dodge with a 15% chance if it
            // has the DODGE_CHANCE behavior.
            if (ctrl is AIController)
            {
                if (!((AIController)ctrl).HasTarget() && !notPlayerDamage)
                {
                    //no target (1st hit)
                    dmg *= 1.35f;

                    // set 1st target
                    if (source != null && source is Controller)
                        ((AIController)ctrl)._target = ((Controller)source).transform;
                }
                // use 'dodge'
                else if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.DODGE_CHANCE) && Random.value < 0.15f)
                {
                    // The label is chosen by the "lang" pref; the return that follows skips every
                    // later step, so a dodged hit changes nothing.
                    PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), FileBasedPrefs.GetInt("lang") == 1 ? "Уворот" : "Dodge", Color.grey, 1f);
                    SFXController.Instance.PlaySFX(SFXController.Instance.creaturesSFX.dodgeSound, transform.position);
                    return;
                }

                // Parsed as "no target" OR (a 40% roll AND the cooldown has passed); the switch
                // only happens toward a controller of another faction and starts a 4 s cooldown.
                if (((AIController)ctrl)._target == null || Random.value < 0.4f && Time.time > nextTargetChange)
                    if (source != null && source is Controller && ((Controller)source).GetComponent<Creature>().faction != faction)
                    {
                        ((AIController)ctrl)._target = ((Controller)source).transform;
                        nextTargetChange = Time.time + 4f;
                    }
            }
            #endregion
            #region weapon skills mods
            
            // Effects modify the running dmg in list order, so a fire effect listed before a
            // multiplier burns for 30% of the smaller value. The pain and hunter cases do nothing
            // here.
            if (effects != null && effects.Count > 0)
            {
                for (int i = 0; i < effects.Count; i++)
                {
                    switch (effects[i].effect)
                    {
                        case WeaponEffects.damageFire:
                            // Restarts any running burn: 4 ticks of 30% of the current dmg, half a
                            // second apart.
                            WeaponEffect_FireDamage(dmg * 0.3f, 4f);
                            break;
                        case WeaponEffects.damagePoison:
                            // Feeds the poison meter rather than dealing damage directly.
                            WeaponEffect_PoisonDamage(dmg, effects[i].Icon);
                            break;
                        case WeaponEffects.damageMod_Undead:
                            WeaponEffect_UndeadDamage(ref dmg);
                            break;
                        case WeaponEffects.damageMod_Demons:
                            WeaponEffect_DemonDamage(ref dmg);
                            break;
                        case WeaponEffects.bossKilling:
                            WeaponEffect_BossDamage(ref dmg);
                            break;
                        case WeaponEffects.reaper:
                            WeaponEffect_Reaper(ref dmg, ref ignoreShield);
                            break;
                        case WeaponEffects.pain:
                            break;
                        case WeaponEffects.hunter:
                            break;
                    }
                }
            }
            #endregion
            #region pet'arts
            // Pet arts of player attackers. Murderer makes this hit ×1.3, and the attacker also
            // hurts itself by 1% of its own HP_max, clamped to 0.5..5; for example, a 200-HP
            // attacker takes 2.
            if (source is PlayerController)
            {
                // murderer
                if (((Character)((PlayerController)source)._creature).eff_murderer)
                {
                    dmg *= 1.3f;
                    ((Character)((PlayerController)source)._creature).SetDamage(Mathf.Clamp(((PlayerController)source)._creature.HP_max * 0.01f, 0.5f, 5), 1f);
                }

                // devouring
                if (((Character)((PlayerController)source)._creature).eff_devouring)
                {
                    // Devouring puts a 3 s CantRegen debuff on this creature.
                    Debuff deb = ScriptableObject.CreateInstance<Debuff>();
                    deb.debuffType = DebuffTypes.CantRegen;
                    deb.time = 3f;

                    AddEffect(deb, false);
                }
            }

            #endregion
            #region wizard spec

            // An active wizard shield drains stamina and cuts the hit. Example with wizSpec3 = 2
            // and dmg 10: stamina loses 10 × 1.16 = 11.6, and dmg drops by 35% to 6.5. At zero
            // stamina the shield goes off, through ctrl.Attack(21) for an online owner and by
            // deactivating the object otherwise.
            if (ignoreDefencePersent < 100 && !ignoreShield && this is Character && ((Character)this).charClass == CharacterClasses.WIZARD)
            {
                if (ctrl.wizShield.activeInHierarchy)
                {
                    // убираем ману у заклинателя
                    ST_cur -= dmg * (1.2f - (0.02f * (float)wizSpec3));
                    // уменьшаем урон
                    dmg -= dmg * (0.15f + 0.1f * (float)wizSpec3);
                    if (ST_cur <= 0)
                    {
                        // wiz is out of mana - shield off
                        if (BoltNetwork.IsConnected && BoltEntityCreature.entity.IsOwner)
                            ctrl.Attack(21);
                        else
                            ctrl.wizShield.SetActive(false);
                    }
                }
            }

            #endregion
            #region shield mods
            // shield push, mana, block damage
            if (!ignoreShield)
                if (!(this is Mob) || ctrl is BossAI_Paladin || ((Mob)this).mobPriority != Mob.MobPriority.boss)
                    if (ctrl.anim.GetBool("Block"))
                    {
                        // block new

                        ST_cur -= dmg * ((int)ctrl.warriorSkill_Special == (int)WarriorSkillsSpecial.spec1_update ? 1.5f : 1f);

                        // Stamina has already been charged for the raw hit (×1.5 on the mirror
                        // spec); running out drops the block, but this hit is still reduced.
                        if (ST_cur <= 0f)
                            ctrl.Block(false);

                        float persentBlock = 0f;
                        if (this is Character && (int)((Character)this).charClass == (int)CharacterClasses.WARRIOR)
                        {
                            // A warrior's block keeps BlockDefence of the damage, lowered by 40%
                            // of itself against a player attacker with eff_ignoreShield, then
                            // scaled by (1 − ignoreDefencePersent). The spec row multiplies again
                            // below, and a hit from within 60° of the right axis, including any
                            // with no positional source, is halved at the end.
                            persentBlock = ((Character)this).BlockDefence - (source is PlayerController && ((Character)((PlayerController)source)._creature).eff_ignoreShield ? ((Character)this).BlockDefence * 0.4f : 0f);
                            persentBlock *= (1 - ignoreDefencePersent);

                            dmg *= persentBlock;

                            //mirror
                            if ((int)ctrl.warriorSkill_Special == (int)WarriorSkillsSpecial.spec1_update)
                            {
                                // update row
                                if (BuffsContainsType(BuffTypes.DamageMirror))
                                {
                                    // Mirror row with a DamageMirror buff: reflects 25% plus 2%
                                    // per warSpec1 rank of the already-blocked damage. Arrows are
                                    // cloned and fired back along the reversed direction; melee
                                    // attackers are damaged directly.
                                    if (arrowSource)
                                    {
                                        GameObject gagrr = Instantiate(arrowSource.gameObject, transform.position, transform.rotation);
                                        // actual arrows don't have 'give STR when kill' mod
                                        ArrowController arController = gagrr.GetComponent<ArrowController>();
                                        arController.Init(-arrowSource.dir, faction, dmg * (0.25f + 0.02f * warSpec1), 1f, 1, 1, 1, 0, 1, null, false, ctrl);
                                    }
                                    else if (source is Controller)
                                    {
                                        ((Controller)source)._creature.SetDamage(dmg * (0.25f + 0.02f * warSpec1), 0f, false, ctrl);
                                    }
                                }
                                // The mirror row keeps 15% minus 1% per rank. Example at warSpec1
                                // = 5: 35% is reflected and 10% is kept.
                                dmg *= Mathf.Clamp(0.15f - (0.01f * warSpec1), 0f, 1f);
                            }
                            else if (ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec2_getPain)
                            {
                                // iron row

                                // +3 Str  -- after block
                                if (this.damageMod < (0.25f + 0.02f * warSpec2))
                                {
                                    // Iron row: while damageMod is under 0.25 + 0.02 × warSpec2,
                                    // each block re-adds the DamageModMulti buff with 3 more than
                                    // its current value. AddEffect first undoes the old entry, so
                                    // on the second block damageMod moves from 0.03 to 0.06.
                                    IEffect oldPowerBuff = BuffsGet(BuffTypes.DamageModMulti);
                                    Buff str = new Buff(ctrl.shield_DamageMod) { value = (BuffsContainsType(BuffTypes.DamageModMulti) ? ((Buff)oldPowerBuff).value : 0) + 3f };
                                    AddEffect(str);
                                }

                                //PUSH ENEMY
                                if (BuffsContainsType(BuffTypes.PushOnEnemyAttack))
                                {
                                    // Only controller attackers are pushed; arrows are not.
                                    if (source is Controller)
                                        ((Controller)source).PushMe(50f);
                                }

                                // The iron row keeps 25% minus 1% per warSpec2 rank.
                                dmg *= Mathf.Clamp(0.25f - (0.01f * warSpec2), 0f, 1f);
                            }
                            else
                            {
                                // full block row

                                if (BuffsContainsType(BuffTypes.UndeadStunOnAttack))
                                {
                                    // stun undeads - full block row skill
                                    if (source is AIController && ((Mob)((Controller)source)._creature).mobClass == Mob.MobClassess.undead)
                                    {
                                        // 25(++) stun chances
                                        if (Random.value < 0.25f + 0.01f * warSpec3)
                                            ((Controller)source)._creature.AddEffect(stuning);

                                        // Full-block row with UndeadStunOnAttack: undead AI
                                        // attackers are stunned with a 25% plus 1% per warSpec3
                                        // chance, and the hit drops to 10% before the row's own
                                        // factor.
                                        dmg *= 0.1f;
                                    }
                                }

                                // The full-block row keeps 35% minus 1% per warSpec3 rank, clamped
                                // to 0..1.
                                dmg *= Mathf.Clamp(0.35f - (0.01f * warSpec3), 0f, 1f);
                            }

                            // противная хоккейная срань для ивента
                            if (arrowSource && this is Character && ((Character)this).eff_arrow_mirror)
                            {
                                // The reflected arrow carries half of the damage that remains
                                // after the spec row.
                                GameObject block_mirror_arrow = Instantiate(arrowSource.gameObject, transform.position, transform.rotation);
                                // actual arrows don't have 'give STR when kill' mod
                                ArrowController arController = block_mirror_arrow.GetComponent<ArrowController>();
                                arController.Init(-arrowSource.dir, faction, dmg * 0.5f, 1f, 1, 1, 1, 0, 1, null, false, ctrl);
                            }

                            // not from source-side
                            if(angle < 60f)
                                dmg *= 0.5f;
                        }
                        else
                        {
                            // Non-warriors block with blockMod; against eff_ignoreShield the
                            // factor becomes 60% of blockMod.
                            persentBlock = blockMod - (source is PlayerController && ((Character)((PlayerController)source)._creature).eff_ignoreShield ? blockMod * 0.4f : 0f);

                            persentBlock *= (1f - ignoreDefencePersent);

                            dmg *= persentBlock;
                        }

                        // shield stun

                        
                        if (strAttack)
                        {
                            // A strength attack against a block can break it. Mobs are always
                            // exposed, with a 35% chance; characters only when their stamina is
                            // under 2, with an 8% chance. A broken AI block cannot return for 4 s,
                            // and the stun debuff is added.
                            if (!(this is Character) || ST_cur < 2)
                            {
                                if (Random.value < (this is Character ? 0.08f : 0.35f))
                                {
                                    ctrl.Block(false);
                                    if (ctrl is AIController) ((AIController)ctrl).shieldCD = Time.time + 4f;

                                    AddEffect(stuning);
                                }
                            }
                        }
                    }
            #endregion

            // armor defence
            if (this is Character || this is Mob)
            {
                // Armor converts linearly: below 450 the hit is multiplied by 1 − armor/500, and
                // at 450 or more it is fixed at ×0.1. Example: armor 100 gives ×0.8 and 400 gives
                // ×0.2. Characters use ArmorDefence and mobs use Mob.Armor.
                float armorX = 0;
                if (this is Character)
                    armorX = ((Character)this).ArmorDefence;
                else if (this is Mob)
                    armorX = ((Mob)this).Armor;
                // convert armor to damage mod

                if (reduceDefenceOnHitPersent > 0)
                {
                    // block each hit -- for controller:
                    // TerrorArmor 'DecreaseArmor'
                    terrorHitsCount++;
                    // TerrorDebuff strips a growing fraction of armor: at 5% per hit, the fourth
                    // hit removes 20% and the twentieth removes all of it.
                    float defenceReduction = Mathf.Clamp01(reduceDefenceOnHitPersent * terrorHitsCount);
                    armorX *= (1f - defenceReduction);
                }

                // Here ignoreDefencePersent works as a fraction, so 0.25 removes a quarter of the
                // armor.
                armorX *= (1 - ignoreDefencePersent); // no persent for mobs

                if (armorX > 0)
                {
                    if (armorX < 450f)
                        dmg *= (1f - (armorX / 500f));
                    else dmg *= 0.1f;
                }

                // CHECK data effects
                ArmorEffect_CheckEffects(ref source, ref dmg);

                // effects mod
                dmg *= (1f - (damageResist / 100f));
            }
            else if (this is Mob && ((Mob)this).mobPriority > Mob.MobPriority.boss && arrowSource != null)
                dmg *= 0.72f;

            // mods

            if (rageDamageMod && rageKilledCount < 15)
            {
                // Rage grows with hits taken: each adds 0.01 to damageMod, for up to 15 hits.
                rageKilledCount++;
                damageMod += 0.01f;
            }

            // A defenceMod of 0.1 cuts 10%; a debuffGetDamageMod of 0.2 adds 20%.
            dmg *= (1f - defenceMod);
            dmg *= (1f + debuffGetDamageMod);// debuffs
            
            // critical hit fix
            bool crit = false;
            // critical is a percent chance, so the default of 1 crits 1% of the time.
            float addCritDmg = 0;
            if (source is PlayerController)
                addCritDmg = FileBasedPrefs.GetInt("bld_critChance", 0) * 0.5f;

            if (Random.Range(0f, 100f) < critical) // critical
            {
                crit = true;

                if (source is PlayerController)
                    addCritDmg = FileBasedPrefs.GetInt("bld_critDmg", 0) * 0.015f;
                else addCritDmg = 0f;

                // The crit multiplier is 1.5 plus 0.015 per bld_critDmg level for player
                // attackers; for example, level 10 gives ×1.65.
                dmg *= (1.5f + addCritDmg);
            }
            #endregion
            #region AI change target
            if (ctrl is AIController)
            {

                // First-hit alarm: each collider in the controller's target layers within 4 units
                // has a 30% chance to take the attacker as its target, if it is an idle AI with a
                // clear line to this creature.
                if (!((AIController)ctrl).HasTarget() || ((AIController)ctrl).firstTarget) // AI receives its first attack or no target
                    if (source != null && source is Controller)
                    {
                        Collider2D[] targets = Physics2D.OverlapCircleAll(transform.position, 4f, (int)ctrl.targets);
                        if (targets.Length > 0)
                            for (int i = 0; i < targets.Length; i++)
                                if (Random.value < 0.3f)
                                {
                                    if (targets[i].GetComponent<AIController>())
                                        if (!targets[i].GetComponent<AIController>().HasTarget())
                                            if (!targets[i].GetComponent<AIController>().ObstacleToTarget(this.transform.position))
                                                targets[i].GetComponent<AIController>()._target = ((Controller)source).transform;
                                }
                    }
            }
            #endregion

            // fire effect mobs -- little splash
            if (ctrl is AIController && ((AIController)ctrl).fireEffect && arrowSource != null && ctrl.arrowGo != null)
            {
                // A fireEffect AI hit by an arrow answers with a networked copy of its own arrow,
                // sent back along the reversed arrow direction with half its Damage.
                GameObject effectFire = CustomPhotonNetwork.Instantiate(ctrl.arrowGo.gameObject.name, transform.position, transform.rotation);
                // actual arrows don't have 'give STR when kill' mod
                ArrowController arController = effectFire.GetComponent<ArrowController>();
                arController.Init(-arrowSource.dir, faction, this.Damage / 2f, 1f, 1, 1, 1, 0, 1, null, false, null);
            }


            // apply damage to object
            if (ctrl is PlayerController || (source != null && source is PlayerController && ((PlayerController)source)._creature.BoltConfirm) && notPlayerDamage == false)
            {
                // Camera shake, vibration and loss of stealth run only on the owning peer, and in
                // a connected game not for hits dealt by a player controller.
                if (!BoltNetwork.IsConnected || BoltEntityCreature.entity.IsOwner)
                {
                    if(!GameManager.Instance.isConnected || !(source is PlayerController))
                    {
                        // shake
                        if (strAttack || (arrowSource == null || ctrl is PlayerController))
                        {
                            if (!(source is PlayerController))
                                if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn)
                                    MMVibrationManager.Haptic(HapticTypes.MediumImpact);
                            CameraController.Instance.Shake(0.12f, (crit ? 0.25f : 0.1f));
                        }

                        if (this is Character && ((Character)this).ctrl.stealth) // убираем стелс у героя при получении урона
                            ((Character)this).ctrl.ChangeAlpha();
                    }
                }
            }

            // FullDefence leaves 2% of the hit.
            if (maxDefence)
                dmg *= 0.02f;

            // special for player

            if (ctrl is PlayerController)
            {
                // Player last chance: a lethal hit at more than 10 HP is, with a 50% chance (70%
                // for warriors), reduced so that 1–4 HP remain, with a 20 s cooldown. Otherwise, a
                // hit that would leave 6 HP or less is cut to 30–60% with a 10% chance and a 30 s
                // cooldown. Example: at 30 HP, a 40-damage hit becomes 26–29.
                if (HP_cur > 10 && dmg >= HP_cur && Time.time > this.nextAliveMiracle && Random.value < 0.5f + ((int)((Character)this).charClass == (int)CharacterClasses.WARRIOR ? 0.2f : 0f))
                {
                    dmg = HP_cur - Random.Range(1f, 4f);
                    this.nextAliveMiracle = Time.time + 20f;
                }
                else if (HP_cur - dmg <= 6 && Time.time > this.nextAliveMiracle && Random.value < 0.1f)
                {
                    dmg *= Random.Range(0.3f, 0.6f);
                    this.nextAliveMiracle = Time.time + 30f;
                }
            }

			// clamp
			if(this is Character &&  Random.value < 0.8f)
				if (dmg < HP_max * 0.01f || dmg > HP_max * 0.85f)
				{
					// For characters, 80% of hits outside 1%..85% of HP_max are clamped into that
					// range and then jittered by ±20%. Example at HP_max 100: a 0.4 hit becomes
					// 0.8–1.2, and a 95 hit becomes 68–102.
					if (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.OTHER)
						dmg = Mathf.Clamp(dmg, HP_max * 0.01f, HP_max * 0.85f);
					dmg *= Random.Range(0.8f, 1.2f); // for better random some minimal damage
				}

			// Bosses rarely flinch (3.5%, and only while staing is nonzero); a boss running a
			// continuous fire attack calls UseContinusAttack(0, 0) on 30% of hits.
			if(this is Mob && ((Mob)this).mobPriority == Mob.MobPriority.boss)
            {
				// paladin contin -- immune to damages
				if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.CONTINUS_FIRE_COROUTINE) && ((AIController)ctrl).continusAttack)
				{
					if(Random.value < 0.3f)
						((AIController)ctrl).UseContinusAttack(0f, 0f);
				}

				if (Random.value < 0.035f && ctrl.staing != 0)
					ctrl.anim.SetTrigger("GetDamage");
			}
			else if (this is Character && ctrl.necroFire != null && !ctrl.necroFire.activeInHierarchy)
					{
						// Characters flinch with a 35% chance only when their controller has an
						// inactive necroFire object; without one they never play the animation
						// here.
						if (Random.value < 0.35f)
							ctrl.anim.SetTrigger("GetDamage");
					}
			else if (!(this is Character))
            {
				if (arrowSource == null && source != null && source is PlayerController)
				{
					// Mobs hit by a player's melee: big hits (over 15% of HP_max) pass an 85% roll
					// and otherwise fall back to a 50% roll, about 92.5% in total; smaller hits
					// flinch 50% of the time, and arrows 35%.
					if (dmg > HP_max * 0.15f && Random.value < 0.85f)
						ctrl.anim.SetTrigger("GetDamage");
					else if (Random.value < 0.50f)
						ctrl.anim.SetTrigger("GetDamage");
				}
				else if (arrowSource != null)
				{
					if (Random.value < 0.35f)
						ctrl.anim.SetTrigger("GetDamage");
				}
			}

			// Mirror damage only answers melee from AI attackers and is flagged notPlayerDamage.
			if(mirrorDamageMod > 0 && source is AIController && arrowSource == null)
            {
				((AIController)source)._creature.SetDamage(dmg * mirrorDamageMod, 1f, true);
            }

			// The only place in this method where HP changes; it receives the final dmg.
			DamageReaction(dmg, crit, sendPopup);

            // death
            if ((!(this is Character) && HP_cur < 1f) || ((this is Character) && HP_cur <= 0f))
            {
                

                // Character deaths record a source key and level: the arena boss first, then
                // mini-boss or hero mobs, normal mobs (plus an "upper" key for non-normal
                // variants), NPCs, and "debuff_poison" when the source is a Debuff, which
                // UpdateTick passes for near-lethal poison ticks.
                if (this is Character)
                {
                    string dSource = "";
                    if (GameManager.Instance.BossArena && BossAI.InstanceOnFloor)
                    {
                        dSource = "mobName_" + BossAI.InstanceOnFloor._creature.creatureID;
                        ((Character)this).DamageSourceLvl = BossAI.InstanceOnFloor._creature.lvl;
                    }
                    else
                    {
                        if (source is AIController && ((AIController)source)._creature is Mob &&
                            (((Mob)((AIController)source)._creature).mobPriority == Mob.MobPriority.miniBoss || ((Mob)((AIController)source)._creature).mobPriority == Mob.MobPriority.hero))
                        {
                            dSource = "mobMiniBoss_" + ((AIController)source)._creature.creatureID;
                            ((Character)this).DamageSourceLvl = ((AIController)source)._creature.lvl;
                        }
                        else if (source is AIController && ((AIController)source)._creature is Mob)
                        {
                            if (((Mob)((AIController)source)._creature).upper != Mob.MobUppers.normal)
                                ((Character)this).DamageSourceUpper = "mobUpper_" + (((Mob)((AIController)source)._creature)._fem ? "fem_" : "") + ((Mob)((AIController)source)._creature).upper.ToString();

                            dSource = "mobName_" + ((AIController)source)._creature.creatureID;
                            ((Character)this).DamageSourceLvl = ((AIController)source)._creature.lvl;
                        }
                        else if (source is AIController && ((AIController)source)._creature is NPC)
                        {
                            dSource = "mobName_" + ((AIController)source)._creature.creatureID;
                            ((Character)this).DamageSourceLvl = ((AIController)source)._creature.lvl;
                        }
                        else if (source is Debuff)
                            dSource = "debuff_poison";
                    }

                    ((Character)this).DamageSource = dSource;
                    HP_cur = 0;
                }

                // Kill credit for character attackers: bum makes this AI explode on death with the
                // attacker's DieExplosion object; devouring raises XP_price by 40% and, when there
                // are more than 4 drops, removes each with a 50% chance; the attacker's killedMobs
                // count rises.
                if (source is Controller && ((Controller)source)._creature is Character)
                {
                    // bum -- explosion
                    if (((Character)((PlayerController)source)._creature).eff_bum)
                    {
                        ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.EXPLORATION_ON_DIE_DAMAGE_FRIENDS);
                        ((AIController)ctrl).explorationGo = ((Character)((PlayerController)source)._creature).BuffsGet(BuffTypes.DieExplosion)?.OnUseGo;
                    }

                    // pet art 'devouring'
                    if (this is Mob && ((Character)((PlayerController)source)._creature).eff_devouring)
                    {
                        ((Mob)this).XP_price = (int)(((Mob)this).XP_price * 1.4f);
                        // drop less
                        if (((Mob)this).dropedGo != null && ((Mob)this).dropedGo.Count > 4)
                            for (int i = ((Mob)this).dropedGo.Count - 1; i >= 0; i--)
                                if (Random.value < 0.5f)
                                    ((Mob)this).dropedGo.RemoveAt(i);
                    }

                    ((Character)((Controller)source)._creature).killedMobs++;
                }

                OnDie(source, strAttack, effects);
            }
            else
            {
                // Starts the 0.15 s defence window only when none is running, so a burst of hits
                // cannot keep extending it.
                if (ignoreDefencePersent < 100 && !_defenceAfterDamage)
                {
                    // start - "defence after damage" (2 sec) + anim "GetDamage"
                    if (DefenceAfterDamage != null)
                        StopCoroutine(DefenceAfterDamage);
                    DefenceAfterDamage = StartCoroutine(DefenceAfterDamageCoroutine());
                }

                // get damage method on different creatures
                ctrl.OnDamage();
                // Mobs also get their own reaction after the controller's.
                if (this is Mob)
                    ((Mob)this).OnGetDamage();
            }
        }
        else if (alive == false && arrowSource != null && source != null && source is MonoBehaviour && HP_cur > 0)
            // влетаем !
            ctrl.PushMeFromPoint(((MonoBehaviour)source).transform.position, 1.5f);
    }
    /// <summary>
    /// Just visual
    /// </summary>
    public void DamageReactionVisual(object source, object arrowController, bool notPlayerDamage)
    {
        // Runs on every peer that calls SetDamage, before network routing, so blood, the shield
        // clang and sounds appear even where the damage itself is dropped.
        CreateBlood();

        // Bosses other than the paladin never play the shield clang.
        if (!(this is Mob) || ctrl is BossAI_Paladin || ((Mob)this).mobPriority != Mob.MobPriority.boss)
            if (ctrl && ctrl.anim && ctrl.anim.GetBool("Block") && SFXController.Instance && ShieldHit)
                SFXController.Instance.PlaySFX(ShieldHit, SFXController.Instance.transform.position);

        // damage
        if (this is Character)
        {
            // The red damage screen shows only for the local owner of the character.
            if (!BoltNetwork.IsConnected || GetComponent<CharacterPhotonController>().entity.IsOwner)
            {
                if (PIM == null) PIM = GameManager.Instance.GetComponent<PlayerInputManager>();
                PIM.GetDamageScreen();
            }
        }

        if (ctrl is PlayerController || (source != null && source is PlayerController && !notPlayerDamage))
        {
            // Shake and vibration happen only on the peer that owns the attacker or this
            // character; arrows get the lighter version, and there is no vibration when a player
            // is the attacker.
            if (!BoltNetwork.IsConnected || ((source != null && source is PlayerController && ((PlayerController)source)._creature.BoltEntityCreature.entity.IsOwner) || (this is Character && BoltEntityCreature.entity.IsOwner)))
            {
                // vibration
                if (arrowController != null)
                {
                    if (!(source is PlayerController))
                        if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn)
                            MMVibrationManager.Haptic(HapticTypes.LightImpact);
                    CameraController.Instance.Shake(0.06f, 0.08f);
                }
                else
                {
                    if (!(source is PlayerController))
                        if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn)
                            MMVibrationManager.Haptic(HapticTypes.MediumImpact);
                    CameraController.Instance.Shake(0.08f, 0.12f);
                }
            }
        }


        // sources have sounds
        if (SFXController.Instance)
        {
            // A single clip plays directly, several are picked at random, and an empty array plays
            // nothing.
            if (GetDamageSound.Length == 1)
                SFXController.Instance.PlaySFX(GetDamageSound[0], transform.position);
            else if (GetDamageSound.Length > 1)
                SFXController.Instance.PlaySFX(GetDamageSound[Random.Range(0, GetDamageSound.Length)], transform.position);
        }
    }
    /// <summary>
    /// In damage - mechanics and visual
    /// </summary>
    public void DamageReaction(float dmg, bool crit, bool sendPopup = true)
    {
        // Only the owner, or an offline game, subtracts HP; other peers only show the popups. A
        // negative dmg heals and shows a green "+" popup.
        if (!BoltNetwork.IsConnected || BoltEntityCreature.entity.IsOwner)
        {
            HP_cur -= dmg;
        }
        //visual
        if (ctrl is BossAI)
        {
            // Feeds the boss damage limit with half the hit, capped at 6 for hits over 12, and
            // ×1.5 on crits. Example: an 8-damage crit adds 6, and a 20-damage crit adds 9.
            float v;
            if (dmg > 12)
                v = 6f;
            else
                v = dmg * 0.5f;
            
            if(crit)
                v *= 1.5f;

            ((BossAI)ctrl).AddDamageLimitValue(v);
        }

        if (CameraController.Instance && CameraController.Instance.cam)
        {
            if (dmg >= 0)
            {
                PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), "-" + dmg.ToString("F1"), Color.red, (crit ? 1.2f : 0.85f));
                // Broadcast only when the caller asks; the SetDamage path leaves this false.
                if (sendPopup)
                    GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, "-" + dmg.ToString("F1"), "", Color.red);
            }
            else
            {
                PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), "+" + Mathf.Abs(dmg).ToString("F1"), Color.green, (crit ? 1.5f : 1f));
                if (sendPopup)
                    GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, "+" + Mathf.Abs(dmg).ToString("F1"), "", Color.green);
            }
        }


    }
    /// <summary>
    /// Drives the flag checked at the top of SetDamageRPC, which stays true for 0.15 s.
    /// </summary>
    private IEnumerator DefenceAfterDamageCoroutine()
    {
        _defenceAfterDamage = true;
        yield return new WaitForSeconds(0.15f);
        _defenceAfterDamage = false;
    }

    /// <summary>
    /// on HP <= 0
    /// </summary>
    protected void OnDie(UnityEngine.Object source = null, bool str =false, List<ItemEffectWeapon> effects = null)
    {
        // Runs once per death, because alive is cleared before Death is called and later calls
        // return here.
        if (!alive) return;

        // Creatures with the IMMORTAL additional behavior are downed instead of killed:
        // ImmortalPetCoroutine clears alive itself, brings them back later, and none of the kill
        // rewards below are given.
        if (ctrl is AIController && ((AIController)ctrl).additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL))
        {
            if (tempImPet != null)
                StopCoroutine(tempImPet);
            tempImPet = StartCoroutine(ImmortalPetCoroutine());
        }
        else
        {
            // Kill rewards for controller attackers: berserker specials scaled by this creature's
            // HP_max, 5% of this HP_max as vampirism for strength attacks when
            // warriorSkill_Strength has its zero value, and the same 5% from a vamp_hp weapon.
            if (source != null && source is Controller)
            {
                if (this is Mob)
                    ((Mob)this).damageSourceTemp = source;
                ((Controller)source).CheckBerserkerSpecials(this.HP_max);

                // vampirism
                if (str && (int)((Controller)source).warriorSkill_Strength == 0)
                    ((Controller)source)._creature.AddHP(this.HP_max * 0.05f);

                if (effects != null && WeaponEffects_Contains(effects, WeaponEffects.vamp_hp))
                    ((Controller)source)._creature.AddHP(this.HP_max * 0.05f);

                // vamp_mp gives the attacker 10% of this creature's ST_max as stamina.
                if (effects != null && WeaponEffects_Contains(effects, WeaponEffects.vamp_mp))
                {
                    if (source is PlayerController && CameraController.Instance && CameraController.Instance.cam)
                    {
                        PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), "+" + (this.HP_max * 0.05f).ToString("F1"), Color.blue, 1);
                        GlobalEventListener_Dungeon.SendEvent_ShowPopup(((Controller)source).transform.position, "+" + (this.HP_max * 0.05f).ToString("F1"), "", Color.blue);
                    }
                    ((Controller)source)._creature.ST_cur += this.ST_max * 0.1f;
                }
            }

            // alive goes false before Death, so a hit arriving during Death cannot run OnDie
            // again.
            alive = false;

            // Death
            Death();
        }
    }
    /// <summary>
    /// On session clients while the dungeon is active: blood burst, mob death particles for 25 s, a
    /// report of the mob to GameManager.CheckMobsOnFloor, and the death sound.
    /// </summary>
    private void OnDestroy()
    {
        if (Application.isPlaying)
        {
            if (GameManager.Instance && BoltNetwork.IsConnected && !BoltNetwork.IsServer && DungeonNetworkManager.Instance.state.DungIsActive)
            {
                if (cachedBloodParticle && SettingsManager.Instance.main_blood.isOn)
                {
                    cachedBloodParticle.SetActive(false);
                    cachedBloodParticle.transform.position = ctrl.myTransform.position - Vector3.forward;
                    cachedBloodParticle.SetActive(true);
                }

                if (this is Mob)
                {
                    if (deadParticles)
                        Destroy(Instantiate(deadParticles, transform.position - Vector3.forward, Quaternion.identity), 25f);
                    GameManager.Instance.CheckMobsOnFloor(gameObject, !((Mob)this).uncheckInGM, false);
                }

                if (SFXController.Instance && DeathSound)
                    SFXController.Instance.PlaySFX(DeathSound, transform.position);

            }
        }
    }
    /// <summary>
    /// Stops a pending pet recovery without reviving the pet.
    /// </summary>
    protected void StopPetsImmortal()
    {
        
            if (tempImPet != null)
                StopCoroutine(tempImPet);
    }
    /// <summary>
    /// Downed state for immortal creatures, lasting 16 s. A controlled one is set to 1 HP, released
    /// from control, dropped as a target by every AI and the arena boss, has its path cleared, and
    /// heals HP_max/32 per second while stunned, so it stands up with about half of HP_max plus 1.
    /// An uncontrolled one only waits. In both cases alive and lockAsTarget are restored at the
    /// end.
    /// </summary>
    private IEnumerator ImmortalPetCoroutine()
    {
        alive = false;
        lockAsTarget = false;

        stuningParticles.SetActive(true);
        ctrl.Staing(0);

        if (ctrl.controlled)
        {
            HP_cur = 1;
            ctrl.ChangeControlled(false);

            // OFF from target
            if (GameManager.Instance && GameManager.Instance.mobsAI != null && GameManager.Instance.mobsAI.Count > 0)
                for (int i = 0; i < GameManager.Instance.mobsAI.Count; i++)
                {
                    if (GameManager.Instance.mobsAI[i]?._target == transform)
                    {
                        GameManager.Instance.mobsAI[i]._target = null;
                        GameManager.Instance.mobsAI[i].OverlapTargets(false);
                    }
                }
            if (GameManager.Instance.BossArena)
            {
                BossAI boss = BossAI.InstanceOnFloor;
                if (boss != null)
                {
                    if (boss._target == transform)
                        boss._target = null;
                    boss.OverlapTargets(false);
                }
            }

            if (ctrl is AIController && (ctrl as AIController)._ai != null && (ctrl as AIController)._ai.enabled)
                (ctrl as AIController)._ai.SetPath(null);

            // heal over time
            for (float i = 0; i < (16f); i += Time.fixedDeltaTime)
            {
                // The loop yields once per fixed update. Example: HP_max 64 with 0.02 s fixed
                // steps adds 0.04 per step, 32 in total over 800 steps.
                HP_cur += HP_max * Time.fixedDeltaTime / 32f;

                ctrl.anim.SetBool("stun", true);
                ctrl.Staing(0);
                yield return new WaitForFixedUpdate();
            }


            ctrl.ChangeControlled(true);
        }
        else
            yield return new WaitForSeconds(16f);

        stuningParticles.SetActive(false);
        alive = true;
        lockAsTarget = true;

        ctrl.anim.SetBool("stun", false);
        ctrl.Staing(1);
    }

    /// <summary>
    /// Throttled to one call per 0.1 s. The pooled particle moves and replays with a 70% chance if
    /// the blood setting is on. Decals spawn through BloodManager unless the type is NONE or this
    /// is an undead mob, and mutant mobs spawn them even with the setting off. At zero HP, two
    /// decals at 1.5 scale are spawned.
    /// </summary>
    public void CreateBlood()
    {
        // optimization:
        if (Time.time < bloodTimer)
            return;
        bloodTimer = Time.time + 0.1f;

        if (Random.value < 0.7 && cachedBloodParticle && SettingsManager.Instance.main_blood.isOn)
        {
            cachedBloodParticle.SetActive(false);
            cachedBloodParticle.transform.position = ctrl.myTransform.position - Vector3.forward;
            cachedBloodParticle.SetActive(true);
        }

        if (bloodType != BloodManager.BloodType.NONE && (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.undead))
        {
            if (SettingsManager.Instance.main_blood.isOn || (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.mutant))
            {

                int mod = 1;
                float scale = 1f;
                if (HP_cur <= 0f)
                {
                    mod *= 2;
                    scale = 1.5f;
                }
                for (int x = 0; x < mod; x++)
                {
                    BloodManager.Instance.SpawnBlood(bloodType, ctrl.myTransform.position,scale);
                }
            }
        }

        
    }
    /// <summary>
    /// REQUIRED method: resing, modes
    /// </summary>
    public virtual void Death()
    {

    }
    /// <summary>
    /// root method in on die - exploadves, ress
    /// </summary>
    public void OnDeath_Root()
    {
        // Explosion on death: spawns the DieExplosion object for 1.5 s; every creature within 1.5
        // units that has line of sight takes twice Damage if it belongs to another faction, or 1
        // if allied; containers take 1.
        if (explOnDie)
        {
            if (BuffsContainsType(BuffTypes.DieExplosion) && BuffsGet(BuffTypes.DieExplosion).OnUseGo)
            {
                GameObject expl = Instantiate(BuffsGet(BuffTypes.DieExplosion).OnUseGo, transform.position, transform.rotation);
                Destroy(expl, 1.5f);
            }

            Collider2D[] objs = Physics2D.OverlapCircleAll(transform.position, 1.5f);
            // bum
            foreach (Collider2D obj in objs)
            {
                if (obj.GetComponent<Creature>() && !ctrl.ObstacleToTarget(obj.transform.position))
                {
                    if (obj.GetComponent<Creature>().faction != faction)
                        obj.GetComponent<Creature>().SetDamage(Damage * 2, 1, false);
                    else if (obj.GetComponent<Creature>().faction == faction)
                        obj.GetComponent<Creature>().SetDamage(1, 1, false);
                }
                else if (obj.GetComponent<Container>() && !ctrl.ObstacleToTarget(obj.transform.position))
                {
                    obj.GetComponent<Container>().SetDamage(1f);
                }
            }
        }
        //Resurrecntion
        if (necroRessurection || monsterRessurection)
        {
            // Loads this creature's own prefab by its saving path and spawns a copy at the same
            // level with no price or XP, blackened, on the Pets layer, and added as the local
            // player's pet; NecroRessurection also moves it to the Human faction. The stored rate
            // becomes the copy's hpDamagePerSecond, so it wastes away over time.
            Mob skel = Instantiate(Resources.Load(GetComponent<SavingObject>().GetClearPath) as GameObject, transform.position, transform.rotation).GetComponent<Mob>();
            if (skel)
            {
                if (necroRessurection) skel.faction = Factions.Human;

                skel.mobPrice = 0;
                skel.XP_price = 0;
                skel.lvl = lvl;
                skel.Init();

                skel.hpDamagePerSecond = hpDamagePerSecond_temp;
                skel.uncheckInGM = true;

                foreach (SpriteRenderer s in skel.GetComponentsInChildren<SpriteRenderer>())
                    s.color = Color.black;

                skel.gameObject.layer = LayerMask.NameToLayer("Pets");
                ((PlayerController)GameManager.Instance.Player_Mine().ctrl).AddPet(skel.gameObject);
            }
            
        }
        else if (necroLife)
        {
            // life
            Collider2D[] objs = Physics2D.OverlapCircleAll(transform.position, 4f);
            // Heals each creature of another faction within 4 units that has line of sight by
            // (HP_max + necrBloodHpRes) divided by the number of all colliders found, including
            // those not healed. Example: HP_max 100, bonus 20 and 6 colliders give 20 each.
            if (objs.Length > 0)
            {
                foreach (Collider2D obj in objs)
                {
                    if (obj.gameObject.GetComponent<Creature>() && obj.gameObject.GetComponent<Creature>().faction != faction)
                    {
                        if (!ctrl.ObstacleToTarget(obj.transform.position))
                        {
                            obj.GetComponent<Creature>().AddHP((HP_max + necrBloodHpRes) / objs.Length);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Per-frame work; this class has no Update, so a caller must drive it. A dead creature only
    /// regains one stamina per second. A living one regenerates, drains, dies at zero, ticks
    /// poison, decays its meters, regenerates stamina by mode and expires effects.
    /// </summary>
    public void UpdateTick()
    {
        if (!GameManager.Instance || !initialed || !alive)
        {
            if(!alive) // regen in container
            {
                ST_cur += Time.deltaTime;
                ST_cur = Mathf.Clamp(ST_cur, 0f, ST_max);
            }
            return;
        }
        // living regen
        if (HP_cur < HP_max && this.hpDamagePerSecond == 0 && canRegen)
            HP_cur += Time.deltaTime * (HP_reg + hpReg_mod);


        // hollow block skill
        if (ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec3_hollowBlock && this is Character)
        {
            // The hollow-block spec heals 0.5 + 0.1 per warSpec3 rank HP per second while
            // blocking; at rank 5 that is 1 HP/s.
            if (ctrl.anim.GetBool("Block"))
            {
                HP_cur += (0.5f + 0.1f * warSpec3) * Time.deltaTime;
            }
        }


        if (this.hpDamagePerSecond > 0)
        {
            // Drains hpDamagePerSecond × 0.16 of HP_max per call, scaled by the fixed timestep.
            // Example: rate 0.1, HP_max 100 and a 0.02 step give 0.032 per call.
            HP_cur -= HP_max * this.hpDamagePerSecond * 0.16f * Time.fixedDeltaTime; //With upper lvl NPC, need to make slow regen on 2-3% of hp/sec
        }
        #region DEATH

        // Death from draining goes straight to OnDie with no source, so no kill rewards apply.
        if (HP_cur <= 0)
        {
            OnDie(null, false, null);
        }
        #endregion

        // debuffs
        if (debuffDamage > 0)
        {
            // Poison or bleeding ticks once per second through SetDamage, bypassing shields, with
            // ignoreDefencePersent 100; mutant mobs receive the negative value, which heals them.
            // When HP is within two ticks, a new Debuff is passed as the source so a character's
            // death is recorded as poison. Non-player controllers flag the tick as
            // notPlayerDamage.
            if (Time.time > nextPoison)
            {
                // poison 
                SetDamage((this is Character || (this is Mob && ((Mob)this).mobClass != Mob.MobClassess.mutant)) ? debuffDamage * poisonDamageMod : -debuffDamage * poisonDamageMod, 1f, !(ctrl is PlayerController), HP_cur <= debuffDamage * poisonDamageMod * 2 ? ScriptableObject.CreateInstance<Debuff>() : null, false, true, null, null, 100f);
                nextPoison = Time.time + 1f;
            }
        }
        else
        {
            // poison remove
            PoisonCur -= Time.deltaTime;
        }

        // petrification
        if (PertificationCur > 0f)
        {
            // Petrification build-up fades by one point per second, while the poison meter above
            // fades only when no poison damage is active.
            PertificationCur -= Time.deltaTime;
        }


        // stamina mod
        if (this is Character)
            this.stMod = ctrl.anim.GetBool("Block") ? 0.3f : (ctrl.wizShield.activeInHierarchy ? -0.3f : ((ctrl.stealth || ctrl.run) ? -0.5f : 1f + stReg_mod));

        // mana
        this.ST_cur += Time.deltaTime * this.ST_reg * this.stMod;
        // stMod, set just above for characters, is 0.3 while blocking, −0.3 under a wizard shield,
        // −0.5 in stealth or while running, and 1 + stReg_mod otherwise. Example: with ST_reg 3,
        // running drains 1.5 per second.
        this.ST_cur = Mathf.Clamp(this.ST_cur, 0f, this.ST_max);

        // mana off
        if (this.ST_cur <= 0 && this is Character)
        {
            // With no stamina left, a character loses its wizard shield and stealth, and its
            // controller's RP panel is released and flagged as disabled for lack of mana; this
            // path treats the controller as a PlayerController.
            if (ctrl.wizShield && ctrl.wizShield.activeInHierarchy)
            {
                if (BoltNetwork.IsConnected && BoltEntityCreature.entity.IsOwner)
                    ctrl.Attack(21);
                else
                    ctrl.wizShield.SetActive(false);
            }
            if (ctrl.stealth)
                ctrl.ChangeAlpha();

            ((PlayerController)ctrl).RP.panelPress = false;
            ((PlayerController)ctrl).RP.disableOnNoMana = true;
        }

        // Effect expiry runs last, after this frame's regeneration and damage.
        UpdateBuffs();
    }
    /// <summary>
    /// Timed effects (time other than 0) count timeReal down, and a time of 0 marks a permanent
    /// entry. At the first expired entry, the method removes it, recurses to rescan the shortened
    /// list, refreshes the HUD list and returns, so each recursion level removes one entry.
    /// </summary>
    private void UpdateBuffs()
    {
        if (buffsList.Count > 0)
            for (int i = 0; i < buffsList.Count; i++)
            {
                if (buffsList[i].time != 0)
                {
                    if (buffsList[i].timeReal > 0)
                    {
                        buffsList[i].timeReal -= Time.deltaTime;
                    }
                    else
                    {
                        RemoveEffect(buffsList[i]);
                        UpdateBuffs();

                        if (PIM == null)
                            PIM = GameManager.Instance.PIM;
                        PIM.UpdateBuffsList();
                        return;
                    }
                }
            }
    }
    public bool HasDebuffDamage { get { return debuffDamage > 0; } }
    /// <summary>
    /// Kill bonuses: combat madness adds 0.03 damageMod per kill for up to 15 kills, and rapture of
    /// battle passes the victim's HP_max to the controller.
    /// </summary>
    public void CheckBerserkerSpecials(float hp_Max)
    {
        // mid row
        if (combatMadness && combatMadKilledCount < 15)
        {
            combatMadKilledCount++;
            damageMod += 0.03f;
        }

        // hit row
        if (battleHPonKill)
            ctrl.BersSpecAddHP(hp_Max);
    }

    /// <summary>
    /// Find data in buffsList
    /// </summary>
    /// <param name="buffX">find</param>
    /// <param name="effs">get</param>
    /// <returns: true if contains></returns>
    public bool ContainsEffects(IEffect effect, out List<IEffect> effs)
    {
        // Collects every entry whose buff or debuff type matches; returns true when at least one
        // is found.
        effs = new List<IEffect>();
        bool contains = false;
        bool isBuff = effect is Buff;
        foreach (IEffect e in buffsList)
        {
            if ((isBuff && e is Buff && (effect as Buff).buffType == (e as Buff).buffType) ||
                (!isBuff && e is Debuff && (effect as Debuff).debuffType == (e as Debuff).debuffType))
            {
                contains = true;
                effs.Add(e);
            }
        }

        return contains;
    }

    /// <summary>
    /// Adds or applies an effect. Null effects, and timed effects on a dead creature, are ignored.
    /// HP_add, MP_add, HealMe, Antidot, ThrowKnife, XP_valuePersent, Usable_ResAndHealPets and
    /// JustDamage_Fire act immediately and are never stored. Anything else is broadcast unless
    /// fromBolt is set, copied, has its same-type entries cleared, and is applied and stored by
    /// UseEffect.
    /// </summary>
    public void AddEffect(IEffect effect, bool pop = true, bool fromBolt = false)
    {
        if (effect == null || (effect.time != 0 && !alive)) return;

        if (buffsList == null || buffsList.Count == 0)
            buffsList = new List<IEffect>();

        if (effect is Buff && ((Buff)effect).buffType == BuffTypes.HP_add)
        {
            HP_cur += effect.value;

            GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, "+" + effect.value.ToString("F1"), "", Color.green);
            PopupTextManager.Instance.CreatePopupText_WorldPosition(transform.position, "+" + effect.value.ToString("F1"), Color.green, 1);
        }
        else if (effect is Buff && ((Buff)effect).buffType == BuffTypes.MP_add)
        {
            ST_cur += effect.value;

            GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, "+" + effect.value.ToString("F1"), "", Color.blue);
            PopupTextManager.Instance.CreatePopupText_WorldPosition(transform.position, "+" + effect.value.ToString("F1"), Color.blue, 1);
        }
        else if (effect is Buff && ((Buff)effect).buffType == BuffTypes.HealMe)
        {
            if (this is Character)
            {
                ((Character)this).AddHP(HP_max - (int)HP_cur);
				ctrl.HealPets();
            }
            else HP_cur = HP_max;
            ST_cur = ST_max;
            RemoveEffect(DebuffTypes.Poison); // no poison

        }
        else if(effect is Buff && ((Buff)effect).buffType == BuffTypes.Antidot)
        {
            // remove all debuffs
            RemoveEffect(DebuffTypes.HunterSign);
            RemoveEffect(DebuffTypes.Slowly);
            RemoveEffect(DebuffTypes.Poison);
            RemoveEffect(DebuffTypes.Stun);
            RemoveEffect(DebuffTypes.Bleeding);
        }
        else if(effect is Buff && ((Buff)effect).buffType == BuffTypes.ThrowKnife)
        {
            ST_cur -= 1f;
            ctrl.anim.SetTrigger("GetDamage");

            // damage calc
            float dmg = effect.value;
            if (this is Character)
                switch (((Buff)effect).targetStat)
                {
                    case CharacterStats.STR: dmg += ((Character)this).Att_Strength / 1.5f; break;
                    case CharacterStats.AGL: dmg += ((Character)this).Att_Agility / 1.5f; break;
                    case CharacterStats.END: dmg += ((Character)this).Att_Endurance / 1.5f; break;
                    case CharacterStats.INT: dmg += ((Character)this).Att_Intelegence / 1.5f; break;
                }

            // spawn project
            GameObject proj = Instantiate(effect.OnUseGo, transform.position + transform.right * 0.3f, Quaternion.identity);
            proj.GetComponent<ArrowController>().Init(transform.right, faction, dmg, 1f, 1, 1, 1, 0, 1, SFXController.Instance, false, ctrl);
        }
        else if (effect is Buff && ((Buff)effect).buffType == BuffTypes.XP_valuePersent)
        {
            ctrl.anim.SetTrigger("GetDamage");
            if (this is Character)
                ((Character)this).AddXP((int)(((Character)this).xp_max * (((Buff)effect).value / 100f)), fromBolt, BoltEntityCreature.entity);
        }
        else if (effect is Buff && ((Buff)effect).buffType == BuffTypes.Usable_ResAndHealPets)
        {
            if (this is Character)
            {
                // Snapshot of the pets before LoadPets: pets that appear only after loading are
                // revived ones and get effect.value HP, and downed immortal pets have their
                // recovery stopped and are stood up with the same HP.
                List<GameObject> petsNotDead = new List<GameObject>();

                // remove temp buffs if have
                foreach (GameObject p in ((PlayerController)ctrl).GetPets)
                {
                    petsNotDead.Add(p);
                }
                ((PlayerController)ctrl).HealPets(effect.value);
                ((PlayerController)ctrl).LoadPets();

                foreach (GameObject p in ((PlayerController)ctrl).GetPets)
                {
                    if (!petsNotDead.Contains(p))
                        p.GetComponent<Creature>().HP_cur = effect.value;
                }

                foreach (GameObject p in ((PlayerController)ctrl).GetPets)
                {
                    if (p.GetComponent<Creature>().tempImPet != null)
                    {
                        p.GetComponent<Creature>().StopCoroutine(p.GetComponent<Creature>().tempImPet);
                        p.GetComponent<Creature>().ctrl.ChangeControlled(true);
                        p.GetComponent<Creature>().stuningParticles.SetActive(false);
                        p.GetComponent<Creature>().alive = true;
                        p.GetComponent<Creature>().lockAsTarget = true;

                        p.GetComponent<Creature>().ctrl.anim.SetBool("stun", false);
                        p.GetComponent<Creature>().ctrl.Staing(1);

                        p.GetComponent<Creature>().HP_cur = effect.value;
                    }
                }
            }
        }
        else if (effect is Debuff && ((Debuff)effect).debuffType == DebuffTypes.JustDamage_Fire)
        {
            // fire damage with chance 30 to fire
            if (Random.value < 0.70f)
                SetDamage(HP_max * 0.02f + effect.value, 1f, true);
            else
                SetDamage(HP_max * 0.02f + effect.value, 1f, true, null, false, false, null, new List<ItemEffectWeapon>() {new ItemEffectWeapon(){ effect = WeaponEffects.damageFire } });
        }
        else
        {
            // Summoning buffs are never broadcast; other effects send their kind, type index,
            // duration (−1 for passive buffs) and name.
            if (BoltNetwork.IsConnected && !fromBolt)
                if(!(effect is Buff) || (effect is Buff && ((Buff)effect).buffType != BuffTypes.Usable_SummonCreatureByStat))
                    BoltEntityCreature.SendEvent_GetBuff(effect is Buff, (int)(effect is Buff ? (DebuffTypes)((Buff)effect).buffType : ((Debuff)effect).debuffType), (effect is Buff && ((Buff)effect).Passive ? -1 : effect.time) , effect is Buff ? ((Buff)effect).name : ((Debuff)effect).name);

            // Clears non-passive buffs and all debuffs of the same type first, undoing their
            // modifiers.
            NormalizeEffects(effect);
            IEffect efex;
            if (effect is Buff)
            {
                // The stored entry is a new instance, so countdowns and value changes affect only
                // this holder and not the effect that was passed in.
                efex = ScriptableObject.CreateInstance<Buff>();
                ((Buff)efex).buffType = ((Buff)effect).buffType;
                efex.OnUseGo = ((Buff)effect).OnUseGo;
                ((Buff)efex).Custom_TitleRU = ((Buff)effect).Custom_TitleRU;
                ((Buff)efex).Custom_TitleEN = ((Buff)effect).Custom_TitleEN;
                ((Buff)efex).Custom_DescrRU = ((Buff)effect).Custom_DescrRU;
                ((Buff)efex).Custom_DescrEN = ((Buff)effect).Custom_DescrEN;
                ((Buff)efex)._debuffEffect = ((Buff)effect)._debuffEffect;
                ((Buff)efex).targetStat = ((Buff)effect).targetStat;
                ((Buff)efex)._customSO = ((Buff)effect)._customSO;
            }
            else
            {
                // With a stoneForce armor piece, 30% of stuns are ignored.
                if (((Debuff)effect).debuffType == DebuffTypes.Stun && Random.value < 0.3f)
                    if (ArmorEffect_Contains(ArmorEffect.stoneForce))
                        return;

                efex = ScriptableObject.CreateInstance<Debuff>();
                ((Debuff)efex).debuffType = ((Debuff)effect).debuffType;
                efex.OnUseGo = ((Debuff)effect).OnUseGo;
                ((Debuff)efex).Custom_TitleRU = ((Debuff)effect).Custom_TitleRU;
                ((Debuff)efex).Custom_TitleEN = ((Debuff)effect).Custom_TitleEN;
                ((Debuff)efex).Custom_DescrRU = ((Debuff)effect).Custom_DescrRU;
                ((Debuff)efex).Custom_DescrEN = ((Debuff)effect).Custom_DescrEN;


            }
            efex.icon = effect.icon;
            efex.time = effect.time;
            efex.timeReal = effect.timeReal;
            efex.value = effect.value;
            // Update (if have) effect data
            if (buffsList.Count > 0 && BuffsContains(efex))
            {
                if(this is Character)
                    ((Character)this).RemoveEffect(efex);
                else
                    RemoveEffect(efex);

                if (this is Character)
                    PIM.UpdateBuffsList();
            }


            if (this is Character)
                ((Character)this).UseEffect(efex, pop);
            else UseEffect(efex, pop);
        }
    }
    /// <summary>
    /// Returns the effect of the first passive usable item in a character's inventory whose buff
    /// type matches, or null.
    /// </summary>
    public Buff InventoryGetBuffs(BuffTypes type)
    {
        if (this is Character && ((Character)this).inventory != null && ((Character)this).inventory.Count > 0)
        {
            foreach (SO_Item i in ((Character)this).inventory)
            {
                if (i is SO_ItemUsable && ((SO_ItemUsable)i).passive)
                {
                    if (((SO_ItemUsable)i).effect.buffType == type)
                        return ((SO_ItemUsable)i).effect;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// With checkPassive false, buffs match regardless of their Passive flag; debuffs always match
    /// by type alone.
    /// </summary>
    public bool BuffsContains(IEffect effect, bool checkPassive = true)
    {
        if (buffsList.Count > 0)
            foreach (IEffect iEf in buffsList)
            {
                if ((effect is Buff && iEf is Buff && ((Buff)effect).buffType == ((Buff)iEf).buffType) && (!checkPassive || (((Buff)effect).Passive == ((Buff)iEf).Passive)))
                {
                    return true;
                }
                else if (effect is Debuff && iEf is Debuff && ((Debuff)effect).debuffType == ((Debuff)iEf).debuffType)
                {
                    return true;
                }
            }

        return false;
    }
    public bool BuffsContainsType(BuffTypes type)
    {
        if (buffsList.Count > 0)
            foreach (IEffect iEf in buffsList)
            {
                if (iEf is Buff && type == ((Buff)iEf).buffType)
                {
                    return true;
                }
            }

        return false;
    }
    public bool BuffsContainsType(DebuffTypes type)
    {
        if (buffsList.Count > 0)
            foreach (IEffect iEf in buffsList)
            {
                if (iEf is Debuff && type == ((Debuff)iEf).debuffType)
                {
                    return true;
                }
            }

        return false;
    }
    /// <summary>
    /// can return null
    /// </summary>
    public IEffect BuffsGet(IEffect effect)
    {
        if (buffsList.Count > 0)
            foreach (IEffect iEf in buffsList)
            {
                if (effect is Buff && iEf is Buff && ((Buff)effect).buffType == ((Buff)iEf).buffType)
                {
                    return iEf;
                }
                else if (effect is Debuff && iEf is Debuff && ((Debuff)effect).debuffType == ((Debuff)iEf).debuffType)
                {
                    return iEf;
                }
            }

        return null;
    }
    /// <summary>
    /// can return null
    /// </summary>
    public IEffect BuffsGet(BuffTypes type)
    {
        if (buffsList.Count > 0)
            foreach (IEffect iEf in buffsList)
            {
                if (iEf is Buff && type == ((Buff)iEf).buffType)
                {
                    return iEf;
                }
            }

        return null;
    }
    /// <summary>
    /// can return null
    /// </summary>
    public IEffect BuffsGet(DebuffTypes type)
    {
        if (buffsList.Count > 0)
            foreach (IEffect iEf in buffsList)
            {
                if (iEf is Debuff && type == ((Debuff)iEf).debuffType)
                {
                    return iEf;
                }
            }

        return null;
    }
    
    // buffs methods

    /// <summary>
    /// Remove old undonatable effects for buff/debuffs types
    /// </summary>
    /// <param name="effect"></param>
    private void NormalizeEffects(IEffect effect)
    {
        // Walks backwards because RemoveEffect deletes from the list during the scan; passive
        // buffs of the type are kept.
        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if ((effect is Buff && buffsList[i] is Buff && ((Buff)buffsList[i]).buffType == ((Buff)effect).buffType && !((Buff)buffsList[i]).Passive) ||
                (effect is Debuff && buffsList[i] is Debuff && ((Debuff)buffsList[i]).debuffType == ((Debuff)effect).debuffType))
            {
                RemoveEffect(buffsList[i]);
            }
        }

    }
    /// <summary>
    /// An alternative to countdown expiry: applies the effect, waits for its duration, then removes
    /// it.
    /// </summary>
    public IEnumerator BuffCoroutine(IEffect effect)
    {
        if (this is Character)
            ((Character)this).UseEffect(effect, true);
        else
            UseEffect(effect, true);

        yield return new WaitForSeconds(effect.time);


        RemoveEffect(effect);
    }
    /// <summary>
    /// Adds the effect's modifiers to the shared fields, sets flags and spawns visuals, then resets
    /// timeReal to the full time and stores the effect; every case here needs a matching undo in
    /// RemoveEffect. Buff popups are skipped while the time scale is not 1.
    /// </summary>
    public void UseEffect(IEffect effect, bool pop = true)
    {
        #region BUFFS

        if (effect is Buff)
        {
            // create popup text only on user menu
            if (PopupTextManager.Instance && pop && Time.timeScale == 1f)
            {
                PopupTextManager.Instance.CreatePopupText_WorldPosition(transform.position, LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((Buff)effect).buffType), Color.cyan, 1.2f);
                GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((Buff)effect).buffType), "", Color.cyan);
            }
            // create particles if they are
            switch (((Buff)effect).buffType)
            {
                // STATS BUFFS
                case BuffTypes.HP_reg: hpReg_mod += effect.value; break;
                case BuffTypes.ST_reg: stReg_mod += effect.value; break;

                // HP_mod raises both the maximum and the current HP; ItemEff_HPmod below raises
                // only the maximum.
                case BuffTypes.HP_mod: hpMod += effect.value; HP_cur += effect.value; if (HP_cur > HP_max) HP_cur = HP_max; break;
                // Also adds a fixed 3 flat damage, which removal takes back.
                case BuffTypes.AddDefenseAndDamage: armorMod += effect.value; damageMod_Value += 3; break;
                case BuffTypes.ItemEff_HPmod: hpMod += effect.value; if (HP_cur > HP_max) HP_cur = HP_max; break;
                case BuffTypes.ST_mod: mpMod += effect.value; ST_cur += effect.value; break;
                case BuffTypes.ItemEff_STmod: mpMod += effect.value; break;

                case BuffTypes.damageMod: damageMod += effect.value / 100; break;
                case BuffTypes.XP_mod: xpMod += effect.value; break;
                // Adds value/100 to xpMod, whereas XP_mod adds the raw value.
                case BuffTypes.XP_And_Armor_Temp: xpMod += effect.value / 100; armorMod += 30; break;
                case BuffTypes.XP_Mod_Temp: xpMod += effect.value / 100f; break;

                case BuffTypes.Gold_mod: getGoldModEffect += effect.value; break;
                case BuffTypes.Gold_GetMe: GetGoldNow = true; break;

                case BuffTypes.FullDefence: maxDefence = true; break;
                // Rage adds 0.1 + value to both defence and damage, shows a particle for its
                // duration, and lowers max stamina by 15.
                case BuffTypes.Rage:
                    rageDamageMod = true;
                    defenceMod += 0.1f + effect.value;
                    damageMod += 0.1f + effect.value;

                    if (effect.OnUseGo)
                        Destroy(Instantiate(effect.OnUseGo, transform), effect.time);

                    mpMod -= 15f;
                    break;
                // Battle madness makes incoming damage 20% stronger and outgoing damage 0.2 +
                // value stronger, at a cost of 15 max stamina.
                case BuffTypes.BattleMad:
                    combatMadness = true;
                    debuffGetDamageMod += 0.2f;
                    damageMod += 0.2f + effect.value;
                    mpMod -= 15f;
                    break;
                // Marks battleHPonKill for the kill bonus in CheckBerserkerSpecials and costs 20
                // max stamina.
                case BuffTypes.RaptureOfBattle:
                    battleHPonKill = true;
                    mpMod -= 20f;
                    break;
                case BuffTypes.DieExplosion: this.explOnDie = true; break;

                // CONTINUS MODS

                case BuffTypes.PoisonDamage:
                    // Adds the POISON_ATTACK behavior once; if the AI already has it, the method
                    // returns, so the effect is neither stored nor shown.
                    if (ctrl is AIController)
                    {
                        if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                            ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.POISON_ATTACK);
                        else return;
                    }
                    break;

                // EFFECTABLE MODS
                case BuffTypes.Lvl_mod: lvl += 5; break;

                // INVIS SLOTS
                case BuffTypes.AddInvSlots:
                    // Extra inventory slots, for characters only.
                    if (this is Character)
                        ((Character)this).inv_mod += (int)effect.value;
                    break;

                // Torch: ends stealth, clears the right-hand sprite's children, hides the sprite,
                // puts the torch object in the hand and turns off the active light; RemoveEffect
                // restores all of this.
                case BuffTypes.GetWeapon_Torch:
                    if (this is Character)
                    {
                        // dissable hide effect
                        if (ctrl.stealth)
                            ctrl.AlphaOff();

                        // destroy all childrens
                        if (((Character)this).RightHandSprite.transform.childCount > 0)
                        {
                            for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                            {
                                Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                            }
                        }
                        ((Character)this).RightHandSprite.color = Color.clear;

                        GameObject obj = Instantiate(effect.OnUseGo, ((Character)this).RightHandSprite.transform);

                        if (_lightAlternative) _lightAlternative.enabled = false;
                        else _light.enabled = false;
                        torch = true;
                    }
                    break;
                case BuffTypes.Light:

                    // Light: replaces any alternative light with a new one under the first child
                    // and hides the base light.
                    _light.enabled = false;
                    if (_lightAlternative) Destroy(_lightAlternative.gameObject);
                    _lightAlternative = Instantiate(effect.OnUseGo, transform.GetChild(0)).GetComponent<SFLight>();

                    break;
                // Spawns the visual for the effect's duration and adds armor.
                case BuffTypes.ArmorDefence_Mod: Destroy(Instantiate(effect.OnUseGo, transform), effect.time); armorMod += effect.value; break;
                case BuffTypes.DamageModMulti: damageMod += effect.value / 100; break;

                //one time
                case BuffTypes.DamageMirror:
                // These three work as flags checked by the block code; applying them only plays a
                // 1 s visual.
                case BuffTypes.UndeadStunOnAttack:
                case BuffTypes.PushOnEnemyAttack:
                    Destroy(Instantiate(effect.OnUseGo, transform), 1f);
                    break;

                // CUSTOM DATA

                case BuffTypes.LifeAura:
                    // Raises the base HP regeneration directly instead of the buff modifier.
                    hp_reg += effect.value;
                    break;
                // Blood gives +0.1 damage, +10 max stamina and −10 max HP, trimming current HP to
                // fit.
                case BuffTypes.Blood:
                    damageMod += 0.1f;
                    mpMod += 10f; hpMod -= 10f;
                    if (HP_cur > HP_max) HP_cur = HP_max;
                    break;
                // Summons a creature whose strength depends on a character attribute. Up to 12
                // random points within 0.6 units are tried until one has line of sight; otherwise
                // the caster's own position is used.
                case BuffTypes.Usable_SummonCreatureByStat:
                    if (this is Character)
                    {
                        // check pos
                        Vector2 pos = transform.position;
                        int count = 0;
                        do
                        {
                            pos = (Vector2)transform.position + (Random.insideUnitCircle * 0.6f);
                            count++;
                            if (count > 12)
                            {
                                pos = transform.position;
                                break;
                            }
                        } while (ctrl.ObstacleToTarget(pos)); // obstacle to target fixes spawn pos

                        // spawn
                        GameObject skelet = CustomPhotonNetwork.Instantiate(effect.OnUseGo.name, pos, Quaternion.Euler(0, 0, Random.Range(0, 360)));
                        if(skelet.GetComponent<SavingObject>())
                            Destroy(skelet.GetComponent<SavingObject>());

                        skelet.GetComponent<Mob>().InitializeSpawnedMob(effect.time);
                        // lvl set
                        skelet.GetComponent<Mob>().autoSetLvl = false;
                        skelet.GetComponent<Mob>().useLevelBonuses = false;
                        // The level is normalLvl plus 1.5 × the chosen attribute, rounded down; HP
                        // and damage then grow by 4.5% and 4% per level, and armor by the level.
                        // Example: normalLvl 2 and strength 4 give level 8, HP ×1.36, damage ×1.32
                        // and armor +8.
                        skelet.GetComponent<Mob>().lvl = skelet.GetComponent<Mob>().normalLvl;
                        // lvl from effect

                        switch (((Buff)effect).targetStat)
                        {
                            case CharacterStats.STR:
                                skelet.GetComponent<Mob>().lvl += Mathf.FloorToInt(((Character)this).Att_Strength * 1.5f);
                                break;
                            case CharacterStats.AGL:
                                skelet.GetComponent<Mob>().lvl += Mathf.FloorToInt(((Character)this).Att_Agility * 1.5f);
                                break;
                            case CharacterStats.END:
                                skelet.GetComponent<Mob>().lvl += Mathf.FloorToInt(((Character)this).Att_Endurance * 1.5f);
                                break;
                            case CharacterStats.INT:
                                skelet.GetComponent<Mob>().lvl += Mathf.FloorToInt(((Character)this).Att_Intelegence * 1.5f);
                                break;
                        }
                        skelet.GetComponent<Mob>().HP_max *= 1f + 0.045f * (skelet.GetComponent<Mob>().lvl);
                        skelet.GetComponent<Mob>().attackDamage *= 1f + 0.04f * (skelet.GetComponent<Mob>().lvl);

                        // > mods 

                        skelet.GetComponent<Mob>().mobPrice = 0;
                        skelet.GetComponent<Mob>().XP_price = 0;
                        skelet.GetComponent<Mob>().Armor += skelet.GetComponent<Mob>().lvl;

                        // IMMORTAL makes the summon go down and recover instead of dying, until
                        // RemoveEffect strips it.
                        if (!skelet.GetComponent<AIController>().additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL))
                            skelet.GetComponent<AIController>().additional_behaviorsList.Add(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL);

                        skelet.GetComponent<AIController>().isSummoned = true;

                        skelet.GetComponent<Mob>().faction = faction;

                        // drop mods for player faction
                        skelet.GetComponent<Mob>().dropItems = new List<SO_Item>();
                        // Summons drop nothing.
                        skelet.GetComponent<Mob>().dropHeals = new List<ItemDrop>();
                        skelet.GetComponent<Mob>().dropTrash = new List<SO_Item>();
                        skelet.GetComponent<Mob>().dropedGo = new List<GameObject>();


                        // Human-faction summons become the player's pets on the Pets layer.
                        if (faction == Factions.Human)
                        {
                            ((PlayerController)ctrl).AddPet(skelet, false);
                            skelet.layer = LayerMask.NameToLayer("Pets");
                        }
                    }
                    break;


                    // EFFECTABLES

                case BuffTypes.ItemEff_AddItemsPrice: buff_itemsPriceMod += effect.value; break;
                case BuffTypes.ItemEff_XPmod: xpMod += effect.value / 100f; break;
                case BuffTypes.ItemEff_AddGoldPrice: coinsPrice += (int)effect.value; break;
                case BuffTypes.ItemEff_Stench: zombieStench = true; break;
                case BuffTypes.ItemEff_Terror: terrorValue = (int)effect.value; break;

                // Ghost ignore gives every body-less AI layer bit 8 in its obstacle mask; removal
                // clears the bit again.
                case BuffTypes.ItemUniqueEff_GhostIgnore:
                    ghostIgnore = true;

                    // remove unique search + chase:

                    // all mobs
                    foreach(AIController ai in GameManager.Instance.mobsAI)
                    {
                        if (ai.behaviorsList.Contains(AIController.BEHAVIORS.NO_BODY) && !ai.obstaclesLayer.ContainsLayer(8))
                        {
                            ai.obstaclesLayer |= (1 << 8);
                        }
                    }
                    break;

                case BuffTypes.PoisonDefence: buff_poisonResist += effect.value; break;
                case BuffTypes.StoneDefence: buff_stoneResist += effect.value; break;
            }
        }
        #endregion
        #region DEBUFFS
        else
        {
            // Debuff popups use a fixed pink-red, appear slightly above the creature and are
            // broadcast too.
            if (pop && CameraController.Instance && CameraController.Instance.cam)
            {
                PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position) + Vector3.up / 2, LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((Debuff)effect).debuffType), new Color(1f, 0.1f, 0.4f), 1.2f);
                GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((Debuff)effect).debuffType), "", new Color(1f, 0.1f, 0.4f));
            }

            switch (((Debuff)effect).debuffType)
            {
                // Poison values stack into the per-second tick damage.
                case DebuffTypes.Poison: this.debuffDamage += effect.value; break;
                // Slowly sets the speed factor outright instead of stacking.
                case DebuffTypes.Slowly: ctrl.speed_modSlowly = effect.value; break;
                // Stun stops the body, sets staing to 0 and sets the stun animation flag.
                case DebuffTypes.Stun:
                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    ctrl.Staing(0);
                    ctrl.anim.SetBool("stun", true);

                    if (stuningParticles)
                        stuningParticles.SetActive(true);

                    break;
                // HunterSign sets the regeneration modifier to −HP_reg, so living regeneration
                // HP_reg + hpReg_mod becomes zero, and makes hits stronger by its value.
                case DebuffTypes.HunterSign: hpReg_mod = -HP_reg; debuffGetDamageMod += effect.value; break;
                // Petrification slows to 15% speed and gives every child sprite DamagedMaterial.
                case DebuffTypes.Pertification:
                    ctrl.speed_modSlowly = 0.15f;

                    if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>())
                            s.material = DamagedMaterial;


                    break;

                // custom
                case DebuffTypes.NecroLife: this.necroLife = true; this.necrBloodHpRes = effect.value; break;
                // Only non-mobs, or mobs up to miniBoss priority, can be marked for resurrection
                // as the player's ally.
                case DebuffTypes.NecroRessurection: if (!(this is Mob) || ((Mob)this).mobPriority <= Mob.MobPriority.miniBoss) { this.necroRessurection = true; this.hpDamagePerSecond_temp = effect.value; } break;
                // Only mobs up to boss priority that are not already draining; a copy spawned with
                // a nonzero rate therefore cannot be marked again.
                case DebuffTypes.MonsterRessurection: if (this is Mob && ((Mob)this).mobPriority <= Mob.MobPriority.boss && this.hpDamagePerSecond == 0) { this.monsterRessurection = true; this.hpDamagePerSecond_temp = effect.value; } break;
                case DebuffTypes.MP_Seal: this.mpMod -= 12; break;
                // Bleeding deals 5% of HP_max at once and adds its value to the per-second tick.
                case DebuffTypes.Bleeding: SetDamage(HP_max * 0.05f, 1f, false); debuffDamage += effect.value; break;
                // Returns before the list append, so this debuff is not stored in buffsList and
                // not shown.
                case DebuffTypes.CantRegen: this.canRegen = false; return;

                // EFFECTABLES
                case DebuffTypes.ZombieStenchDebuff:
                    // The zombie stench value is a percent: 20 slows by 0.2 and lowers defenceMod
                    // by 0.2, making hits 20% stronger.
                    ctrl.speed_modSlowly -= effect.value * 0.01f;
                    defenceMod -= effect.value * 0.01f;
                    if (effect.OnUseGo)
                    {
                        GameObject part = Instantiate(effect.OnUseGo, transform);
                        Destroy(part, 6f);
                    }
                    break;
                case DebuffTypes.TerrorDebuff:
                    // Terror armor stripping, given in percent per hit.
                    reduceDefenceOnHitPersent = effect.value * 0.01f;
                    if (effect.OnUseGo)
                    {
                        GameObject part = Instantiate(effect.OnUseGo, transform);
                        Destroy(part, 6f);
                    }
                    break;
            }
        }
        #endregion
        // The stored copy starts its countdown at the full duration.
        effect.timeReal = effect.time;
        this.buffsList.Add(effect);
        if (this is Character && PIM != null)
        {
            PIM.UpdateBuffsList();
            PIM.UpdateBarsSize();
        }
    }
    public void RemoveEffect(IEffect effect)
    {
        #region BUFFS

        // Undoes one entry's modifiers using its own value, then removes every entry of the same
        // type.
        if (effect is Buff)
        {
            switch (((Buff)effect).buffType)
            {
                //stats
                case BuffTypes.HP_reg: hpReg_mod -= effect.value; if (hpReg_mod < 0) hpReg_mod = 0; break;
                // The regeneration modifiers are floored at 0.
                case BuffTypes.ST_reg: stReg_mod -= effect.value; if (stReg_mod < 0) stReg_mod = 0; break;
                case BuffTypes.AddDefenseAndDamage: armorMod -= effect.value; damageMod_Value -= 3; break;

                case BuffTypes.HP_mod:
                // Both HP kinds subtract from the maximum and trim current HP down to it.
                case BuffTypes.ItemEff_HPmod: hpMod -= effect.value; if (HP_cur > HP_max) HP_cur = HP_max; break;
                case BuffTypes.ST_mod:
                case BuffTypes.ItemEff_STmod: mpMod -= effect.value; if (ST_cur > ST_max) ST_cur = ST_max; break;

                case BuffTypes.damageMod:
                case BuffTypes.DamageModMulti:
                    // Floored at 0.
                    damageMod -= effect.value / 100; if (damageMod < 0) damageMod = 0; break;
                case BuffTypes.XP_mod: xpMod -= effect.value; break;
                case BuffTypes.XP_Mod_Temp: xpMod -= effect.value / 100f; break;
                case BuffTypes.XP_And_Armor_Temp: xpMod -= effect.value / 100; armorMod -= 30; break;

                case BuffTypes.Gold_mod: getGoldModEffect -= effect.value; break;
                case BuffTypes.Gold_GetMe: GetGoldNow = false; break;

                case BuffTypes.FullDefence: maxDefence = false; break;
                case BuffTypes.Control:
                    ctrl.Pets_OverlapTargets();
                    break;

                // Removing Rage gives back the 15 stamina and resets defenceMod, damageMod and the
                // hit counter to 0.
                case BuffTypes.Rage:
                    rageDamageMod = false;
                    defenceMod = damageMod = 0;
                    this.rageKilledCount = 0;
                    mpMod += 15f;
                    break;
                case BuffTypes.BattleMad:
                    combatMadness = false;
                    this.damageMod = this.debuffGetDamageMod = 0f;
                    this.combatMadKilledCount = 0;
                    mpMod += 15f;
                    break;
                case BuffTypes.RaptureOfBattle:
                    battleHPonKill = false;
                    mpMod += 20f;
                    break;
                case BuffTypes.DieExplosion: this.explOnDie = false; break;

                case BuffTypes.PoisonDamage:
                    if (ctrl is AIController && ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                        ((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.POISON_ATTACK);
                    break;
                case BuffTypes.GetWeapon_Torch:
                    if (this is Character)
                    {
                        // destroy all childrens
                        if (((Character)this).RightHandSprite.transform.childCount > 0)
                        {
                            for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                            {
                                Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                            }
                        }
                        ((Character)this).RightHandSprite.color = Color.white;

                        if (_lightAlternative) _lightAlternative.enabled = true;
                        else _light.enabled = true;
                        torch = false;
                    }
                    break;
                case BuffTypes.Light:
                    _light.enabled = true;
                    if (_lightAlternative) Destroy(_lightAlternative.gameObject);
                    break;
                case BuffTypes.ArmorDefence_Mod: armorMod -= effect.value; break;
                case BuffTypes.LifeAura: hp_reg -= effect.value; break;
                case BuffTypes.Blood:
                    damageMod -= 0.1f;
                    mpMod -= 10f; hpMod += 10f;
                    if (HP_cur > HP_max) HP_cur = HP_max;
                    break;
                // Summon expiry kills every summoned pet: it strips IMMORTAL, makes the pet mortal
                // and alive, deals twice its base hpMax while bypassing defence, forces OnDie if
                // the pet is still alive, and destroys the object.
                case BuffTypes.Usable_SummonCreatureByStat:
                    if (this is Character)
                    {
                        // destroy skels
                        foreach (GameObject ob in ((PlayerController)ctrl).GetPets)
                        {
                            if (ob != null && ob.activeInHierarchy && ob.GetComponent<AIController>() && ob.GetComponent<AIController>().isSummoned)
                            {
                                ob.GetComponent<Mob>().StopAllCoroutines();
                                if (ob.GetComponent<AIController>().additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL))
                                    ob.GetComponent<AIController>().additional_behaviorsList.Remove(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL);
                                ob.GetComponent<Creature>().alive = true;
                                ob.GetComponent<Creature>().Immortal = false;
                                ob.GetComponent<Creature>().SetDamage(ob.GetComponent<Creature>().hpMax * 2, 0f, true, null, false, true, null, null, 100f);
                                //force stop
                                if (ob.GetComponent<Creature>().alive)
                                    ob.GetComponent<Creature>().OnDie();
                                if (ob != null)
                                    Destroy(ob.gameObject);
                            }
                        }
                    }
                    break;
                case BuffTypes.ItemEff_AddItemsPrice: buff_itemsPriceMod -= effect.value; break;
                case BuffTypes.ItemEff_XPmod: xpMod -= effect.value / 100f; break;

                case BuffTypes.ItemEff_AddGoldPrice: coinsPrice -= (int)effect.value; break;
                case BuffTypes.ItemEff_Stench: zombieStench = false; break;
                case BuffTypes.ItemEff_Terror: terrorValue = 0; break;

                case BuffTypes.ItemUniqueEff_GhostIgnore:
                    ghostIgnore = false;
                    foreach (AIController ai in GameManager.Instance.mobsAI)
                    {
                        if (ai.behaviorsList.Contains(AIController.BEHAVIORS.NO_BODY) && ai.obstaclesLayer.ContainsLayer(8))
                        {
                            ai.obstaclesLayer &= ~(1 << 8);
                        }
                    }
                    break;

                case BuffTypes.PoisonDefence: buff_poisonResist -= effect.value; break;
                case BuffTypes.StoneDefence: buff_stoneResist -= effect.value; break;
            }
        }
        #endregion
        #region DEBUFFS
        else
        {
            switch (((Debuff)effect).debuffType)
            {
                // Poison and bleeding subtract their own value from the tick damage, floored at 0.
                case DebuffTypes.Poison: case DebuffTypes.Bleeding: debuffDamage -= effect.value; if (debuffDamage < 0) debuffDamage = 0; break;
                case DebuffTypes.Slowly:
                case DebuffTypes.Pertification:
                    // Removing slowing or petrification restores full speed and normal materials.
                    ctrl.speed_modSlowly = 1;
                    if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>())
                            s.material = NormalMaterial;
                    break;
                case DebuffTypes.Stun:
                    ctrl.Staing(1);
                    if (stuningParticles)
                        stuningParticles.SetActive(false);
                    ctrl.anim.SetBool("stun", false);
                    break;
                // Removing HunterSign resets both modifiers to 0.
                case DebuffTypes.HunterSign: hpReg_mod = 0f; debuffGetDamageMod = 0f; break;

                //custom
                case DebuffTypes.NecroLife: this.necroLife = false; this.necrBloodHpRes = 0; break;
                case DebuffTypes.NecroRessurection: this.necroRessurection = false; this.hpDamagePerSecond_temp = 0; break;
                case DebuffTypes.MonsterRessurection: this.monsterRessurection = false; this.hpDamagePerSecond_temp = 0; break;
                case DebuffTypes.MP_Seal: this.mpMod += 12; break;
                // Returns before RemoveEffectType and the HUD refresh.
                case DebuffTypes.CantRegen: this.canRegen = true; return;

                case DebuffTypes.ZombieStenchDebuff: ctrl.speed_modSlowly += effect.value * 0.01f; defenceMod += effect.value * 0.01f; break;
                case DebuffTypes.TerrorDebuff: reduceDefenceOnHitPersent = 0f; break;
            }
        }
        #endregion


        // Removes all entries of this type, not only the one passed in.
        this.RemoveEffectType(effect);
        if (this is Character && PIM != null)
        {
            PIM.UpdateBuffsList();
            PIM.UpdateBarsSize();
        }
    }

    private void RemoveEffectType(IEffect effect)
    {
        if (buffsList.Count > 0)
            for (int i = buffsList.Count - 1; i >= 0; i--)
            {
                if (buffsList[i] is Buff && effect is Buff && ((Buff)buffsList[i]).buffType == ((Buff)effect).buffType)
                {
                    buffsList.RemoveAt(i);
                }
                else if ((buffsList[i] is Debuff && effect is Debuff && ((Debuff)buffsList[i]).debuffType == ((Debuff)effect).debuffType))
                {
                    buffsList.RemoveAt(i);
                }
            }

    }
    // remove methods

    public void RemoveEffect(DebuffTypes debuffType)
    {
        // Removes a debuff by type without knowing its value, so modifiers go straight to neutral
        // instead of being subtracted; Poison and Bleeding both clear the whole tick damage.
        switch (debuffType)
        {
            case DebuffTypes.Poison: case DebuffTypes.Bleeding: debuffDamage = 0f; break;
            case DebuffTypes.Slowly:
            case DebuffTypes.Pertification:
                ctrl.speed_modSlowly = 1;
                if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                    foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>())
                        s.material = NormalMaterial;
                break;
            // Unlike the IEffect overload, only the animation flag is cleared here.
            case DebuffTypes.Stun: ctrl.anim.SetBool("stun", false); break;
            case DebuffTypes.HunterSign: hpReg_mod = 0f; debuffGetDamageMod = 0f; break;
            
            // custom
            case DebuffTypes.NecroLife: this.necroLife = false; this.necrBloodHpRes = 0; break;
            case DebuffTypes.NecroRessurection: this.necroRessurection = false; this.hpDamagePerSecond_temp = 0; break;
            case DebuffTypes.MonsterRessurection: this.monsterRessurection = false; this.hpDamagePerSecond_temp = 0; break;
            case DebuffTypes.MP_Seal: this.mpMod += 12; break;
            case DebuffTypes.CantRegen: this.canRegen = true; return;

            // eff
            case DebuffTypes.ZombieStenchDebuff: ctrl.speed_modSlowly = 1f; defenceMod = 0f; break;
            case DebuffTypes.TerrorDebuff: reduceDefenceOnHitPersent = 0f; break;
        }

        // Removes only the last matching entry.
        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i] is Debuff && ((Debuff)buffsList[i]).debuffType == debuffType)
            {
                buffsList.RemoveAt(i);
                break;
            }
        }

        if (this is Character)
            PIM?.UpdateBuffsList();
    }
    public void RemoveEffect(BuffTypes buffType)
    {
        // Counterpart for buff types: modifiers are reset to neutral values rather than reduced by
        // an amount.
        switch (buffType)
        {
            case BuffTypes.HP_reg: hpReg_mod = 0f; break;
            case BuffTypes.ST_reg: stReg_mod = 0f; break;
            case BuffTypes.AddDefenseAndDamage: armorMod = 0f; damageMod_Value = 0; break;
            case BuffTypes.HP_mod:
            case BuffTypes.ItemEff_HPmod:
                hpMod = 0f; if (HP_cur > HP_max) HP_cur = HP_max; break;
            case BuffTypes.ST_mod:
            case BuffTypes.ItemEff_STmod:
                mpMod = 0f; if (ST_cur > ST_max) ST_cur = ST_max; break;
            case BuffTypes.damageMod: damageMod = 0f; break;
            case BuffTypes.FullDefence: maxDefence = false; break;
            case BuffTypes.XP_mod:
            case BuffTypes.XP_Mod_Temp: xpMod = 0f; break;
            case BuffTypes.XP_And_Armor_Temp: damageMod = 0; armorMod = 0; break;
            case BuffTypes.Gold_mod: getGoldModEffect = 0; break;
            case BuffTypes.Gold_GetMe: GetGoldNow = false; break;
            case BuffTypes.DieExplosion: explOnDie = false; break;
            case BuffTypes.PoisonDamage:
                if (ctrl is AIController && ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                    ((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.POISON_ATTACK);
                break;
            case BuffTypes.GetWeapon_Torch:
                if (this is Character)
                {
                    // destroy all childrens
                    if (((Character)this).RightHandSprite.transform.childCount > 0)
                    {
                        for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                        {
                            Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                        }
                    }
                    ((Character)this).RightHandSprite.color = Color.white;
                    if (_lightAlternative) _lightAlternative.enabled = true;
                    else _light.enabled = true;
                    torch = false;
                }
                break;
            case BuffTypes.Light:
                _light.enabled = true;
                if (_lightAlternative) Destroy(_lightAlternative.gameObject);
                break;
            case BuffTypes.ArmorDefence_Mod: armorMod = 0; break;
        }

        // Removes only the last matching entry.
        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i] is Buff && ((Buff)buffsList[i]).buffType == buffType)
            {
                buffsList.RemoveAt(i);
                break;
            }
        }

        if (this is Character)
            PIM.UpdateBuffsList();
    }

	// stats debuffs
	public void AddPoison(Debuff poison)
	{
		// Elemental mobs, non-owner peers and dead creatures ignore poison build-up.
		if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.elemental)
			return;
		if (BoltNetwork.IsConnected && BoltEntityCreature.entity.IsOwner == false)
			return;
		if (!alive)
			return;

		// Build-up happens only while no poison or bleeding damage is active, and each call adds
		// value/time. Example: value 6 over 3 s adds 2, so a 10-point meter fills on the fifth
		// hit, applies the poison and resets.
		if (debuffDamage == 0) // don't stack
		{
			PoisonCur += (poison.value / poison.time);
			float max = PoisonMaxFull;
			if (PoisonCur >= max)
			{
				AddEffect(poison);
				PoisonCur = 0f;

				// No popup for mutant mobs, which poison heals.
				if (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.mutant)
				{
					if (CameraController.Instance && CameraController.Instance.cam)
					{
						PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("PoisonedCaps"), Color.red, this is Character ? 1.5f : 1f);
						GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, LanguageManager.Instance.GetTextValue("PoisonedCaps"), "", Color.red);
					}
				}
			}
		}
	}
	public void AddPetrification(Debuff effect)
	{
		if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.elemental)
			return;
		if (BoltNetwork.IsConnected && BoltEntityCreature.entity.IsOwner == false)
			return;
		if (!alive)
			return;

		// Ignored while the same debuff is already present.
		if (BuffsContains(effect)) return; // don't stack

		// Example: a value of 4 against a 16-point threshold petrifies on the fourth hit, costing
		// a third of current HP while ignoring shields, after which the meter resets.
		PertificationCur += (effect.value);
		
		float xpMax = PertificationMaxFull;
		if(PertificationCur >= xpMax)
		{
			AddEffect(effect);
			SetDamage(HP_cur * 0.33334f, 1, true, null, false, true);
			PertificationCur = 0f;

			// global popup
			if (CameraController.Instance && CameraController.Instance.cam)
			{
				PopupTextManager.Instance.CreatePopupText(CameraController.Instance.cam.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("PertificationCaps"), Color.red, this is Character ? 1.5f : 1f);
				GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, LanguageManager.Instance.GetTextValue("PertificationCaps"), "", Color.red);
			}
		}
	}
	// armor
	public IEnumerator ImmortalCoroutine()
    {
        // Ignored while already immortal; characters get the full immortalCD and others half.
        if (Immortal == false)
        {
            Immortal = true;
            yield return new WaitForSeconds(this.immortalCD / (this is Character ? 1 : 2));
            Immortal = false;
        }
    }
    /// <summary>
    /// Runs the body, head and shield armor effect lists against the hit, in that order; a
    /// Controller source is passed by reference and written back, and other sources are left alone.
    /// </summary>
    public void ArmorEffect_CheckEffects(ref UnityEngine.Object source, ref float damage)
    {
        // passives check
        if (this is Character)
        {
            Controller ret = null;

            if ((source as Controller))
                ret = (Controller)source;

            if (((Character)this).Body && ((Character)this).Body.effects != null)
            {
                ArmorEffect_CheckEffects(((Character)this).Body.effects, ref ret, ref damage);
            }
            if (((Character)this).Head && ((Character)this).Head.effects != null)
            {
                ArmorEffect_CheckEffects(((Character)this).Head.effects, ref ret, ref damage);
            }
            if (((Character)this).Shield && ((Character)this).Shield.effects != null)
            {
                ArmorEffect_CheckEffects(((Character)this).Shield.effects, ref ret, ref damage);
            }
            if (source is Controller)
                source = ret;
        }
    }
    /// <summary>
    /// Multipliers stack across items: two pieces with defence_undead turn an undead hit into
    /// ×0.64. Mirror sends 15% of the damage at this point back as notPlayerDamage.
    /// </summary>
    public void ArmorEffect_CheckEffects(List<ItemEffectArmor> effects, ref Controller source, ref float damage)
    {
        if (effects != null)
            for (int i = 0; i < effects.Count; i++)
            {

                switch (effects[i].effect)
                {
                    case ArmorEffect.mirror:
                        if (source != null)
                            source._creature.SetDamage(damage * 0.15f, 1f, true);
                        break;
                    case ArmorEffect.stoneForce:
                        // 5% chance to stun the attacker.
                        if (source != null && Random.value < 0.05f)
                            source._creature.AddEffect(stuning);
                        break;
                    case ArmorEffect.asceticism:
                        // Any positive hit restores 0.5–2 stamina.
                        if (damage > 0f)
                            ST_cur += Random.Range(0.5f, 2f);
                        break;
                    case ArmorEffect.defence_undead:
                        if (source != null && source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.undead)
                            damage *= 0.8f;
                        break;
                    case ArmorEffect.defence_demons:
                        if (source != null && source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.demon)
                            damage *= 0.8f;
                        break;
                    case ArmorEffect.defence_animals:
                        if (source != null && source._creature is Mob && (int)((Mob)source._creature).mobClass == (int)Mob.MobClassess.animal)
                            damage *= 0.8f;
                        break;

                    case ArmorEffect.defence_humanoid:
                        if (source != null && source._creature is Mob && ((Mob)source._creature).mobClass == Mob.MobClassess.humanoid)
                            damage *= 0.8f;
                        break;
                }
            }
    }

    /// <summary>
    /// type names a slot to skip, and _none checks all three. Returns true at the first slot with a
    /// matching entry; a match whose buff value differs is logged as another tier but still counts.
    /// </summary>
    public bool ArmorEffect_Contains(ItemEffectArmor effect, EquipmentTypes type = EquipmentTypes._none)
    {
        // passives check
        if (this is Character)
        {
            bool containsOtherTier = false;

            if (type != EquipmentTypes.Body && ((Character)this).Body && ((Character)this).Body.effects != null)
            {
                if (ArmorEffect_Contains(((Character)this).Body.effects, effect, out containsOtherTier))
                    return true;
                else if (containsOtherTier)
                    Debug.Log("ArmorContains : BODY (other tier)");
            }
            if (type != EquipmentTypes.Head && ((Character)this).Head && ((Character)this).Head.effects != null)
            {
                if (ArmorEffect_Contains(((Character)this).Head.effects, effect, out containsOtherTier))
                    return true;
                else if (containsOtherTier)
                    Debug.Log("ArmorContains : HEAD (other tier)");
            }
            if (type != EquipmentTypes.Shield && ((Character)this).Shield && ((Character)this).Shield.effects != null)
            {
                if (ArmorEffect_Contains(((Character)this).Shield.effects, effect, out containsOtherTier))
                    return true;
                else if (containsOtherTier)
                    Debug.Log("ArmorContains : SHIELD (other tier)");
            }
        }

        return false;
    }
    /// <summary>
    /// Same walk over the slots, matching only the effect kind.
    /// </summary>
    public bool ArmorEffect_Contains(ArmorEffect effect, EquipmentTypes type = EquipmentTypes._none)
    {
        // passives check
        if (this is Character)
        {
            if (type != EquipmentTypes.Body && ((Character)this).Body && ((Character)this).Body.effects != null)
            {

                if (ArmorEffect_Contains(((Character)this).Body.effects, effect))
                    return true;
            }
            if (type != EquipmentTypes.Head && ((Character)this).Head && ((Character)this).Head.effects != null)
            {

                if (ArmorEffect_Contains(((Character)this).Head.effects, effect))
                    return true;
            }
            if (type != EquipmentTypes.Shield && ((Character)this).Shield && ((Character)this).Shield.effects != null)
            {

                if (ArmorEffect_Contains(((Character)this).Shield.effects, effect))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The slot argument is not used; only the Weapon item's list is checked.
    /// </summary>
    public bool WeaponEffect_Contains(WeaponEffects effect, EquipmentSlots slot)
    {
        //passive
        if (this is Character)
            if (((Character)this).Weapon && ((Character)this).Weapon.effects != null && WeaponEffects_Contains(((Character)this).Weapon.effects, effect))
            {
                return true;
            }
        return false;
    }
    /// <summary>
    /// The Shield slot looks in the Weapon item's list; the Weapon slot looks in ShieldWeapon's
    /// list, and in Shield.effectsWeapon only when ShieldWeapon or its list is missing.
    /// </summary>
    public bool WeaponEffect_Contains(Buff effect, EquipmentSlots slot)
    {
        // passive
        if (this is Character)
        {
            if (slot == EquipmentSlots.Shield && ((Character)this).Weapon && ((Character)this).Weapon.effects != null)
            {
                foreach (ItemEffectWeapon e in ((Character)this).Weapon.effects)
                {
                    if (e.effectBuff != null && e.effectBuff.buffType == effect.buffType)
                        return true;
                }
            }
            else if (slot == EquipmentSlots.Weapon && ((Character)this).ShieldWeapon && ((Character)this).ShieldWeapon.effects != null)
            {
                foreach (ItemEffectWeapon e in ((Character)this).ShieldWeapon.effects)
                {
                    if (e.effectBuff != null && e.effectBuff.buffType == effect.buffType)
                        return true;
                }
            }
            else if (slot == EquipmentSlots.Weapon && ((Character)this).Shield && ((Character)this).Shield.effectsWeapon != null)
            {
                foreach (ItemEffectWeapon e in ((Character)this).Shield.effectsWeapon)
                {
                    if (e.effectBuff != null && e.effectBuff.buffType == effect.buffType)
                        return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// For _addEffect entries the buff types must also match; containsOtherTier reports a differing
    /// buff value.
    /// </summary>
    public bool ArmorEffect_Contains(List<ItemEffectArmor> effects, ItemEffectArmor ef, out bool containsOtherTier)
    {
        containsOtherTier = false;

        if (effects != null && effects.Count > 0)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i].effect == ef.effect)
                {
                    //no buff - add effect or effect data differ
                    if (ef.effect != ArmorEffect._addEffect || effects[i].effectBuff.buffType == ef.effectBuff.buffType)
                    {
                        //containsOthers

                        if (effects[i].effectBuff.value != ef.effectBuff.value)
                        {
                            containsOtherTier = true;
                        }

                        return true;
                    }
                }
            }
        }
        return false;
    }

    public bool ArmorEffect_Contains(List<ItemEffectArmor> effects, ArmorEffect ef)
    {
        if (effects != null && effects.Count > 0)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i].effect == ef)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // pasive check
    public static bool WeaponEffects_Contains(List<ItemEffectWeapon> effects, WeaponEffects eff)
    {
        // A null list gives false.
        if (effects != null)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i].effect == eff)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // role vars
    public enum EquipmentTypes { _none, Body, Head, Shield, Weapon }


    #region WEAPON EFFECTS

    /// <summary>
    /// Only one burn runs at a time; a new one cancels the old and starts over.
    /// </summary>
    private void WeaponEffect_FireDamage(float damage, float count)
    {

        if (tempFireCoroutine != null)
            StopCoroutine(tempFireCoroutine);

        tempFireCoroutine = WE_FireCoroutine(damage, count);
        StartCoroutine(tempFireCoroutine);
    }
    private IEnumerator tempFireCoroutine = null;
    private IEnumerator WE_FireCoroutine(float damage, float count)
    {
        // Example: a 10-damage hit burns for 3 per tick, four ticks over 2 s, each flagged
        // notPlayerDamage.
        while (count > 0)
        {
            yield return new WaitForSeconds(0.5f);
            SetDamage(damage, 1f, true, null);

            count--;
        }

        tempFireCoroutine = null;
    }

    private void WeaponEffect_PoisonDamage(float damage, Sprite icon)
    {
        // Undead mobs are immune; the meter gains dmg/3 per hit because the debuff spreads dmg
        // over 3 s.
        if (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.undead)
        {
            Debuff deb = ScriptableObject.CreateInstance<Debuff>();
            deb.debuffType = DebuffTypes.Poison;
            deb.time = 3;
            deb.timeReal = 3;
            deb.value = damage;
            AddPoison(deb);
        }
    }
    private void WeaponEffect_UndeadDamage(ref float damage)
    {
        if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.undead)
        {
            // +25% against undead.
            damage *= 1.25f;
        }
    }
    private void WeaponEffect_DemonDamage(ref float damage)
    {
        if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.demon)
        {
            // +25% against demons.
            damage *= 1.25f;
        }
    }
    private void WeaponEffect_BossDamage(ref float damage)
    {
        if (this is Mob && (((Mob)this).mobPriority == Mob.MobPriority.boss || ((Mob)this).mobPriority == Mob.MobPriority.miniBoss))
        {
            // +20% against bosses and mini-bosses.
            damage *= 1.2f;
        }
    }

    private void WeaponEffect_Reaper(ref float damage, ref bool ignoreShields)
    {
        // Below 15% HP, a 30% chance sets the hit to the current HP and bypasses shields; later
        // armor and multipliers still scale it.
        if (HP_cur <= HP_max * 0.15f && Random.value < 0.3f)
        {
            damage = HP_cur;
            ignoreShields = true;
        }
    }
    #endregion

    #region FOOTSTEPS
    public void TempChangeFootstepsStop()
    {
        if (_tempChangeFootstepsCoroutine != null)
            StopCoroutine(_tempChangeFootstepsCoroutine);
    }
    /// <summary>
    /// Replaces the footstep particles for time seconds, cancelling any previous swap first.
    /// </summary>
    public void TempChangeFootsteps(GameObject[] newFootsteps, float time)
    {
        TempChangeFootstepsStop();

        _tempChangeFootstepsCoroutine = changeFootstepsCoroutine(newFootsteps, time);
        StartCoroutine(_tempChangeFootstepsCoroutine);
    }
    private IEnumerator _tempChangeFootstepsCoroutine = null;
    private IEnumerator changeFootstepsCoroutine(GameObject[] newFootsteps, float time)
    {
        StepsParticles = newFootsteps;
        yield return new WaitForSeconds(time);

        // Afterwards the array is set to null instead of being restored.
        StepsParticles = null;
    }
    #endregion
    #endregion
}
