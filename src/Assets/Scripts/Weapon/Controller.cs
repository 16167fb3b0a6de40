/*
 * Holds each character class's chosen speed, strength and special skills and their levels, and
 * decides at start-up whether this instance drives the creature locally. The three curSkillLvl
 * properties branch first on the creature's character class and then on that class's current
 * selection. Reading or writing them therefore reaches the level of whichever skill is selected at
 * that moment. OnEnable caches the Rigidbody2D, Animator and Creature components that the other
 * members read. It then sets the controlled flag from the Bolt network state, handing the decision
 * to a coroutine while the network entity is not yet attached. GetPlayerPrefsForRPC flattens the
 * saved skill levels of all six classes into one colon-separated string.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public partial class Controller : MonoBehaviour {

	/// <summary>
	/// Assigned in OnEnable. Direction and any other reader of it need the component to have been
	/// enabled at least once.
	/// </summary>
	protected Rigidbody2D rigid;

	/// <summary>
	/// Returns the raw Rigidbody2D velocity, not a unit vector. A body moving at (3, 4) gives (3,
	/// 4), of magnitude 5, and a stopped body gives zero.
	/// </summary>
	public Vector2 Direction { get { return rigid.velocity; } }

	/// <summary>
	/// Set only in OnEnable, which also seeds its speed and speedAttack float parameters.
	/// </summary>
	public Animator anim { get; private set; }
	public float nextAttack;
	public FloorSurfaceTypes ignoreSurface;
	/// <summary>
	/// Refreshed from GetComponent in OnEnable. The skill-level properties cast it to Character, so
	/// they work only when the attached Creature is a Character; for any other Creature the cast
	/// throws.
	/// </summary>
	public Creature _creature;
	public Creature playerTarget;

	#region Switch&SetSkills
	/// <summary>
	/// Level of the speed skill currently selected for the creature's class. The getter branches on
	/// charClass, then on that class's speed selection, and returns the matching level field cast
	/// to int. A class outside the six listed, or a selection that matches none of the three cases,
	/// reads as 0. A null _creature fails on the charClass read.
	/// </summary>
	public int curSkillLvl_Spd {
		get {
			switch (((Character)_creature).charClass) {
				case CharacterClasses.WARRIOR:
					switch (warriorSkill_Speed) {
						case WarriorSkillsSpeed.spd1_Gumanoid: return (int)warSpAtck1;
						case WarriorSkillsSpeed.spd2_Undead  : return (int)warSpAtck2;
						case WarriorSkillsSpeed.spd3_Blood   : return (int)warSpAtck3;
					}
					break;
				case CharacterClasses.ARCHER:
					switch (archerSkill_Speed) {
						case ArcherSkillsSpeed.speedArchMain      : return (int)archSpAtck1;
						case ArcherSkillsSpeed.speedArchNoStunAttack : return (int)archSpAtck2;
						case ArcherSkillsSpeed.MultiArchAttack  	  : return (int)archSpAtck3;
					}
					break;
				case CharacterClasses.WIZARD:
					switch (wizardSkill_Speed) {
						case WizardSkillsSpeed.speedWizFireball  : return (int)wizSpAtck1;
						case WizardSkillsSpeed.speedWizLightball : return (int)wizSpAtck2;
						case WizardSkillsSpeed.speedWizLightblade: return (int)wizSpAtck3;
					}
					break;
				case CharacterClasses.HUNTER:
					switch (hunterSkill_Speed) {
						case HunterSkillsSpeed.huntAtckSpd   	: return (int)huntSpAtck1;
						case HunterSkillsSpeed.huntAtckBlood 	: return (int)huntSpAtck2;
						case HunterSkillsSpeed.huntAtckRange 	: return (int)huntSpAtck3;
					}
					break;
				case CharacterClasses.BERSERKER:
					switch (bersSkill_Speed) {
						case BerserkerSkillsSpeed.bersAtckStun   	: return (int)bersSpAtck1;
						case BerserkerSkillsSpeed.bersAtckDefence 	: return (int)bersSpAtck2;
						case BerserkerSkillsSpeed.bersAtckBloodMP 	: return (int)bersSpAtck3;
					}
					break;
				case CharacterClasses.NECROM:
					switch (NecroSPD) {
						case NecromSkillSpeed.necrSpdDarkSphere   	: return (int)necrSpAtck1;
						case NecromSkillSpeed.necrSpdHealth 			: return (int)necrSpAtck2;
						case NecromSkillSpeed.necrSpdSoul 	: return (int)necrSpAtck3;
					}
					break;
			}
			return 0;
		}
		// Writes to the same field the getter reads, clamped to 0..25: setting 30 stores 25 and
		// setting -4 stores 0. When the class or selection matches no case, the value is dropped
		// without error, so a later read still returns the old level or 0.
		set {
			switch (((Character)_creature).charClass) {
				case CharacterClasses.WARRIOR:
					switch (warriorSkill_Speed) {
						case WarriorSkillsSpeed.spd1_Gumanoid: warSpAtck1 = Mathf.Clamp(value, 0, 25); break;
						case WarriorSkillsSpeed.spd2_Undead  : warSpAtck2 = Mathf.Clamp(value, 0, 25); break;
						case WarriorSkillsSpeed.spd3_Blood   : warSpAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.ARCHER:
					switch (archerSkill_Speed) {
						case ArcherSkillsSpeed.speedArchMain      : archSpAtck1 = Mathf.Clamp(value, 0, 25); break;
						case ArcherSkillsSpeed.speedArchNoStunAttack : archSpAtck2 = Mathf.Clamp(value, 0, 25); break;
						case ArcherSkillsSpeed.MultiArchAttack  	  : archSpAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.WIZARD:
					switch (wizardSkill_Speed) {
						case WizardSkillsSpeed.speedWizFireball  : wizSpAtck1 = Mathf.Clamp(value, 0, 25); break;
						case WizardSkillsSpeed.speedWizLightball : wizSpAtck2 = Mathf.Clamp(value, 0, 25); break;
						case WizardSkillsSpeed.speedWizLightblade: wizSpAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.HUNTER:
					switch (hunterSkill_Speed) {
						case HunterSkillsSpeed.huntAtckSpd   	: huntSpAtck1 = Mathf.Clamp(value, 0, 25); break;
						case HunterSkillsSpeed.huntAtckBlood 	: huntSpAtck2 = Mathf.Clamp(value, 0, 25); break;
						case HunterSkillsSpeed.huntAtckRange 	: huntSpAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.BERSERKER:
					switch (bersSkill_Speed) {
						case BerserkerSkillsSpeed.bersAtckStun   	: bersSpAtck1 = Mathf.Clamp(value, 0, 25); break;
						case BerserkerSkillsSpeed.bersAtckDefence 	: bersSpAtck2 = Mathf.Clamp(value, 0, 25); break;
						case BerserkerSkillsSpeed.bersAtckBloodMP 	: bersSpAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.NECROM:
					switch (NecroSPD) {
						case NecromSkillSpeed.necrSpdDarkSphere   	: necrSpAtck1 = Mathf.Clamp(value, 0, 25); break;
						case NecromSkillSpeed.necrSpdHealth 			: necrSpAtck2 = Mathf.Clamp(value, 0, 25); break;
						case NecromSkillSpeed.necrSpdSoul 	: necrSpAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
			}
		}
	}

	/// <summary>
	/// Uses the same two-level dispatch as curSkillLvl_Spd, keyed on the class's strength selection
	/// instead. An unmatched class or selection reads as 0.
	/// </summary>
	public int curSkillLvl_Str {
		get {
			switch (((Character)_creature).charClass) {
				case CharacterClasses.WARRIOR:
					switch (warriorSkill_Strength) {
						case WarriorSkillsStrength.str1_Blood   : return (int)warStrAtck1;
						case WarriorSkillsStrength.str2_ShieldBum: return (int)warStrAtck2;
						case WarriorSkillsStrength.str3_ShieldThrow: return (int)warStrAtck3;
					}
					break;
				case CharacterClasses.ARCHER:
					switch (archerSkill_Strength) {
						case ArcherSkillsStrength.strengthArchMain: return (int)archStrAtck1;
						case ArcherSkillsStrength.stealthArchAttack: return (int)archStrAtck2;
						case ArcherSkillsStrength.througArchAttack: return (int)archStrAtck3;
					}
					break;
				case CharacterClasses.WIZARD:
					switch (wizardSkill_Strength) {
						case WizardSkillsStrength.strengthWizMagicShield: return (int)wizStrAtck1;
						case WizardSkillsStrength.strengthWizControl: return (int)wizStrAtck2;
						case WizardSkillsStrength.strengthWizDeadExplosion: return (int)wizStrAtck3;
					}
					break;
				case CharacterClasses.HUNTER:
					switch (hunterSkill_Strength) {
						case HunterSkillsStrength.huntArchMain: return (int)huntStrAtck1;
						case HunterSkillsStrength.huntArchMulti: return (int)huntStrAtck2;
						case HunterSkillsStrength.huntArchStun: return (int)huntStrAtck3;
					}
					break;
				case CharacterClasses.BERSERKER:
					switch (bersSkill_Strength) {
						case BerserkerSkillsStrength.bersStrRotate: return (int)bersStrAtck1;
						case BerserkerSkillsStrength.bersStrRandom: return (int)bersStrAtck2;
						case BerserkerSkillsStrength.bersStrRangeOnce: return (int)bersStrAtck3;
					}
					break;
				case CharacterClasses.NECROM:
					switch (NecroSTR) {
						case NecromSkillStrength.necrStrSkeletonSpawner: return (int)necrStrAtck1;
						case NecromSkillStrength.necrStrBlood: return (int)necrStrAtck2;
						case NecromSkillStrength.necrStrRessurection: return (int)necrStrAtck3;
					}
					break;
			}
			return 0;
		}
		// Clamps to 0..25 like the speed setter and ignores writes for unmatched class and
		// selection combinations.
		set {
			switch (((Character)_creature).charClass) {
				case CharacterClasses.WARRIOR:
					switch (warriorSkill_Strength) {
						case WarriorSkillsStrength.str1_Blood  : warStrAtck1 = Mathf.Clamp(value, 0, 25); break;
						case WarriorSkillsStrength.str2_ShieldBum: warStrAtck2 = Mathf.Clamp(value, 0, 25); break;
						case WarriorSkillsStrength.str3_ShieldThrow: warStrAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.ARCHER:
					switch (archerSkill_Strength) {
						case ArcherSkillsStrength.strengthArchMain: archStrAtck1 = Mathf.Clamp(value, 0, 25); break;
						case ArcherSkillsStrength.stealthArchAttack: archStrAtck2 = Mathf.Clamp(value, 0, 25); break;
						case ArcherSkillsStrength.througArchAttack: archStrAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.WIZARD:
					switch (wizardSkill_Strength) {
						case WizardSkillsStrength.strengthWizMagicShield: wizStrAtck1 = Mathf.Clamp(value, 0, 25); break;
						case WizardSkillsStrength.strengthWizControl: wizStrAtck2 = Mathf.Clamp(value, 0, 25); break;
						case WizardSkillsStrength.strengthWizDeadExplosion: wizStrAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.HUNTER:
					switch (hunterSkill_Strength) {
						case HunterSkillsStrength.huntArchMain: huntStrAtck1 = Mathf.Clamp(value, 0, 25); break;
						case HunterSkillsStrength.huntArchMulti: huntStrAtck2 = Mathf.Clamp(value, 0, 25); break;
						case HunterSkillsStrength.huntArchStun: huntStrAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.BERSERKER:
					switch (bersSkill_Strength) {
						case BerserkerSkillsStrength.bersStrRotate: bersStrAtck1 = Mathf.Clamp(value, 0, 25); break;
						case BerserkerSkillsStrength.bersStrRandom: bersStrAtck2 = Mathf.Clamp(value, 0, 25); break;
						case BerserkerSkillsStrength.bersStrRangeOnce: bersStrAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.NECROM:
					switch (NecroSTR) {
						case NecromSkillStrength.necrStrSkeletonSpawner: necrStrAtck1 = Mathf.Clamp(value, 0, 25); break;
						case NecromSkillStrength.necrStrBlood : necrStrAtck2 = Mathf.Clamp(value, 0, 25); break;
						case NecromSkillStrength.necrStrRessurection : necrStrAtck3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
			}
		}
	}

	/// <summary>
	/// Special-skill level. Unlike the other two properties, the warrior's three specials and the
	/// wizard's inferno are read from fields on _creature, not on this controller. Their values
	/// therefore belong to that Creature component and survive changes to this controller's own
	/// fields.
	/// </summary>
	public int curSkillLvl_Spec {
		get {
			switch (((Character)_creature).charClass) {
				case CharacterClasses.WARRIOR:
					switch (warriorSkill_Special) {
						case WarriorSkillsSpecial.spec1_block  			: return _creature.warSpec1;
						case WarriorSkillsSpecial.spec2_getPain 			      : return _creature.warSpec2;
						case WarriorSkillsSpecial.spec3_hollowBlock: return _creature.warSpec3;
					}
					break;
				case CharacterClasses.ARCHER:
					switch (archerSkill_Special) {
						case ArcherSkillsSpecial.stealth: return (int)archSpec1;
						case ArcherSkillsSpecial.roll: return (int)archSpec2;
						case ArcherSkillsSpecial.explosion: return (int)archSpec3;
					}
					break;
				case CharacterClasses.WIZARD:
					switch (wizardSkill_Special) {
						case WizardSkillsSpecial.blackFire: return (int)wizSpec1;
						case WizardSkillsSpecial.heal: return (int)wizSpec2;
						case WizardSkillsSpecial.inferno: return _creature.wizSpec3;
					}
					break;
				case CharacterClasses.HUNTER:
					switch (hunterSkill_Special) {
						case HunterSkillsSpecial.huntSpecStep   	: return (int)huntSpec1;
						case HunterSkillsSpecial.huntSpecThrow 	: return (int)huntSpec2;
						case HunterSkillsSpecial.huntSpecSign 	: return (int)huntSpec3;
					}
					break;
				case CharacterClasses.BERSERKER:
					switch (bersSkill_Special) {
						case BerserkerSkillsSpecial.bersSpecAngry  	: return (int)bersSpec1;
						case BerserkerSkillsSpecial.bersSpecMad    	: return (int)bersSpec2;
						case BerserkerSkillsSpecial.bersSpecBloodHP 	: return (int)bersSpec3;
					}
					break;
				case CharacterClasses.NECROM:
					switch (NecroSPEC) {
						case NecromSkillSpecial.necrSpecSkeleton   	: return (int)necrSpec1;
						case NecromSkillSpecial.necrSkeletonArcher    	: return (int)necrSpec2;
						case NecromSkillSpecial.necrSkeletonZombie 	: return (int)necrSpec3;
					}
					break;
			}
			return 0;
		}
		// Mirrors the getter's split: warrior specials and wizard inferno are written to
		// _creature, the rest to this controller, each clamped to 0..25.
		set {
			switch (((Character)_creature).charClass) {
				case CharacterClasses.WARRIOR:
					switch (warriorSkill_Special) {
						case WarriorSkillsSpecial.spec1_block  : _creature.warSpec1 = Mathf.Clamp(value, 0, 25); break;
						
						case WarriorSkillsSpecial.spec2_getPain : _creature.warSpec2 = Mathf.Clamp(value, 0, 25); break;

						case WarriorSkillsSpecial.spec3_hollowBlock: _creature.warSpec3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.ARCHER:
					switch (archerSkill_Special) {
						case ArcherSkillsSpecial.stealth: archSpec1 = Mathf.Clamp(value, 0, 25); break;
						case ArcherSkillsSpecial.roll: archSpec2 = Mathf.Clamp(value, 0, 25); break;
						case ArcherSkillsSpecial.explosion: archSpec3 = Mathf.Clamp(value, 0, 25); break;

					}
					break;
				case CharacterClasses.WIZARD:
					switch (wizardSkill_Special) {
						case WizardSkillsSpecial.blackFire: wizSpec1 = Mathf.Clamp(value, 0, 25); break;
						case WizardSkillsSpecial.heal: wizSpec2 = Mathf.Clamp(value, 0, 25); break;
						case WizardSkillsSpecial.inferno: _creature.wizSpec3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.HUNTER:
					switch (hunterSkill_Special) {
						case HunterSkillsSpecial.huntSpecStep   	: huntSpec1 = Mathf.Clamp(value, 0, 25); break;
						case HunterSkillsSpecial.huntSpecThrow 	: huntSpec2 = Mathf.Clamp(value, 0, 25); break;
						case HunterSkillsSpecial.huntSpecSign 	: huntSpec3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.BERSERKER:
					switch (bersSkill_Special) {
						case BerserkerSkillsSpecial.bersSpecAngry  	: bersSpec1 = Mathf.Clamp(value, 0, 25); break;
						case BerserkerSkillsSpecial.bersSpecMad    	: bersSpec2 = Mathf.Clamp(value, 0, 25); break;
						case BerserkerSkillsSpecial.bersSpecBloodHP 	: bersSpec3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
				case CharacterClasses.NECROM:
					switch (NecroSPEC) {
						case NecromSkillSpecial.necrSpecSkeleton : necrSpec1 = Mathf.Clamp(value, 0, 25); break;
						case NecromSkillSpecial.necrSkeletonArcher   : necrSpec2 = Mathf.Clamp(value, 0, 25); break;
						case NecromSkillSpecial.necrSkeletonZombie : necrSpec3 = Mathf.Clamp(value, 0, 25); break;
					}
					break;
			}
		}
	}
	#endregion

	//Warrior_Speed
	#region WarriorSpeed
	[Header("Warrior")]
	public WarriorSkillsSpeed warriorSkill_Speed;
	/// <summary>
	/// These selections decide which level field the curSkillLvl properties reach for a warrior.
	/// Changing one redirects later reads and writes without altering any stored level. The same
	/// holds for the archer, wizard, hunter, berserker and necromancer selections below.
	/// </summary>
	public WarriorSkillsStrength warriorSkill_Strength;
	public WarriorSkillsSpecial warriorSkill_Special;
	public Buff shield_Mirror;	
	public Buff shield_DamageMod;	
	public Buff shield_UndeadStun;	
	public Buff shield_PushOnDamage;	

	public Debuff BloodDebuff;
	#endregion

	//Warrior_Strength
	#region WarriorStrength
	ArrowController shieldThrowTemp;
	bool stunAttack;
	#endregion

	//Archer_Speed
	#region ArcherSpeed
	[Header("Archer")]
	public ArcherSkillsSpeed archerSkill_Speed;
	public ArcherSkillsStrength archerSkill_Strength;
	public ArcherSkillsSpecial archerSkill_Special;
	public GameObject arrowGo;
	public GameObject arrowGoKnive;
	public GameObject arrowGoSlowly;
	#endregion

	//Archer_Special
	#region ArcherSpecial
	public GameObject rollParticles;
	#endregion

	//Wizard_Speed
	#region WizardSpeed
	[Header("Wizard")]
	public WizardSkillsSpeed wizardSkill_Speed;
	public WizardSkillsStrength wizardSkill_Strength;
	public WizardSkillsSpecial wizardSkill_Special;
	public GameObject fireball;
	public GameObject lightball;
	public GameObject lightsword;
	public GameObject darkFlame;
	public GameObject healParticles;
	public GameObject fireExpl;
	public GameObject wizShield;
	#endregion

	//Wizard_Strength
	#region WizardStrength
	public GameObject controlParticles;
	public AIController controlledMob;
	public Sprite ctrl_icon;
	public Buff ctrl_effect;
	#endregion

	//Wizard_Special
	#region WizardSpecial
	IEnumerator _wizFireCoroutine;
	#endregion


	//Hunter_Speed
	#region HunterSpeed
	[Header("Hunter")]
	public HunterSkillsSpeed hunterSkill_Speed;
	public HunterSkillsStrength hunterSkill_Strength;
	public HunterSkillsSpecial hunterSkill_Special;
	#endregion

	//Hunter_Special
	#region HunterSpecial
	public GameObject hunterSignParticles;
	public Debuff hunterSignDebuff;
	#endregion

	//Berserker_Speed
	#region BerserkerSpeed
	[Header("Berserker")]
	public BerserkerSkillsSpeed bersSkill_Speed;
	public BerserkerSkillsStrength bersSkill_Strength;
	public BerserkerSkillsSpecial bersSkill_Special;
	#endregion

	//Berserker_Strength
	#region BerserkerStrength
	IEnumerator rotateAttackCor;
	#endregion

	//Berserker_Special
	#region BerserkerSpecial
	public Buff BersRage;
	public Buff BersCombatMad;
	public Buff BersVampHP;
	#endregion

	//Necromancer_Speed
	#region NecromancerSpeed
	[Header("Necromancer")]
	public NecromSkillSpeed NecroSPD;
	public NecromSkillStrength NecroSTR;
	public NecromSkillSpecial NecroSPEC;
	public GameObject[] necroArrows;
	public GameObject necroFire;
	public GameObject necroSoul;
	#endregion

	//Necromancer_Strength
	#region NecromancerStrength
	public GameObject necroRune_Spawner;
	public GameObject necroRune_Blood;
	public GameObject necroRune_Ressurection;
	GameObject NecrCurrentRune;
	#endregion

	//Necromancer_Special
	#region NecromancerSpecial
	public Debuff mp_seal;
	public GameObject[] Skeletons;
	public GameObject[] SkeletonArchers;
	public GameObject[] Zombies;

	private Coroutine _necroHealCoroutine;
	#endregion

	//Fire breath
	bool necrBreathActive;

	#region ControllerVars
	[Header("Other")]
	public bool stealth;
	public LayerMask obstaclesLayer;
	public GameObject BersMoveToTargetTrail;
	IEnumerator bersMoveToTargetCoroutine;
	public GameObject ExplClouds;
	public GameObject RollClouds;
	public Debuff AttackDebuff;
	public Debuff SlowlyDebuff;
	protected float slowlyChance;
	protected float defenceDebuffChance;

	Collider2D[] colls;
	float minRange;
	Transform target;
	Vector3 direction;
	public LayerMask targets;
	public bool damageOnColliderEnter;
	#endregion

	#region Default variables
	//Время зажатия спецуха
	float specTimePress;
	bool specTimeDestroyed;

	//Зажат ли
	bool specPressed;
	protected bool roll;

	float stepNext; //Для следующего шага ездового животного
	float stepNextParticles; //Для следующего шага частиц
	#endregion

	public Transform myTransform { get; private set; }
	#region Movement
	public bool run;

	IEnumerator PushCoroutineTemp;
	#endregion

	//Существо под влиянием управления
	public bool controlled { get; private set; }

	#region MonoBehaviour
	/// <summary>
	/// With no Bolt connection, every controller counts as locally controlled. When connected,
	/// controlled has not yet been set by OnEnable here, so a networked player's prefs load waits
	/// for OnEnable.
	/// </summary>
	protected void Awake() {
		if (!BoltNetwork.IsConnected)
			controlled = true;

		// The type test limits the load to PlayerController instances; AI controllers never load
		// prefs here.
		if (this is PlayerController && controlled)
			LoadPrefs();

		// Scales the move speed by 0.725 once per Awake, e.g. 4 becomes 2.9. Awake runs once per
		// component, so later enables do not compound the factor.
		speed_move *= 0.725f;
	}

	/// <summary>
	/// Lets outside code override the ownership decision. A later OnEnable or WaitBolt_OnEnable run
	/// may overwrite it again.
	/// </summary>
	public void ChangeControlled(bool value) {
		controlled = value;
	}

	/// <summary>
	/// Runs on every enable, after Awake on the first one. It re-caches the components each time
	/// and resets both animator floats, with speedAttack going back to 1.
	/// </summary>
	public void OnEnable() {
		rigid = GetComponent<Rigidbody2D>();
		anim = GetComponent<Animator>();
		_creature = GetComponent<Creature>();
		anim.SetFloat("speed", animSpeed);
		myTransform = transform;
		anim.SetFloat("speedAttack", 1f);

		// Ownership resolution. Offline means controlled, and an attached entity owned by this
		// peer means controlled. Otherwise, if the flag is still false, the decision goes to
		// WaitBolt_OnEnable, which sets it to false for an attached entity owned elsewhere. If the
		// flag is already true and the entity is not owned here, it is left as it is.
		if (!BoltNetwork.IsConnected)
			controlled = true;
		else if (_creature.BoltEntityCreature.entity.IsAttached && _creature.BoltEntityCreature.entity.IsOwner)
			controlled = true;
		else if (!controlled)
			StartCoroutine(WaitBolt_OnEnable());

		// Runs on every enable, including the first, so offline it follows the load Awake has
		// already done.
		if (this is PlayerController && controlled)
			LoadPrefs();
	}

	/// <summary>
	/// Polls until the creature's Bolt entity is attached, then takes controlled from ownership. A
	/// disconnect while waiting ends the coroutine early, which leaves controlled unchanged and
	/// skips the GameManager registration below.
	/// </summary>
	IEnumerator WaitBolt_OnEnable() {
		if (BoltNetwork.IsConnected) {
			while (!_creature.BoltEntityCreature.entity.IsAttached) {
				if (!BoltNetwork.IsConnected)
					yield break;
				// Spaces the attachment checks one physics step apart instead of repeating them
				// within a single frame.
				yield return new WaitForFixedUpdate();
			}

			// Only the peer that owns the entity ends up controlling it; other peers get false.
			controlled = _creature.BoltEntityCreature.entity.IsOwner;
		}
		else
			controlled = true;

		//NOT SO OPTIMAL: this part is when map loaded first. For every creature with componenet AiCOntroller need set them to GM manual
		if (this is AIController && ((AIController)this).autoAddToGM && controlled) {
			// The Contains check stops a re-enabled mob from being added to mobsAI twice, and the
			// mob lists and count change only on that first add. GameManager.Instance is tested as
			// a Unity object, so a missing or destroyed manager skips registration.
			if (GameManager.Instance && !GameManager.Instance.mobsAI.Contains(this as AIController)) {
				GameManager.Instance.mobsAI.Add(this as AIController);
				// Mobs without uncheckInGM go into mobsGo and raise mobsCount by one. Flagged mobs
				// and any non-Mob creature go into mobsGoAlt without changing the count.
				if (_creature is Mob && !((Mob)_creature).uncheckInGM) {
					GameManager.Instance.mobsGo.Add(gameObject);
					GameManager.Instance.mobsCount++;
				}
				else
					GameManager.Instance.mobsGoAlt.Add(gameObject);
			}
		}
	}
	#endregion

	/// <summary>
	/// Hands out the Pets list itself, not a copy, so callers that modify it change this
	/// controller's list.
	/// </summary>
	public List<GameObject> GetPets { get { return Pets; } }

	#region Получить параметры персонажа для мультиплеера
	/// <summary>
	/// Reads 51 saved values in a fixed order and serializes them. A missing key falls back to the
	/// second GetInt argument, so a fresh save gives a mix of 1s and 0s. Group sizes differ:
	/// warrior 0-6, archer 7-15, wizard 16-23, hunter 24-32, berserker 33-41, necromancer 42-50.
	/// Whatever parses the string must use these same offsets.
	/// </summary>
	string GetPlayerPrefsForRPC() {
		List<int> listSkills = new List<int>();
		//Get parametrs for RPC from player pref and return as '1:0:0:1:...:'
		//Warrior
		listSkills.Add(FileBasedPrefs.GetInt("skill_spdAtck",    1));		//WarriorSkillsSpeed.spd1_Gumanoid
		listSkills.Add(FileBasedPrefs.GetInt("skill_spdAtckStun", 0));	//WarriorSkillsSpeed.spd2_Undead
		listSkills.Add(FileBasedPrefs.GetInt("skill_spdAtckDmg", 0));		//WarriorSkillsSpeed.spd3_Blood
		listSkills.Add(FileBasedPrefs.GetInt("skill_strAtck",    1));		//WarriorSkillsStrength.str1_Blood
		listSkills.Add(FileBasedPrefs.GetInt("skill_strAtckRange",   0));	//WarriorSkillsStrength.str2_ShieldBum
		listSkills.Add(FileBasedPrefs.GetInt("skill_strAtck360",  0));	//WarriorSkillsStrength.str3_ShieldThrow
		listSkills.Add(FileBasedPrefs.GetInt("blockWalkable", 0));//WarriorSkillsSpecial.spec1_block / 		stat3 war

		//Archer
		listSkills.Add(FileBasedPrefs.GetInt("skill_spdArch",    1));		//ArcherSkillsSpeed.speedArchMain
		listSkills.Add(FileBasedPrefs.GetInt("skill_spdArchSpeed", 0));	//ArcherSkillsSpeed.speedArchNoStunAttack
		listSkills.Add(FileBasedPrefs.GetInt("skill_spdArchMulti", 0));		//ArcherSkillsSpeed.MultiArchAttack
		listSkills.Add(FileBasedPrefs.GetInt("skill_strArch",    1));		//ArcherSkillsStrength.strengthArchMain
		listSkills.Add(FileBasedPrefs.GetInt("skill_strAtckSniper",   0));	//ArcherSkillsStrength.stealthArchAttack
		listSkills.Add(FileBasedPrefs.GetInt("skill_strArchThrough",  0));	//ArcherSkillsStrength.througArchAttack
		listSkills.Add(FileBasedPrefs.GetInt("skill_spcArchHide",  1));//ArcherSkillsSpecial.stealth
		listSkills.Add(FileBasedPrefs.GetInt("skill_spcArchExpl",  0));//ArcherSkillsSpecial.roll
		listSkills.Add(FileBasedPrefs.GetInt("skill_spcArchRoll",  0));//ArcherSkillsSpecial.explosion / 		stat3 arch

		//Wizard
		listSkills.Add(FileBasedPrefs.GetInt("skill_wizFireball",    1));		//WizardSkillsSpeed.speedWizFireball
		listSkills.Add(FileBasedPrefs.GetInt("skill_wizLightball", 0));	//WizardSkillsSpeed.speedWizLightball
		listSkills.Add(FileBasedPrefs.GetInt("skill_wizLightblade", 0));		//WizardSkillsSpeed.speedWizLightblade
		listSkills.Add(FileBasedPrefs.GetInt("skill_wizControl",    1));		//WizardSkillsStrength.strengthWizMagicShield
		listSkills.Add(FileBasedPrefs.GetInt("skill_wizPoison",    0));		//WizardSkillsStrength.strengthWizControl
		listSkills.Add(FileBasedPrefs.GetInt("skill_wizHeal",    1));		//WizardSkillsStrength.strengthWizDeadExplosion
		listSkills.Add(FileBasedPrefs.GetInt("skill_wizInferno", 0));//WizardSkillsSpecial.blackFire
		listSkills.Add(FileBasedPrefs.GetInt("skill_wizBlackFire", 0));//WizardSkillsSpecial.heal

		//Hunter
		listSkills.Add(FileBasedPrefs.GetInt("skill_huntAtckSpd",    1));		//HunterSkillsSpeed.huntAtckSpd
		listSkills.Add(FileBasedPrefs.GetInt("skill_huntAtckBlood", 0));	//HunterSkillsSpeed.huntAtckBlood
		listSkills.Add(FileBasedPrefs.GetInt("skill_huntAtckRange", 0));		//HunterSkillsSpeed.huntAtckRange
		listSkills.Add(FileBasedPrefs.GetInt("skill_huntArchMain",    1));		//HunterSkillsStrength.huntArchMain
		listSkills.Add(FileBasedPrefs.GetInt("skill_huntArchMulti",    0));		//HunterSkillsStrength.huntArchMulti
		listSkills.Add(FileBasedPrefs.GetInt("skill_huntArchStun",    0));		//HunterSkillsStrength.huntArchStun

		listSkills.Add(FileBasedPrefs.GetInt("skill_huntSpecStep",  1));//HunterSkillsSpecial.huntSpecStep
		listSkills.Add(FileBasedPrefs.GetInt("skill_huntSpecThrow",  0));//HunterSkillsSpecial.huntSpecThrow
		listSkills.Add(FileBasedPrefs.GetInt("skill_huntSpecSign",  0));//HunterSkillsSpecial.huntSpecSign / 		stat3 hunter

		//Berserker
		listSkills.Add(FileBasedPrefs.GetInt("skill_bersAtckStun",   1));		//BerserkerSkillsSpeed.bersAtckStun
		listSkills.Add(FileBasedPrefs.GetInt("skill_bersAtckDefence", 0));	//BerserkerSkillsSpeed.bersAtckDefence
		listSkills.Add(FileBasedPrefs.GetInt("skill_bersAtckBloodMP", 0));		//BerserkerSkillsSpeed.bersAtckBloodMP
		listSkills.Add(FileBasedPrefs.GetInt("skill_bersStrRotate",    1));		//BerserkerSkillsStrength.bersStrRotate
		listSkills.Add(FileBasedPrefs.GetInt("skill_bersStrRandom", 0));//BerserkerSkillsStrength.bersStrRandom
		listSkills.Add(FileBasedPrefs.GetInt("skill_bersStrRangeOnce",    0));	//BerserkerSkillsStrength.bersStrRangeOnce

		listSkills.Add(FileBasedPrefs.GetInt("skill_bersSpecAngry", 1));//BerserkerSkillsSpecial.bersSpecAngry
		listSkills.Add(FileBasedPrefs.GetInt("skill_bersSpecMad", 0));	//BerserkerSkillsSpecial.bersSpecMad
		listSkills.Add(FileBasedPrefs.GetInt("skill_bersSpecBloodHP", 0));//BerserkerSkillsSpecial.bersSpecBloodHP / 		stat3 bers

		//Necromancer
		listSkills.Add(FileBasedPrefs.GetInt("skill_necrSpd_DarkSphere",    1));		//Speed1
		listSkills.Add(FileBasedPrefs.GetInt("skill_necrSpd_Flame", 0));//Speed2
		listSkills.Add(FileBasedPrefs.GetInt("skill_necrSpd_Soul", 0));//Speed3	
		listSkills.Add(FileBasedPrefs.GetInt("skill_necrStr_Spawner",    1));		//Str1
		listSkills.Add(FileBasedPrefs.GetInt("skill_necrStr_Blood", 0));//Str2
		listSkills.Add(FileBasedPrefs.GetInt("skill_necrStr_Ress", 0));//Str3	
		listSkills.Add(FileBasedPrefs.GetInt("skill_necrSpec_Skeletons",    1));		//Spec1
		listSkills.Add(FileBasedPrefs.GetInt("skill_necrSpec_Archers", 0));//Spec2
		listSkills.Add(FileBasedPrefs.GetInt("skill_necrSpec_Zombies", 0));//Spec3

		// Every value is followed by ':', including the last, so the result ends in a colon.
		// Splitting it on ':' yields 52 elements, the last one empty. With fresh-save defaults the
		// string begins 1:0:0:1:0:0:0:1:0:0:1:0:0:1:0:0: for the warrior and archer groups.
		StringBuilder value = new StringBuilder();
		foreach(int val in listSkills) {
			value.Append(val);
			value.Append(':');
		}
		return value.ToString();
	}
	#endregion
}
