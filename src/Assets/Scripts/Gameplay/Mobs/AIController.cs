/*
 * Drives one creature's AI from its per-tick entry point. FixedUpdateTick first syncs AIPath with
 * canMove, then does one of four things: keeps a run-attack dash going, walks to the stairs to
 * escape, wanders or follows an owner through Walk, or chases _target through MoveMain and MoveTo
 * before AI picks an attack. Behavior comes from the flags in behaviorsList and
 * additional_behaviorsList, tested with Contains each tick, so any combination of flags works
 * together. Skills share timestamp cooldowns (curUseSkillTime, spawnNext, nextAttack) and speed
 * modifiers (speed_mod, speed_modSlowly, staing, animSpeed); the beam, area-fire and dash
 * coroutines change these and later restore them. Control, controlTime and ControllOff make the
 * creature a temporary pet, and OnDeath applies death explosions and spawns only when no Bolt
 * session is connected or this peer owns the entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bolt;
using Com.TheFallenGames.OSA.Core;
using MoreMountains.NiceVibrations;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Extends Controller, whose movement, rotation, attack and stat members (speed_mod, staing,
/// Rotate, Move, Attack, ObstacleToTarget) are used here but defined in the base class.
/// </summary>
public class AIController : Controller {
    public enum STATE_MACHINE { IDLE, MOVETO, MOVE_ATTACK, DISTANCE_ATTACK, ESCAPES };
    /// <summary>
    /// Flags that AI, MoveMain, Walk and OnDeath test with Contains; several may be set at once. AI
    /// checks them in a fixed order, so an earlier branch that returns stops the later ones for
    /// that tick.
    /// </summary>
    public enum BEHAVIORS { COMBAT_MELEE, COMBAT_DISTANCE, WALKABLE, ESCAPE_APPROACHING, ESCAPE_HEALTH, ESCAPE_STAMINA, CALLS_PACK, SPAWN_SELF_ON_DIE, POISON_ATTACK, STRENGTH_ATTACK, STRENGTH_DISTANCE, NO_BODY, VAMPIRE, SPAWN_AT_FIGHT, USE_SHIELD, MULTIARCH, VAMPIRE_MP, MULTIARCH_HUNTER, FIRE_ON_DISTANCE, EXPLORATION_ON_DIE, MELEE_ATTACK_DEBUFF, USE_MAGIC_BUFF, USE_MAGIC_DEBUFF, CONTINUS_FIRE_COROUTINE, COMBAT_PIKEMAN, RUN_ATTACK, NOT_PLAYER_KILLER, RETURN_HOME, TELEPORTER, EXPLOSION_ON_HALF_HP, EXPLORATION_ON_DIE_DAMAGE_FRIENDS, SPAWN_ON_DIE, ATTACK_ANY_DIRECTION, COMBAT_DISTANCE_LIMIT, COMBAT_4LEG_JUMP, CUSTOM_RUN, ADD_DAMAGE_IF_ENEMY_WEAPON, DODGE_CHANCE, HAS_AURA_FRIENDS, HAS_AURA_ENEMIES, HAS_AURA_STENCH, SELF_FIRE_ON_DIE, ARMOR_PENETRATION, PUSH_ATTACK, HAS_AURA_TERROR }
    /// <summary>
    /// In this class, GOLD_COLLECT changes the tag and adds coin hunting in Walk, POIS_RESIST
    /// raises the poison and petrification caps in OnEnable, and FIRE_BREATH can trigger a special
    /// animation in AI.
    /// </summary>
    public enum ADDITIONAL_BEHAVIORS { IMMORTAL, GOLD_COLLECT, POIS_RESIST, STUN_CHANCE, FIRE_BREATH}
    
    [Header("AIController")]
    public AIPath _ai;
    /// <summary>
    /// When true and the creature is controlled, OnEnable or SetAutoAdd registers this AI and its
    /// GameObject in the GameManager lists, at most once.
    /// </summary>
    public bool autoAddToGM;
    public bool defaultAttackAnimation;
    
    private STATE_MACHINE CurrentState = STATE_MACHINE.IDLE;

    public List<BEHAVIORS> behaviorsList;
    public List<ADDITIONAL_BEHAVIORS> additional_behaviorsList;
    
    public List<Buff> MagicBuffsList;
    public List<Debuff> MagicDebuffsList;
    public LayerMask NotMovementZone;
    public GameObject spawnedGo;
    public GameObject customRunGo;
    /// <summary>
    /// Trail objects left behind during a CUSTOM_RUN sprint; MoveMain trims the oldest so the list
    /// holds at most 16 entries.
    /// </summary>
    private List<GameObject> customRunList;
    private float customRunTimer;
    
    public GameObject childParticleFire;
    public GameObject explorationGo;
    /// <summary>
    /// Shots left for COMBAT_DISTANCE_LIMIT creatures; each basic ranged shot subtracts one, and
    /// once it reaches 0 the COMBAT_DISTANCE flag alone no longer opens the ranged branch.
    /// </summary>
    public int arrowsLimit = 1;
    /// <summary>
    /// Base duration that most skill cooldowns in curUseSkillTime are multiplied from.
    /// </summary>
    public float useSkillCD = 1.5f;
    /// <summary>
    /// Delay added to spawnNext after a magic cast, a four-leg jump or a fight spawn.
    /// </summary>
    public float spawnTimeOffset = 10;
    /// <summary>
    /// Radius for picking targets in UpdateTarget, compared as a square: 5 means enemies closer
    /// than 5 units.
    /// </summary>
    public float agrRange = 5f;
    /// <summary>
    /// Targets farther than this are dropped, compared squared, so 10 means beyond 10 units.
    /// </summary>
    public float pursuitDistance = 10f;
    /// <summary>
    /// Set the first time UpdateTarget accepts a target; it ends the slow pre-combat wandering
    /// speed and arms ESCAPE_APPROACHING.
    /// </summary>
    public bool firstTarget = false;
    public Transform _target;
    /// <summary>
    /// One shared timestamp that gates multiarch, hunter and strength shots, the beam, area fire,
    /// fire breath and the run attack; the beam coroutine also uses it as its own end time.
    /// </summary>
    float curUseSkillTime = 0f;
    /// <summary>
    /// Shared by the magic cast, the four-leg jump and SPAWN_AT_FIGHT, so using one delays the
    /// others.
    /// </summary>
    float spawnNext = 0f;
    public bool limitedPathLenght = true;
    /// <summary>
    /// Current wander point; Vector2.zero means no point is chosen, and UpdateTarget clears it when
    /// a target is found.
    /// </summary>
    Vector2 targetPos = Vector2.zero;
    /// <summary>
    /// Helpers spawned by SPAWN_AT_FIGHT; this controller ticks them in UpdateTick and
    /// FixedUpdateTick, prunes dead ones, and kills the rest in OnDeath.
    /// </summary>
    public List<GameObject> spawnList = new List<GameObject>();

    /// <summary>
    /// notPlayerKiller_HP is a percentage of the target Character's HP_max, used by
    /// NOT_PLAYER_KILLER in AI.
    /// </summary>
    [Header("Not player killer")]
    [Range(0, 100)]
    public float notPlayerKiller_HP = 15f;
    

    /// <summary>
    /// Owner while the creature acts as a pet. Walk follows it, FixedUpdateTick teleports to it
    /// when farther than 15 units, and controlTime requires it to be set or passed as the wizard.
    /// </summary>
    public Transform followTarget = null;
    /// <summary>
    /// True from Control until ControllOff; ControllOff only does something while this is set, so a
    /// second call is harmless.
    /// </summary>
    bool friendly;
    /// <summary>
    /// When true, area fire and the death explosion hit creatures of every faction, not just
    /// enemies.
    /// </summary>
    public bool explorateAll = true;
    /// <summary>
    /// Radius of the AreaFireCoroutine damage circle.
    /// </summary>
    public float explorateRange = 3f;

    /// <summary>
    /// Child range trigger whose targetsList is the candidate pool for UpdateTarget;
    /// FixedUpdateTick does nothing past movement syncing while it is null.
    /// </summary>
    public RangeTrigger trigger;
    int targetIndex = 0;
    
    protected WorldGrid WG;
    private List<Vector2> Path = new List<Vector2>();
    Vector3 oldPos;
    int pathIndex;
    Vector2 oldTargetPos;
    /// <summary>
    /// Beam line found on CA_effectGO in OnEnable; FixedUpdateTick moves its two points while a
    /// continuous attack runs.
    /// </summary>
    LineRenderer LR;



    


    [Header("Return home (Guardian)")]
    Vector2 startPosition;
    /// <summary>
    /// Pose recorded in OnEnable that RETURN_HOME walks and turns back to.
    /// </summary>
    Quaternion startRotation;
    /// <summary>
    /// Compared with the squared distance from home, so 1 allows 1 unit and 4 allows 2 units before
    /// walking back.
    /// </summary>
    public float startPosDistance = 1f;

    public bool isSummoned;
    


    /// <summary>
    /// Keeps battle tactics on for normal-priority undead Mobs, which OnEnable otherwise switches
    /// off.
    /// </summary>
    public bool forcedBattleTactics = false;
    bool battleTactics = true;
    /// <summary>
    /// Lets SetAutoAdd register only after OnEnable has run its own setup and base.OnEnable.
    /// </summary>
    private bool onEnableFinished = false;
    /// <summary>
    /// Gates the Debug.Log tracing in FixedUpdateTick.
    /// </summary>
    bool selectedForDebug = false;
    float nextTargetOverlap;
    
    /// <summary>
    /// Once set, every FixedUpdateTick hands control to EscapeFromFloor until the stairs are
    /// reached or found missing.
    /// </summary>
    public bool escapeFromFloor = false;
    float nextObstacleCheck; 
    float triggerSwitchTimer;
    /// <summary>
    /// Lets a creature with no target keep wandering through Walk while RA_timer runs, even when no
    /// player is within the 45 squared-unit range.
    /// </summary>
    bool walkAnyway;
    /// <summary>
    /// Coin a GOLD_COLLECT pet is walking to; found by the batched search in Walk.
    /// </summary>
    Transform secondTarget;
    /// <summary>
    /// Next time the coin search may run one more batch.
    /// </summary>
    float checkNext;
    /// <summary>
    /// Index of the next batch of 10 coins to scan; once batch times 10 passes the coin count, the
    /// scan is finished.
    /// </summary>
    int multiplyCheckIndex;
    /// <summary>
    /// Index of the nearest acceptable coin found so far in the current scan, -1 when none.
    /// </summary>
    int tempCheckIndex;
    /// <summary>
    /// Squared distance from the owner to the best coin so far; reset to 9999 when a new scan
    /// starts.
    /// </summary>
    float minCheckDistance;
    
    
    [Header("Debug")]
    public bool petsDebug;
    float debugOldTime;
    float moveNext;
    Vector2 startPath;
    Vector2 endPath;
    /// <summary>
    /// Throttles ObstacleDestroyed, which pushes this 0.3 s ahead each time it runs.
    /// </summary>
    protected float obstDestTimer;
    
    /// <summary>
    /// Time after which a raised shield may be lowered.
    /// </summary>
    float shieldDownNext;
    
    /// <summary>
    /// Time before which the shield may not be raised again.
    /// </summary>
    public float shieldCD;

    /// <summary>
    /// Cached stairs used by EscapeFromFloor.
    /// </summary>
    Transform stairs;

    /// <summary>
    /// AI sets oncePerUpdateAI to false when it finishes, and FixedUpdateTick resets both flags
    /// each tick, so AI runs at most once per tick.
    /// </summary>
    protected bool oncePerUpdateMove = true;
    protected bool oncePerUpdateAI = true;

    [Header("Continus Attack")]
    public float CA_timeOffset = 0.2f;
    /// <summary>
    /// When false, the beam only applies CA_Debuffs and does no damage.
    /// </summary>
    public bool CA_setDamage = true;
    /// <summary>
    /// Beam reach along the facing; a start needs the squared target distance under twice this, so
    /// 1 means about 1.41 units.
    /// </summary>
    public float CA_distance = 1f;
    public List<Debuff> CA_Debuffs;
    public GameObject CA_effectGO;
    public GameObject CA_effectGO_End;
    /// <summary>
    /// 0 makes the beam a raycast along the facing; any other value hits a circle of this radius
    /// centered CA_distance ahead.
    /// </summary>
    public float CA_range;
    public bool continusAttack;
    /// <summary>
    /// Rotation speed saved before the beam or dash changes speed_rotate, restored when they end.
    /// </summary>
    float rotateSpeedOld;
    /// <summary>
    /// Running beam coroutine; set in OnEnable so StopCoroutine(CA) always has a reference.
    /// </summary>
    IEnumerator CA;
    /// <summary>
    /// Animation speed to restore after the dash or area fire.
    /// </summary>
    float defaultAnimSpeed;
    public bool fireEffect;

    [Header("Run attack")]
    public float RA_distance = 10f;
    /// <summary>
    /// Timestamp, despite its name: a normal sprint may start only after it, and ending a sprint
    /// sets it 6 s ahead.
    /// </summary>
    public float RA_mainCD = 10f;
    public float RA_collisionDamage = 5f;
    public float RA_collisionCrit = 10f;
    /// <summary>
    /// Longest duration of a run-attack dash in seconds.
    /// </summary>
    public float RA_maxTime = 6f;
    public Debuff RA_stanOnWallRun;
    public AudioClip RA_OnWallSFX;
    /// <summary>
    /// Shared deadline: the dash stops after it, and with no target FixedUpdateTick reuses it to
    /// time walkAnyway windows.
    /// </summary>
    float RA_timer;
    /// <summary>
    /// While true, FixedUpdateTick only pushes the creature forward and AIPath movement is off.
    /// </summary>
    bool runAttack;
    IEnumerator RA;

    /// <summary>
    /// Next time MoveTo may try a teleport for TELEPORTER creatures.
    /// </summary>
    float teleportCooldown;
    Transform particle;
    /// <summary>
    /// Faction held before Control; ControllOff restores it, and SPAWN_SELF_ON_DIE copies get it
    /// back when spawned from a pet.
    /// </summary>
    c.Factions oldFaction;
    IEnumerator control_IE;
    
    private void OnEnable()
    {
        // The trigger is looked up on every enable, so FixedUpdateTick stays inactive if no
        // RangeTrigger child exists.
        trigger = GetComponentInChildren<RangeTrigger>();
        _ai = GetComponent<AIPath>();

        // Bosses and NPCs keep their inspector AIPath settings. For others, the stop distance is
        // collider radius plus attackDistance scaled by localScale.x; radius 0.3, attackDistance
        // 0.5 and scale 2 give 1.6, and slowdown begins at 1.6 times that, 2.56.
        if (_ai && !(this is BossAI) && !(GetComponent<Creature>() is NPC))
        {
            if (GetComponent<CircleCollider2D>())
            {
                _ai.endReachedDistance = (GetComponent<CircleCollider2D>().radius + GetComponent<Creature>().attackDistance) * transform.localScale.x;
                _ai.radius = GetComponent<CircleCollider2D>().radius * transform.localScale.x;
            }
            
            _ai.slowdownDistance = _ai.endReachedDistance * 1.6f;
            // Scales rotationSpeed by staing as it is at enable time, so a staing of 0 then gives
            // rotationSpeed 0.
            _ai.rotationSpeed = speed_rotate * 95 * staing;
        }
        if (GameManager.Instance)
        {
            WG = GameManager.Instance.GetComponent<WorldGrid>();
        }
        // Baselines for the dash, beam and area fire to restore later.
        defaultAnimSpeed = animSpeed;
        rotateSpeedOld = speed_rotate;
        // Creates a beam enumerator up front so UseContinusAttack can pass CA to StopCoroutine
        // before any beam has started.
        CA = ContinusAttackCoroutine();
        RA_timer = Time.time + RA_maxTime;

        // Home pose is taken from wherever the object is on each enable, not only the first.
        startPosition = transform.position;
        startRotation = transform.rotation;

        // The effect object ends up inactive whatever its starting state; only its LineRenderer
        // reference is kept.
        if (CA_effectGO)
        {
            CA_effectGO.SetActive(true);
            if (CA_effectGO.GetComponent<LineRenderer>())
            {
                LR = CA_effectGO.GetComponent<LineRenderer>();
            }
            CA_effectGO.SetActive(false);
        }
        // _creature and controlled are read below, after base.OnEnable has run.
        base.OnEnable();

        // The Contains check keeps repeated enables from adding this AI twice.
        if (autoAddToGM && controlled && GameManager.Instance && !GameManager.Instance.mobsAI.Contains(this))
        {
            GameManager.Instance.mobsAI.Add(this);
            // Mobs without uncheckInGM count toward mobsCount and go to mobsGo; everything else
            // goes to mobsGoAlt.
            if (_creature is Mob && !((Mob)_creature).uncheckInGM)
            {
                GameManager.Instance.mobsGo.Add(gameObject);
                GameManager.Instance.mobsCount++;
            }
            else
            {
                GameManager.Instance.mobsGoAlt.Add(gameObject);
            }
        }
        // Normal-priority undead skip the battle-tactics retreat in MoveMain unless
        // forcedBattleTactics is set.
        if (_creature is Mob && ((Mob)_creature).mobClass == Mob.MobClassess.undead && ((Mob)_creature).mobPriority == Mob.MobPriority.normal && !forcedBattleTactics)
        {
            battleTactics = false;
        }
        // Creatures with no move speed neither turn by AIPath nor by physics; AI turns them
        // through Rotate instead.
        if (speed_move == 0 && _ai)
        {
            _ai.enableRotation = false;
            rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
        }

        if (additional_behaviorsList.Contains(ADDITIONAL_BEHAVIORS.GOLD_COLLECT))
        {
            transform.tag = "ItemsColllect";
        }

        if (additional_behaviorsList.Contains(ADDITIONAL_BEHAVIORS.POIS_RESIST))
        {
            // POIS_RESIST raises poison and petrification caps to fixed values, overriding
            // whatever the creature had.
            _creature.PoisonMax = 250;
            _creature.PertificationMax = 150f;
        }

        onEnableFinished = true;
    }
    
    void Start()
    {
        // Turning the enabled agent off and on and then passing a null path leaves it at start
        // with no path.
        if (_ai && _ai.enabled)
        {
            _ai.enabled = false;
            _ai.enabled = true;
            _ai.SetPath(null);
        }
    }

    /// <summary>
    /// Same registration as in OnEnable, applied when the flag is turned on later. Setting it false
    /// only clears the flag and removes nothing from the GameManager lists.
    /// </summary>
    public void SetAutoAdd(bool autoAdd)
    {
        autoAddToGM = autoAdd;
        if (onEnableFinished && autoAddToGM && GameManager.Instance && !GameManager.Instance.mobsAI.Contains(this))
        {
            GameManager.Instance.mobsAI.Add(this);
            if (_creature is Mob && !((Mob)_creature).uncheckInGM)
            {
                GameManager.Instance.mobsGo.Add(gameObject);
                GameManager.Instance.mobsCount++;
                return;
            }
            GameManager.Instance.mobsGoAlt.Add(gameObject);
        }
    }
    
    
    /// <summary>
    /// Picks up the world grid from GameManager.WG when it exists, otherwise keeps the reference
    /// found in OnEnable.
    /// </summary>
    public void  InitPetAfterLoad()
    {
        if (GameManager.Instance.WG)
        {
            WG = GameManager.Instance.WG;
        }
    }
    
    /// <summary>
    /// Ticks only the active spawned helpers in spawnList; each must carry an AIController. Nothing
    /// else happens here for this creature.
    /// </summary>
    public void UpdateTick()
    {
        if (!controlled)
        {
            return;
        }

        if (spawnList.Count > 0)
        {
            for (int i = 0; i < spawnList.Count; i++)
            {
                if (spawnList[i] != null && spawnList[i].activeInHierarchy)
                {
                    spawnList[i].GetComponent<AIController>().UpdateTick();
                }
            }
        }
    }
    
    /// <summary>
    /// Main per-tick step. Order matters: agent syncing first, then early exits for uncontrolled
    /// creatures, the dash and escape, then target distance, movement and finally AI when the
    /// target is unobstructed.
    /// </summary>
    public void FixedUpdateTick()
    {
        base.FixedUpdateTick();
        
        if (selectedForDebug)
        {
            Debug.Log(""+"FixedUpdateTick 0 ["+gameObject.name+"]");
        }
        
        if (selectedForDebug)
        {
            Debug.Log(""+"FixedUpdateTick 1 ["+gameObject.name+"] controlled : " + controlled.ToString() +", trigger: "+ (trigger!=null).ToString()+", GM.Instance: "+ (GameManager.Instance != null).ToString());
        }
        
        // canMove from the base class decides AIPath movement, and a running dash turns it off
        // too.
        if (_ai)
        {
            _ai.canMove = canMove && !runAttack;
            if (!controlled && _ai)
            {
                _ai.enableRotation = false;
                rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
            }
            // Setting an infinite destination is the signal UpdateAnimator reads as no
            // destination, so the Move flag stays off.
            if (!canMove)
            {
                anim.SetBool("Move", false);
                _ai.destination = Vector3.positiveInfinity;
            }
            
        }

        // Uncontrolled creatures, a missing trigger or no GameManager stop here after the agent
        // sync, so they run no AI and no animator update.
        if (!controlled || trigger == null || !GameManager.Instance)
        {
            return;
        }
        
        // The dash moves straight along the facing each tick at speed_mod, set to 7 by
        // RunAttackCoroutine, and skips all AI.
        if (runAttack)
        {
            Move(myTransform.right.normalized * speed_mod);
            return;
        }
        
        // Reset once per tick so AI can run once this tick.
        oncePerUpdateMove = true;
        oncePerUpdateAI = true;
        
        // ESCAPE_APPROACHING starts fleeing as soon as any target has been seen. ESCAPE_HEALTH
        // starts it below a quarter of HP_max, for example under 10 HP out of 40. Speed is doubled
        // for the escape.
        if (!escapeFromFloor && ((firstTarget && behaviorsList.Contains(BEHAVIORS.ESCAPE_APPROACHING)) || (behaviorsList.Contains(BEHAVIORS.ESCAPE_HEALTH) && _creature.HP_cur < _creature.HP_max * 0.25f)))
        {
            escapeFromFloor = true;
            speed_mod = 2;
        }
        if (escapeFromFloor)
        {
            EscapeFromFloor();
            return;
        }
        
        if (selectedForDebug)
        {
            Debug.Log(""+"FixedUpdateTick 2 ["+gameObject.name+"] _target : " + _target);
        }
        
        if (selectedForDebug)
        {
            Debug.Log(""+"FixedUpdateTick 3 ["+gameObject.name+"] Player_Nearest : " + GameManager.Instance.Player_Nearest(myTransform.position));
        }
        
        // Squared distance to the current target, else to the nearest player, else 50. With
        // neither, 50 is above the 45 walk threshold, so wandering then happens only during a
        // walkAnyway window.
        float distance = (_target) ? (_target.position - myTransform.position).sqrMagnitude : GameManager.Instance.Player_Nearest(myTransform.position) ?  (GameManager.Instance.Player_Nearest(myTransform.position).transform.position - myTransform.position).sqrMagnitude : 50;
        
        // A pet more than 15 units from the owner (225 squared) jumps to the owner when
        // petsCanTeleport allows, and looks for targets either way.
        if (distance > 15*15 && followTarget)
        {
            if (GameManager.Instance.petsCanTeleport)
            {
                transform.position = followTarget.position;
            }
            UpdateTarget();
        }
        // Pets measure to their own target, not to the nearest player.
        if (followTarget && HasTarget())
        {
            distance = (_target.position - myTransform.position).sqrMagnitude;
        }

        // While the GetDamage animation plays, its speed follows stunningMod; otherwise it is put
        // back to animSpeed.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("GetDamage"))
        {
            anim.speed = _creature.stunningMod;
        }
        else if(anim.speed != animSpeed)
        {
            anim.speed = animSpeed;
        }

        if (!HasTarget())
        {
            if (selectedForDebug)
            {
                Debug.Log(""+"FixedUpdateTick 3 ["+gameObject.name+"] HasTarget - NO");
            }
            if (speed_move > 0)
            {
                // Before any target has been seen, non-Human creatures wander at 0.65 speed.
                if (!firstTarget && speed_mod > 0.5f && _creature.faction != c.Factions.Human)
                {
                    speed_mod = 0.65f;
                }
                // Walks while a player is within about 6.7 units (45 squared) or during a
                // walkAnyway window.
                if (distance < 45 || (walkAnyway && Time.time < RA_timer))
                {
                    Walk(distance);
                }
                else if(Time.time > RA_timer)
                {
                    // When RA_timer has passed, a walkAnyway window of 5 to 10 seconds starts,
                    // reusing RA_timer as its end time.
                    if (Random.value < 1f)
                    {
                        walkAnyway = true;
                        RA_timer = Time.time + Random.Range(5f,10f);
                    }
                    else
                    {
                        RA_timer = Time.time + Random.Range(1.5f,3f);
                    }
                }
                else
                {
                    // Closes the walkAnyway window when neither walking condition holds and
                    // RA_timer has not passed.
                    walkAnyway = false;
                }
                
            }
            else
            {
                // Stationary creatures with no target only look for one.
                UpdateTarget();
            }
        }
        else
        {
            
            if (selectedForDebug)
            {
                Debug.Log(""+"FixedUpdateTick 4 ["+gameObject.name+"] speed_move: " + speed_move);
            }
            if (speed_move > 0)
            {
                // Chases when the creature is a melee type, the target is farther than 2 units (4
                // squared), or the way is blocked; ranged creatures closer than that kite or turn
                // instead.
                if (behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE) || behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN) || behaviorsList.Contains(BEHAVIORS.STRENGTH_ATTACK) || distance > 4 || ObstacleToTarget(_target.position))
                {
                    
                    // Sprint start needs no sprint running, a target beyond about 2.24 units, more
                    // than 3 stamina, RA_mainCD passed and no RUN_ATTACK flag; each start costs
                    // 0.25 stamina.
                    if (!run && distance > 5 && _creature.ST_cur > 3f && Time.time > RA_mainCD && !behaviorsList.Contains(BEHAVIORS.RUN_ATTACK))
                    {
                        // CUSTOM_RUN clears any old trail with a staggered delay of i/20 s, so 16
                        // entries finish within 0.75 s. It then makes the creature immortal, hides
                        // its sprite, moves it to the MonNoBody layer and sets speed 20.
                        if (behaviorsList.Contains(BEHAVIORS.CUSTOM_RUN))
                        {
                            if (customRunList != null && customRunList.Count > 0)
                            {
                                for (int i = customRunList.Count - 1; i >= 0 ; i--)
                                {
                                    if (customRunList[i] != null)
                                    {
                                        Destroy(customRunList[i], i / 20f);
                                    }
                                }
                            }
                            customRunList = new List<GameObject>();
                            customRunList.Clear();
                            _creature.Immortal = true;
                            _creature.heroSprite?.gameObject.SetActive(false);
                            speed_mod = 20;
                            gameObject.layer = LayerMask.NameToLayer("MonNoBody");
                            Destroy(Instantiate(rollParticles, transform.position, Quaternion.identity), 1f);
                        }
                        else
                        {
                            speed_mod = 1.85f;
                        }

                        animSpeed = 1.2f;
                        _creature.ST_cur-=0.25f;
                        run = true;
                    }
                    else if ((run && distance < 1*1) || !HasTarget())
                    {
                        // Sprint ends within 1 unit of the target, or when no target is left.
                        // CUSTOM_RUN clears its trail the same staggered way, drops immortality,
                        // shows the sprite again and returns to the Mobs layer.
                        if (behaviorsList.Contains(BEHAVIORS.CUSTOM_RUN))
                        {
                            if (customRunList.Count > 0)
                            {
                                for (int i = customRunList.Count - 1; i >= 0 ; i--)
                                {
                                    if (customRunList[i] != null)
                                    {
                                        Destroy(customRunList[i], i / 20f);
                                    }
                                }
                            }
                            customRunList.Clear();
                            _creature.Immortal = false;
                            _creature.heroSprite?.gameObject.SetActive(true);
                            gameObject.layer = LayerMask.NameToLayer("Mobs");
                            Destroy(Instantiate(rollParticles, transform.position, Quaternion.identity), 1f);
                        }

                        // Speed and animation reset on every pass through this branch, but the 6 s
                        // sprint cooldown is set only when a sprint was actually running.
                        speed_mod = 1f;
                        animSpeed = 1f;
                        if (run)
                        {
                            RA_mainCD = Time.time + 6;
                        }

                        run = false;
                    }
                    
                    MoveMain((Vector2)_target.position, distance);
                }
                else if(distance <= 7 && HasTarget() && nextAttack > Time.time)
                {
                    
                    // Ranged kiting within about 2.65 units while the attack is on cooldown: at
                    // 0.55 speed it backs off 1.5 units when closer than about 2.24, otherwise it
                    // sidesteps along its up or down axis, whichever is not blocked.
                    speed_mod = 0.55f;
                    if (distance < 5)
                    {
                        MoveTo(myTransform.position - myTransform.right*1.5f);
                    }
                    else if(!ObstacleToTarget(myTransform.position + myTransform.up*1.5f))
                    {
                        MoveMain((Vector2)myTransform.position + (Vector2)(myTransform.up*1.5f), distance, false);
                    }
                    else if(!ObstacleToTarget(myTransform.position - myTransform.up*2))
                    {
                        MoveMain((Vector2)myTransform.position - (Vector2)(myTransform.up*1.5f), distance, false);
                    }

                    // Faces the target by hand, with AIPath rotation off, whenever it is more than
                    // 15 degrees off the facing.
                    if (Vector2.Angle((Vector2) (_target.position - transform.position), myTransform.right) > 15)
                    {
                        _ai.enableRotation = false;
                        rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
                        Rotate((Vector2) (_target.position - transform.position));
                    }

                }
                else if (Vector2.Angle((Vector2) (_target.position - transform.position), myTransform.right) > 15)
                {
                    _ai.enableRotation = false;
                    rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
                        Rotate((Vector2) (_target.position - transform.position));
                }
            }
            else
            {
                // Stationary creatures only drop targets that pass beyond pursuitDistance.
                if (distance > pursuitDistance * pursuitDistance)
                {
                    _target = null;
                    return;
                }
            }

            if (_target)
            {
                if (selectedForDebug)
                {
                    Debug.Log(""+"FixedUpdateTick 4 ["+gameObject.name+"] HasTarget; ObstacleToTarget: "+ObstacleToTarget(_target.position));
                }
                // AI picks attacks only when nothing blocks the target.
                if (!ObstacleToTarget(_target.position))
                {
                    AI(distance);
                }
            }
        }

        

        // Updates the beam line each tick: it starts at the effect object and ends CA_distance
        // ahead, or at the first obstacle the ray hits.
        if (continusAttack && CA_effectGO.activeInHierarchy && LR)
        {
            LR.SetPosition(0, CA_effectGO.transform.position);
            var lastPoint = myTransform.position + myTransform.right * CA_distance;
            if (Physics2D.Raycast(transform.position, myTransform.right, CA_distance, obstaclesLayer))
            {
                lastPoint = Physics2D.Raycast(transform.position, myTransform.right, CA_distance, obstaclesLayer).point;
            }
            LR.SetPosition(1, lastPoint);
        }
        
        // Helpers in spawnList are stepped after this creature's own movement and AI.
        if (spawnList.Count > 0)
        {
            for (int i = 0; i < spawnList.Count; i++)
            {
                if (spawnList[i] != null && spawnList[i].activeInHierarchy)
                {
                    spawnList[i].GetComponent<AIController>().FixedUpdateTick();
                }
            }
        }
        
        UpdateAnimator();
    }

    /// <summary>
    /// Walks a fleeing creature to the stairs, and removes it from the floor on arrival.
    /// </summary>
    void EscapeFromFloor()
    {
        // The generator's stairs are preferred; the Stairs tag is the fallback, and the result is
        // cached.
        if (stairs == null)
        {
            if (GenerationManager.Instance.GEN.stairsOnThisFloor)
            {
                stairs = GenerationManager.Instance.GEN.stairsOnThisFloor.transform;
            }
            else
            {
                stairs = GameObject.FindGameObjectWithTag("Stairs")?.transform;
            }
        }
        // With no stairs the escape is abandoned, and both escape flags are removed so the next
        // tick does not start it again.
        if (stairs == null)
        {
            escapeFromFloor = false;
            behaviorsList.Remove(BEHAVIORS.ESCAPE_APPROACHING);
            behaviorsList.Remove(BEHAVIORS.ESCAPE_HEALTH);
            return;
        }
        float distance = (stairs.position - myTransform.position).sqrMagnitude;
        // Within about 0.71 units (0.5 squared) it counts as gone: OnDeath runs the death effects,
        // the floor count is updated and the object is destroyed.
        if (distance < 0.5f)
        {
            OnDeath();
            GameManager.Instance.CheckMobsOnFloor(gameObject, true, true);
            Destroy(gameObject);
        }
        else
        {
            MoveMain(stairs.transform.position, distance);
        }
        UpdateAnimator();
    }
    /// <summary>
    /// Movement with no target. A pet follows its owner or collects coins; other creatures return
    /// home or wander. Any target found on the way ends the call.
    /// </summary>
    public void Walk(float distance = 10)
    {
        // Searches for targets only when the player distance is under 45 squared, about 6.7 units.
        if (distance < 45)
        {
            UpdateTarget();
        }
        // With a target found, the chase starts on the next FixedUpdateTick.
        if (_target != null)
        {
            return;
        }
        
        if (followTarget != null)
        {
            if (additional_behaviorsList.Contains(ADDITIONAL_BEHAVIORS.GOLD_COLLECT))
            {
                // The coin search covers at most 10 coins per call, one call every 0.1 s, to
                // spread the cost. With 25 coins, batches 0–9, 10–19 and 20–24 run; then 30 is
                // greater than 25, so the best coin is taken and the search pauses 0.25 s.
                if (secondTarget == null || !secondTarget.gameObject.activeInHierarchy)
                {
                    

                    _ai.whenCloseToDestination = CloseToDestinationMode.Stop;
                    if (Time.time > checkNext)
                    {
                        if (GameManager.Instance.dropCoins.Count > 0)
                        {
                            // After a finished scan a coin still present and active becomes
                            // secondTarget; otherwise every search field resets and scanning
                            // starts again from index 0.
                            if (multiplyCheckIndex * 10 > GameManager.Instance.dropCoins.Count)
                            {
                                if (tempCheckIndex == -1 || tempCheckIndex >= GameManager.Instance.dropCoins.Count ||
                                    GameManager.Instance.dropCoins.Count == 0 ||
                                    (GameManager.Instance.dropCoins[tempCheckIndex] == null || !GameManager.Instance.dropCoins[tempCheckIndex].gameObject.activeInHierarchy))
                                {
                                    secondTarget = null;
                                    minCheckDistance = 9999;
                                    multiplyCheckIndex = 0;
                                    tempCheckIndex = -1;
                                }
                                else
                                {
                                    checkNext = Time.time + 0.25f;
                                    secondTarget = GameManager.Instance.dropCoins[tempCheckIndex];
                                    tempCheckIndex = -1;
                                    return;
                                }
                            }

                            for (int i = multiplyCheckIndex * 10; i < multiplyCheckIndex*10+10; i++)
                            {
                                if (i >= GameManager.Instance.dropCoins.Count)
                                {
                                    break;
                                }
                                if (GameManager.Instance.dropCoins[i] != null && GameManager.Instance.dropCoins[i].gameObject.activeInHierarchy)
                                {
                                    float distance2 = (followTarget.position - GameManager.Instance.dropCoins[i].position).sqrMagnitude;
                                    // Coins count only within 8 units of the owner, not of this
                                    // pet, and only when ObstacleToTarget from this creature
                                    // returns false.
                                    if (distance2 < 8 * 8 && distance2 < minCheckDistance)
                                    {
                                        if (!ObstacleToTarget(GameManager.Instance.dropCoins[i].position))
                                        {
                                            minCheckDistance = distance2;
                                            tempCheckIndex = i;
                                        }
                                    }
                                }
                            }

                            checkNext = Time.time + 0.1f;
                            multiplyCheckIndex += 1;
                        } 
                    }
                    
                }

                // Chases the chosen coin to its exact point. Within about 1.41 units it keeps
                // moving at the current speed, within 10 units at normal speed, and beyond that it
                // gives up on the coin.
                if (secondTarget != null && secondTarget.gameObject.activeInHierarchy)
                {
                    _ai.whenCloseToDestination = CloseToDestinationMode.ContinueToExactDestination;

                    float distance2 = (myTransform.position - secondTarget.position).sqrMagnitude;
                    if (distance2 < 2)
                    {
                        MoveMain((Vector2)secondTarget.position, distance2);
                        return;
                    }

                    if (distance2 < 100)
                    {
                        speed_mod = 1f;
                        MoveMain((Vector2)secondTarget.position, distance2);
                        return;
                    }

                    secondTarget = null;
                    return;
                }
            }

            // Offline the owner is followed as is; in a Bolt session only while the owner is
            // alive.
            if (!BoltNetwork.IsConnected || followTarget.GetComponent<Creature>().alive)
            {
                
                // Closer than about 1.14 units (1.3 squared) the pet stops and faces the owner.
                // Beyond about 2.24 units (5 squared) runSpeed rises to 1.35, otherwise it is
                // 0.95.
                if ((transform.position - followTarget.position).sqrMagnitude > 1.3f)
                {
                    if ((transform.position - followTarget.position).sqrMagnitude > 5f)
                    {
                        runSpeed = 1.35f;
                    }
                    else
                    {
                        runSpeed = 0.95f;
                    }
                    speed_mod = 1f;
                    MoveMain((Vector2)followTarget.position, distance);
                }
                else
                {
                    rigid.velocity = Vector2.zero;
                    UpdateAnimator();
                    anim.SetBool("Move", false);
                    Rotate((Vector2) (followTarget.position - myTransform.position));
                }
                return;
            }
        }
        else
        {
            // dist and rot default to true, so without RETURN_HOME the wander branch always runs.
            // dist is true inside the home radius; rot is true when off startRotation by more than
            // 10 degrees and not an NPC at fight.
            bool dist = true;
            bool rot = true;
            float _distance = 0;
            if (behaviorsList.Contains(BEHAVIORS.RETURN_HOME))
            {
                _distance = ((Vector2)transform.position - startPosition).sqrMagnitude;
                dist = _distance < startPosDistance;
                rot = Quaternion.Angle(transform.rotation, startRotation) > 10f && !(_creature is NPC && ((NPC)_creature).atFight);
            }

            if (behaviorsList.Contains(BEHAVIORS.RETURN_HOME) && (!dist || !rot))
            {
                // Outside the home radius it paths back; otherwise this branch lerps the rotation
                // toward startRotation by speed_rotate.
                if (!dist)
                {
                    MoveMain(startPosition, _distance);
                }
                else
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, startRotation, speed_rotate);
                }
            }
            else
            {
                // A WALKABLE creature with no wander point has a 12% chance per call to pick one,
                // at integer offsets from -4 to 3 on each axis. Three candidates are tested
                // against ObstacleToTarget and NotMovementZone; if none passes, targetPos goes
                // back to zero.
                if (behaviorsList.Contains(BEHAVIORS.WALKABLE) && targetPos == Vector2.zero && Random.value < 0.12f)
                {
                    int count = 0;
                    do
                    {
                        targetPos = (Vector2) transform.position + new Vector2(Random.Range(-4, 4), Random.Range(-4, 4));
                        count++;
                        if (count > 3)
                        {
                            targetPos = Vector2.zero;
                            break;
                        }
                    } while (ObstacleToTarget(targetPos) || Physics2D.OverlapPoint(targetPos, NotMovementZone));
                    if (_ai)
                    {
                        _ai.enableRotation = false;
                    }
                }

                if (targetPos != Vector2.zero)
                {
                    MoveTo(targetPos);
                    Rotate(targetPos - (Vector2) transform.position);
                    // The wander point is cleared within about 0.32 units (0.1 squared), so a new
                    // one can be rolled.
                    if (((Vector2) transform.position - targetPos).sqrMagnitude < 0.1f)
                    {
                        targetPos = Vector2.zero;
                    }
                }

                UpdateTarget();
            }
        }
    }
    

    /// <summary>
    /// Shared path toward a point, used for chasing, following, fleeing and returning home.
    /// distance is the squared distance the caller measured, and rotateMe lets the kiting code move
    /// without turning.
    /// </summary>
    public void MoveMain(Vector2 target, float distance, bool rotateMe = true)
    {
        if (_creature == null)
        {
            return;
        }
        
        // NO_BODY and TELEPORTER go straight to MoveTo with rotation frozen and graph constraint
        // off while the squared distance exceeds sqrt(attackDistance + 0.4 * attackRange). With
        // attackDistance 1 and attackRange 2.5 that limit is about 1.41.
        if ((behaviorsList.Contains(BEHAVIORS.NO_BODY) || behaviorsList.Contains(BEHAVIORS.TELEPORTER)) && distance > Mathf.Sqrt(_creature.attackDistance + _creature.attackRange*0.4f))
        {
            if (_ai)
            {
                _ai.constrainInsideGraph = false;
                _ai.enableRotation = false;
                rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
            }
            MoveTo(target);
            if (rotateMe)
            {
                Rotate(target - (Vector2)myTransform.position);
            }
            return;
        }

        
        
        // Stuck check: moved less than about 0.022 units since the last MoveMain while not slowed,
        // a melee creature, and a visible Container just ahead, so it attacks the container with
        // index 0.
        if ((oldPos - myTransform.position).sqrMagnitude < 0.0005f && !behaviorsList.Contains(BEHAVIORS.NO_BODY) && speed_modSlowly > 0.5f && staing > 0 && Time.time > obstDestTimer && behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) && ObstacleDestroyed())
        {
            Attack(0);
        }
        
        if (_ai)
        {
            // Physics rotation is freed only while AIPath steers rotation; that needs rotateMe, no
            // dash, staing above 0, and either a follow or coin target, more than about 1.41 units
            // to go, or a blocked way.
            _ai.enableRotation = rotateMe && !runAttack && staing > 0 && (followTarget != null || secondTarget != null || (distance > 2 || ObstacleToTarget(target)));
            rigid.constraints = _ai.enableRotation ? RigidbodyConstraints2D.None : RigidbodyConstraints2D.FreezeRotation;
        }

        float angle = Vector2.Angle(target - (Vector2) myTransform.position, myTransform.right);
        // During a CUSTOM_RUN sprint a trail object is dropped each time the creature is more than
        // about 0.45 units from the last one, and the oldest is destroyed once 16 exist.
        if (run && behaviorsList.Contains(BEHAVIORS.CUSTOM_RUN))
        {
            if (customRunList.Count > 15)
            {
                Destroy(customRunList[0].gameObject);
                customRunList.RemoveAt(0);
            }

            if (customRunList.Count == 0 ||
                (myTransform.position - customRunList[customRunList.Count - 1].transform.position).sqrMagnitude > 0.2f)
            {
                customRunList.Add(Instantiate(customRunGo, transform.position, Quaternion.identity));
                customRunTimer = Time.time;
            }

            MoveTo(target);
            return;
        }
        else if (battleTactics || forcedBattleTactics)
        {
            // Battle tactics apply only within about 2.24 units while AIPath is not rotating. If
            // facing more than 40 degrees away, or on attack cooldown with a 25% roll, it steps
            // back with speed_modSlowly 0.6, 0.8 or 1 by angle band. Angles of exactly 65 or 85,
            // or 4 and below, keep the previous value.
            if (_ai && !_ai.enableRotation && distance < 5)
            {
                if (angle > 40 || (Time.time < nextAttack && Random.value < 0.25f))
                {
                    if (angle > 4 && angle < 65)
                    {
                        speed_modSlowly = 0.6f;
                    }
                    else if (angle > 65 && angle < 85)
                    {
                        speed_modSlowly = 0.8f;
                    }
                    else if (angle > 85)
                    {
                        speed_modSlowly = 1f;
                    }

                    // Target mirrored through this creature: at (0,0) with target (2,1) it walks
                    // toward (-2,-1).
                    MoveTo((Vector2)myTransform.position - (Vector2)((Vector2)target - (Vector2)myTransform.position));
                }
                else
                {
                    speed_modSlowly = 1f;
                    MoveTo(target);
                }
            }
            else
            {
                speed_modSlowly = 1f;
                MoveTo(target);
            }
        }
        else
        {
            speed_modSlowly = 1f;
            MoveTo(target);
        }

        // Early returns above leave oldPos unchanged, so the stuck check compares against the last
        // call that reached this line.
        oldPos = myTransform.position;
    }

    /// <summary>
    /// Compares after rounding each axis to the nearest integer, so (0.4, 1.6) equals (0, 2).
    /// Mathf.RoundToInt sends .5 to the even neighbour, so 0.5 rounds to 0 and 1.5 to 2.
    /// </summary>
    bool VectorsEquals(Vector2 a, Vector2 b)
    {
        return Mathf.RoundToInt(a.x) == Mathf.RoundToInt(b.x) && Mathf.RoundToInt(a.y) == Mathf.RoundToInt(b.y);
    }

    /// <summary>
    /// Returns true when a non-hidden Container sits in a 0.15-radius circle half a unit ahead on
    /// the targets layers. It moves the 0.3 s throttle first, so a failed check also waits.
    /// </summary>
    protected bool ObstacleDestroyed()
    {
        obstDestTimer = Time.time + 0.3f;
        var obstacles = Physics2D.OverlapCircleAll(myTransform.position + myTransform.right / 2, 0.15f, targets);
        if (obstacles.Length > 0)
        {
            foreach (var i in obstacles)
            {
                if (i.GetComponent<Container>() && !i.GetComponent<Container>().hide)
                {
                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Attack selection against an unobstructed target; runs at most once per FixedUpdateTick.
    /// Later steps re-check HasTarget and staing, because each earlier step may drop the target or
    /// freeze the creature.
    /// </summary>
    void AI(float distance)
    {
        if (!oncePerUpdateAI)
        {
            return;
        }
        
        // Pets keep the distance FixedUpdateTick measured; others measure to _target again.
        if(!followTarget)
        distance = (_target.position - myTransform.position).sqrMagnitude;
        
        // NOT_PLAYER_KILLER stops short of finishing a Character: with HP_max 100 and 15%, it
        // gives up once the target is under 20 HP, since 5 is subtracted first. It also joins the
        // Human faction and leaves any NPC fight.
        if (behaviorsList.Contains(BEHAVIORS.NOT_PLAYER_KILLER) && _target.GetComponent<Character>() && (_target.GetComponent<Character>().HP_cur - 5f < _target.GetComponent<Character>().HP_max * (notPlayerKiller_HP * 0.01)))
        {
            _creature.faction = c.Factions.Human;
            if (_creature is NPC)
            {
                ((NPC)_creature).atFight = false;
            }
            _target = null;
            anim.SetBool("stun", false);
            return;
        }
        
        // A same-faction target is cleared here; the HasTarget check below then ends the call.
        if (_target.GetComponent<Creature>().faction == _creature.faction)
        {
            _target = null;
        }

        if (distance > pursuitDistance * pursuitDistance)
        {
            _target = null;
            anim.SetBool("Move", false);
            return;
        }

        // Beyond 3 units (9 squared) it searches again, and may switch to a closer enemy.
        if (distance > 9)
        {
            UpdateTarget();
        }

        if (!HasTarget() || staing == 0 || escapeFromFloor)
        {
            return;
        }

        // Non-normal-priority Mobs add 0 to 3 to attack indices below.
        int rnd = 0;
        if (_creature is Mob && ((Mob)_creature).mobPriority != Mob.MobPriority.normal)
        {
            rnd = Random.Range(0, 4);
        }

        // Within about 3.87 units a magic caster has a 1% chance per call, once spawnNext has
        // passed, to start the WizHeal animation instead of attacking.
        if (distance < 15)
        { 
            if(behaviorsList.Contains(BEHAVIORS.USE_MAGIC_BUFF) || behaviorsList.Contains(BEHAVIORS.USE_MAGIC_DEBUFF))
            if (Time.time > spawnNext && Random.value < 0.01f)
            {
                anim.SetTrigger("WizHeal");
                spawnNext = Time.time + spawnTimeOffset;
                return;
            }
        }

        // Aiming gate: it turns toward the target when on cooldown, more than 30 degrees off, or a
        // pure ranged creature more than 5 degrees off. It then stops here when more than 20
        // degrees off or mobile, unless ATTACK_ANY_DIRECTION is set.
        float angle = Vector2.Angle((Vector2)(_target.transform.position - myTransform.position), myTransform.right);
        if (Time.time < nextAttack || angle > 30 || (angle > 5 && behaviorsList.Contains(BEHAVIORS.COMBAT_DISTANCE) && !behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE)))
        {
            Rotate((Vector2)_target.transform.position - (Vector2)myTransform.position);
            if (angle > 20 || speed_move != 0)
            {
                if (!behaviorsList.Contains(BEHAVIORS.ATTACK_ANY_DIRECTION))
                {
                    return;
                }
            }
        }
        
        // Fire breath: within about 2.83 units and 35 degrees, a 10% roll sets staing to 0 through
        // Staing, starts a 10 s skill cooldown and plays WizSpecial.
        if(additional_behaviorsList.Contains(ADDITIONAL_BEHAVIORS.FIRE_BREATH) && distance < 8 && angle < 35 && Time.time > curUseSkillTime)
        {
            if (Random.value < 0.1f)
            {
                Staing(0);
                curUseSkillTime = Time.time + 10f;
                anim.SetTrigger("WizSpecial");
                return;
            }
        }

        // Run attack: beyond RA_distance compared squared, within 10 degrees and off cooldown, a
        // 5% roll per call starts the dash.
        if (behaviorsList.Contains(BEHAVIORS.RUN_ATTACK) && distance > RA_distance && angle < 10 && Time.time > curUseSkillTime)
        {
            if (Random.value < 0.05f)
            {
                RunAttack();
                return;
            }
        }

        // Four-leg jump: between about 1.41 and 3.16 units and within 20 degrees, a 10% roll jumps
        // when both the target and the point 2 units ahead are unobstructed. It schedules
        // spawnNext.
        if (behaviorsList.Contains(BEHAVIORS.COMBAT_4LEG_JUMP) && distance > 2 && distance < 10 && angle < 20 && Time.time > curUseSkillTime)
        {
            if (Random.value < 0.1f)
            {
                if (!ObstacleToTarget(_target.position) && !ObstacleToTarget(myTransform.position + myTransform.right*2))
                {
                    anim.SetTrigger("4leg_jump");
                    spawnNext = Time.time + spawnTimeOffset;
                }
            }
        }

        // && binds before ||, so arrowsLimit only limits COMBAT_DISTANCE; MULTIARCH_HUNTER,
        // MULTIARCH and STRENGTH_DISTANCE enter regardless.
        if (behaviorsList.Contains(BEHAVIORS.COMBAT_DISTANCE) && arrowsLimit > 0 
                                                  || behaviorsList.Contains(BEHAVIORS.MULTIARCH_HUNTER) 
                                                  || behaviorsList.Contains(BEHAVIORS.MULTIARCH) 
                                                  || behaviorsList.Contains(BEHAVIORS.STRENGTH_DISTANCE))
        {
            if (!continusAttack)
            {
                // Halving the squared distance makes stationary shooters reach √2 times farther;
                // with attackDistance 1 the limit of 18 squared is about 4.24 units, or 6 units
                // for a stationary one.
                if (speed_move == 0)
                {
                    distance /= 2f;
                }

                // Out of range or blocked: no shot, and the wander point is cleared.
                if (distance > _creature.attackDistance * 18 || ObstacleToTarget(_target.position))
                {
                    targetPos = Vector2.zero;
                }
                else if (distance > 2 * _creature.attackRange ||
                         !behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE))
                {
                    // Reached when in range and unblocked, and either farther than 2 * attackRange
                    // in squared units or lacking COMBAT_MELEE, so hybrids switch to melee up
                    // close.
                    if (staing > 0)
                    {
                        // MULTIARCH: a 65% roll off cooldown sets multiArch to 3, plays the bow
                        // sound, triggers ArchStr and starts the skill cooldown.
                        if (behaviorsList.Contains(BEHAVIORS.MULTIARCH) && Random.value < 0.65f && Time.time > curUseSkillTime)
                        {
                            multiArch = 3;
                            SFXController.Instance.PlaySFX(_creature.BowSound, myTransform.position);
                            anim.SetTrigger("ArchStr");
                            curUseSkillTime = Time.time + useSkillCD;
                            return;
                        }
                        else
                        {
                            // Otherwise a single arrow is set up. Hunter attacks with 35% off
                            // cooldown, strength shots with 20%, and plain shots happen whenever
                            // nextAttack has passed; only plain shots use up arrowsLimit under
                            // COMBAT_DISTANCE_LIMIT.
                            multiArch = 1;
                            if (behaviorsList.Contains(BEHAVIORS.MULTIARCH_HUNTER) && Time.time > curUseSkillTime)
                            {
                                if (Random.value < 0.35f)
                                {
                                    Attack(31);
                                    curUseSkillTime = Time.time + useSkillCD;
                                }
                            }
                            else if (behaviorsList.Contains(BEHAVIORS.STRENGTH_DISTANCE) && Random.value < 0.2f &&
                                     Time.time > curUseSkillTime)
                            {
                                Attack(12 + rnd);
                                curUseSkillTime = Time.time + useSkillCD;
                            }
                            else if (Time.time > nextAttack)
                            {
                                Attack(9 + rnd);
                                if (behaviorsList.Contains(BEHAVIORS.COMBAT_DISTANCE_LIMIT))
                                {
                                    arrowsLimit -= 1;
                                }
                            }
                        }
                    }
                }
            }
        }

        if (!HasTarget() || staing == 0)
        {
            return;
        }

        // Each call toggles the beam: it starts when aimed and close, or stops one already
        // running.
        if (behaviorsList.Contains(BEHAVIORS.CONTINUS_FIRE_COROUTINE) && Time.time > curUseSkillTime)
        {
            UseContinusAttack(angle, distance);
        }
        
        if (!HasTarget() || staing == 0)
        {
            return;
        }

        // Area fire: within about 1.64 units, a 3% roll off cooldown with at least 5 HP, then a
        // cooldown of three times useSkillCD.
        if (behaviorsList.Contains(BEHAVIORS.FIRE_ON_DISTANCE) && !fireEffect && distance <= 2.7f && Random.value < 0.03f && Time.time > curUseSkillTime && _creature.HP_cur >= 5)
        {
            StartCoroutine(AreaFireCoroutine());
            curUseSkillTime = Time.time + useSkillCD*3;
        }
        
        if (!HasTarget() || staing == 0)
        {
            return;
        }

        if (behaviorsList.Contains(BEHAVIORS.SPAWN_AT_FIGHT))
        {
            // Helpers that died or were disabled are pruned first, so the cap of 3 counts only
            // live ones.
            UpdateSpawnedList();
            if (Random.value < 0.05f && spawnList.Count < 3 && Time.time > spawnNext)
            {
                // Helpers appear within half a unit of this creature, at a level from half of lvl.
                // They are marked uncheckInGM and kept in mobsGoAlt, so they do not count toward
                // mobsCount.
                GameObject obj = CustomPhotonNetwork.Instantiate(spawnedGo.name, myTransform.position + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)), myTransform.rotation);
                obj.GetComponent<Mob>().lvl = Mathf.CeilToInt(_creature.lvl / 2);
                obj.GetComponent<Mob>().uncheckInGM = true;
                obj.GetComponent<Mob>().Init();
                Destroy(Instantiate(_creature.bloodParticle, obj.transform.position, Quaternion.identity), 1f);
                spawnList.Add(obj);
                spawnNext = Time.time + spawnTimeOffset;
                GameManager.Instance.mobsGoAlt.Add(obj);
            }
        }
        
        if (!HasTarget() || staing == 0)
        {
            return;
        }

        if (behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE) || behaviorsList.Contains(BEHAVIORS.STRENGTH_ATTACK) || behaviorsList.Contains(BEHAVIORS.USE_SHIELD) || behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN))
        {
            // Shield users farther than 1.8 * attackDistance, compared squared, raise the shield
            // with a 10% roll once shieldCD passes, for 2.8–4.5 s. They lower it after that, with
            // a 3–6 s cooldown.
            if (distance > _creature.attackDistance * 1.8f  && behaviorsList.Contains(BEHAVIORS.USE_SHIELD))
            {
                if (behaviorsList.Contains(BEHAVIORS.USE_SHIELD) && !anim.GetBool("Block") && Time.time > shieldCD && Random.value < 0.1f)
                {
                    Block(true);
                    shieldDownNext = Time.time + Random.Range(2.8f, 4.5f);
                }
                else if (Time.time > shieldDownNext && anim.GetBool("Block"))
                {
                    Block(false);
                    shieldCD = Time.time + Random.Range(3f, 6f);
                }
            }

            // Melee reach is collider radius + attackDistance + 0.6 * attackRange, compared
            // squared. With 0.3, 0.5 and 1 that is 1.4 units, or 1.96 squared.
            float rangeMod = ((_creature.coll) ? _creature.coll.radius : GetComponent<CircleCollider2D>().radius) 
                             + _creature.attackDistance + _creature.attackRange*0.6f;
            if (distance <= rangeMod*rangeMod)
            {
                // In reach the shield comes down on a 5% roll per call, or when its raise time is
                // over.
                if (Random.value < 0.05 || (Time.time > shieldDownNext && anim.GetBool("Block")))
                {
                    Block(false);
                    shieldCD = Time.time + Random.Range(3f, 6f);
                }

                // Strength attack on a 20% roll off cooldown; otherwise pikeman or plain melee.
                // The melee indices add the priority offset rnd.
                if (behaviorsList.Contains(BEHAVIORS.STRENGTH_ATTACK) && Random.value < 0.2f && Time.time > curUseSkillTime)
                {
                    Attack(3 + rnd);
                    curUseSkillTime = Time.time + useSkillCD;
                }
                else if (behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN) &&
                         (!behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN) || Random.value < 0.5f))
                {
                    Attack(27);
                }
                else if (behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE))
                {
                    Attack(rnd);
                }
            }
        }

        // Closer than about 1.73 units at under half HP, it sets the animator flag tryExpl.
        if (distance < 3 && behaviorsList.Contains(BEHAVIORS.EXPLOSION_ON_HALF_HP) && _creature.HP_cur < _creature.HP_max * 0.5f)
        {
            anim.SetBool("tryExpl", true);
        }

        // Set only when the call reaches the end; early returns leave AI free to run again in the
        // same tick.
        oncePerUpdateAI = false;
    }

    /// <summary>
    /// Side effect: a missing, inactive or, in a Bolt session, dead target is cleared, so later
    /// reads of _target see null.
    /// </summary>
    public bool HasTarget()
    {
        bool hasTarget = _target != null && _target.gameObject.activeInHierarchy;
        if (hasTarget && BoltNetwork.IsConnected)
        {
            hasTarget &= _target.GetComponent<Creature>().alive;
        }

        if (!hasTarget)
        {
            _target = null;
        }
        
        return hasTarget;
    }

    /// <summary>
    /// Casts one spell on everything within 6 units that ObstacleToTarget does not block. With
    /// buffs it picks them half the time, or always when there are no debuffs, and returns, so one
    /// call never applies both kinds. The chosen buff goes to the same faction, including this
    /// creature if its collider is on a targets layer, and a debuff goes to other factions.
    /// </summary>
    public void MagicEvent()
    {
        if (behaviorsList.Contains(BEHAVIORS.USE_MAGIC_BUFF) && MagicBuffsList.Count > 0)
        {
            if (Random.value < 0.5f || MagicDebuffsList.Count == 0)
            {
                int index = 0;
                if (MagicBuffsList.Count > 1)
                {
                    index = Random.Range(0, MagicBuffsList.Count);
                }
                
                var colls = Physics2D.OverlapCircleAll(transform.position, 6f, targets);
                foreach(Collider2D col in colls)
                {
                    if (col.TryGetComponent(out Creature creature))
                    {
                        if (creature.faction == _creature.faction && !ObstacleToTarget(col.transform.position))
                        {
                            creature.AddEffect(MagicBuffsList[index]);    
                        }
                    }
                }
                return;
            }
        }
        if(behaviorsList.Contains(BEHAVIORS.USE_MAGIC_DEBUFF) && MagicDebuffsList.Count > 0)
        {
            int index = 0;
            if (MagicDebuffsList.Count > 1)
            {
                index = Random.Range(0, MagicDebuffsList.Count);
            }
            var colls = Physics2D.OverlapCircleAll(transform.position, 6f, targets);
            foreach(Collider2D col in colls)
            {
                if (col.TryGetComponent(out Creature creature))
                {
                    if (creature.faction != _creature.faction && !ObstacleToTarget(col.transform.position))
                    {
                        creature.AddEffect(MagicDebuffsList[index]);    
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// A toggle: a running beam is stopped and cleaned up. A new one starts only within 10 degrees
    /// and a squared distance under 2 * CA_distance.
    /// </summary>
    public void UseContinusAttack(float angle, float distance)
    {
        if (continusAttack)
        {
            StopCoroutine(CA);
            EndContinusAttack();
            return;
        }
        if (angle < 10f && distance < 2*CA_distance)
        {
            CA = ContinusAttackCoroutine();
            StartCoroutine(CA);
        }
    }
    
    /// <summary>
    /// Restores the state the beam changed, with staing fixed at 1 rather than a saved value. The
    /// next use waits 2.5 × useSkillCD × 0.6–1.2, which is 2.25–4.5 s for 1.5.
    /// </summary>
    private void EndContinusAttack()
    {
        staing = 1;
        speed_rotate = rotateSpeedOld;
        speed_mod = 1;
        continusAttack = false;
        CA_effectGO.SetActive(false);
        curUseSkillTime = Time.time + useSkillCD * 2.5f * Random.Range(0.6f, 1.2f);
    }

    /// <summary>
    /// The beam lasts useSkillCD × 0.5–1.4, written into curUseSkillTime, which is also the loop
    /// deadline. It ends early when the target is lost, or when continusAttack is cleared, in which
    /// case the caller has already run EndContinusAttack.
    /// </summary>
    IEnumerator ContinusAttackCoroutine()
    {
        continusAttack = true;
        CA_effectGO.SetActive(true);
        curUseSkillTime = Time.time + useSkillCD * Random.Range(0.5f, 1.4f);
        bool inst = false;
        while (Time.time < curUseSkillTime && _target != null)
        {
            if (!continusAttack)
            {
                yield break;
            }
            // Slow movement, slow turning and reduced staing are set again on every pass, and held
            // until EndContinusAttack restores them.
            speed_rotate = 0.75f;
            speed_mod = 0.25f;
            staing = 0.22f;
            Rotate((Vector2)_target.transform.position - (Vector2)myTransform.position);
            List<Collider2D> colliders = new List<Collider2D>();
            if (CA_range == 0)
            {
                RaycastHit2D[] collsRay2d = Physics2D.RaycastAll(transform.position, myTransform.right, CA_distance, targets);
                for (int j = 0; j < collsRay2d.Length; j++)
                {
                    colliders.Add(collsRay2d[j].collider);
                }
            }
            else
            {
                colliders = new List<Collider2D>(Physics2D.OverlapCircleAll(transform.position + myTransform.right*CA_distance, CA_range, targets));
            }
            
            if (colliders.Count > 0)
            {
                // Walks backward so RemoveAt keeps the remaining indices valid. A blocked hit is
                // removed unless it is the only one.
                for (int i = colliders.Count - 1; i >= 0; i--)
                {
                    if (!ObstacleToTarget(colliders[i].transform.position))
                    {
                        // Containers that traps can destroy take 1 damage. Creatures take
                        // Damage/12 when of another faction and 0.1 when of the same one.
                        if (CA_setDamage && colliders[i].GetComponent<Container>() &&
                            colliders[i].GetComponent<Container>().canBeDestroyedByTrap)
                        {
                            colliders[i].GetComponent<Container>().SetDamage(1);
                        }
                        else if (colliders[i].GetComponent<Creature>())
                        {
                            if (CA_setDamage)
                            {
                                colliders[i].GetComponent<Creature>().SetDamage(colliders[i].GetComponent<Creature>().faction != _creature.faction ? _creature.Damage / 12f : 0.1f);
                            }

                            // One random debuff per hit, skipped when the creature already has it.
                            // Petrification and poison use their dedicated methods; all other
                            // debuffs go through AddEffect.
                            if (CA_Debuffs.Count > 0)
                            {
                                var index = CA_Debuffs.Count == 1 ? 0 : Random.Range(0, CA_Debuffs.Count);
                                if (!colliders[i].GetComponent<Creature>().BuffsContains(CA_Debuffs[index]))
                                {
                                    if (CA_Debuffs[index].debuffType == DebuffTypes.Pertification)
                                    {
                                        colliders[i].GetComponent<Creature>().AddPetrification(CA_Debuffs[index]);
                                    }
                                    else if (CA_Debuffs[index].debuffType == DebuffTypes.Poison)
                                    {
                                        colliders[i].GetComponent<Creature>().AddPoison(CA_Debuffs[index]);
                                    }
                                    else
                                    {
                                        colliders[i].GetComponent<Creature>().AddEffect(CA_Debuffs[index]);
                                    }
                                }
                            }
                        }
                    }
                    else if(colliders.Count != 1)
                    {
                        colliders.RemoveAt(i);
                    }
                }
                
            }
            // The end effect spawns once, in the last 0.3 s of the beam, one unit along the
            // effect's right axis.
            if (!inst && curUseSkillTime - Time.time < 0.3f && CA_effectGO_End != null)
            {
                Destroy(Instantiate(CA_effectGO_End, CA_effectGO.transform.position + CA_effectGO.transform.right, CA_effectGO.transform.rotation), 5f);
                inst = true;
            }
            yield return new WaitForSeconds(CA_timeOffset);
        }

        EndContinusAttack();
    }
    
    /// <summary>
    /// Burns around the creature for up to useSkillCD seconds in 0.5 s steps, at 0.5 HP per step,
    /// so 1.5 s costs 1.5 HP. It stops early once HP reaches 4 or less, and always finishes with
    /// StopAreaFireCoroutine.
    /// </summary>
    IEnumerator AreaFireCoroutine()
    {
        float time = 0;
        childParticleFire.SetActive(true);
        speed_mod = 0.1f;
        animSpeed = 0f;
        fireEffect = true;
        while (time < useSkillCD)
        {
            rigid.velocity = Vector2.zero;
            // No layer mask: every collider in explorateRange is checked, but the creature itself
            // and demon-class Mobs take no damage.
            var players = Physics2D.OverlapCircleAll(transform.position, explorateRange);
            _creature.HP_cur -= 0.5f;
            if (_creature.HP_cur <= 4)
            {
                break;
            }
            time+=0.5f;
            foreach (var i in players)
            {
                if (i.GetComponent<Container>() && i.GetComponent<Container>().canBeDestroyedByTrap)
                {
                    i.GetComponent<Container>().SetDamage(0.25f);
                }
                else if (i.GetComponent<Creature>() && i.GetComponent<Creature>() != _creature)
                {
                    if (explorateAll || i.GetComponent<Creature>().faction != _creature.faction)
                    {
                        if (!(i.GetComponent<Mob>() && i.GetComponent<Mob>().mobClass == Mob.MobClassess.demon))
                        {
                            // Each step deals Damage/8, passing ignoreRedFur: true;
                            // trap-destroyable containers take 0.25.
                            i.GetComponent<Creature>().SetDamage(_creature.Damage / 8f, ignoreRedFur: true);
                        }
                    }
                }
            }
            
            yield return new WaitForSeconds(0.5f);
        }
        
        StopAreaFireCoroutine();
    }

    /// <summary>
    /// Stops pathing and sets runAttack, then plays WizHeal. The dash itself starts when
    /// RunAttackEvent runs.
    /// </summary>
    void RunAttack()
    {
        _ai.canMove = false;
        _ai.enableRotation = false;
        runAttack = true;
        anim.SetTrigger("WizHeal");
        curUseSkillTime = Time.time + useSkillCD * Random.Range(0.8f, 1.2f);
    }

    /// <summary>
    /// Starts the dash coroutine and keeps it in RA.
    /// </summary>
    public void RunAttackEvent()
    {
        RA = RunAttackCoroutine();
        StartCoroutine(RA);
    }

    /// <summary>
    /// Dash at speed_mod 7, pushed forward each tick by FixedUpdateTick. It ends on a wall within 1
    /// unit ahead, after RA_maxTime, or when the position did not change since the last fixed step.
    /// oldPosition starts at zero, so the first check compares against the origin.
    /// </summary>
    IEnumerator RunAttackCoroutine()
    {
        _ai.canMove = false;
        _ai.enableRotation = false;
        runAttack = true;
        defaultAnimSpeed = animSpeed;
        animSpeed = 1.3f;
        run = true;
        speed_mod = 7;
        rotateSpeedOld = speed_rotate;
        speed_rotate = 0;
        RA_timer = Time.time + RA_maxTime;
        Vector2 oldPosition = Vector2.zero;
        while (runAttack)
        {
            bool hitWall = Physics2D.Raycast(transform.position, myTransform.right, 1f, obstaclesLayer);
            if (hitWall || Time.time > RA_timer || (Vector2)transform.position == oldPosition)
            {
                // Normal ending: speed, animation speed and rotation are restored and the skill
                // cooldown is set to useSkillCD × 0.8–1.2.
                runAttack = false;
                run = false;
                speed_mod = 1;
                animSpeed = defaultAnimSpeed;
                curUseSkillTime = Time.time + useSkillCD * Random.Range(0.8f, 1.2f);
                speed_rotate = rotateSpeedOld;
                // Hitting a wall plays the wall sound, vibrates when the setting is on, shakes the
                // camera and applies RA_stanOnWallRun to this creature.
                if (hitWall)
                {
                    if (RA_OnWallSFX)
                    {
                        SFXController.Instance.PlaySFX(RA_OnWallSFX, myTransform.position);
                    }
                    if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn)
                    {
                        MMVibrationManager.Haptic(HapticTypes.Success);
                    }
                    CameraController.Instance.Shake(0.25f, 0.4f, false);
                    _creature.AddEffect(RA_stanOnWallRun);
                }
                yield break;
            }
            // speed_rotate goes back to the saved value after the first step, so the zero set
            // above only lasts until then.
            speed_rotate = rotateSpeedOld;
            UpdateAnimator();
            oldPosition = myTransform.position;
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Collision effects only during a dash. Enemy creatures take RA_collisionDamage with
    /// RA_collisionCrit and get the stun debuff. Containers take 5. A static object clears
    /// runAttack, which ends the coroutine loop.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!runAttack)
        {
            return;
        }

        if (collision.gameObject.GetComponent<Creature>() && collision.gameObject.GetComponent<Creature>().faction != _creature.faction)
        {
            CameraController.Instance.Shake(0.15f, 0.12f, false);
            if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn)
            {
                MMVibrationManager.Haptic(HapticTypes.LightImpact);
            }
            collision.gameObject.GetComponent<Creature>().SetDamage(RA_collisionDamage, RA_collisionCrit, true);
            collision.gameObject.GetComponent<Creature>().AddEffect(RA_stanOnWallRun);
        }
        else if (collision.gameObject.GetComponent<Container>())
        {
            CameraController.Instance.Shake(0.15f, 0.12f, false);
            if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn)
            {
                MMVibrationManager.Haptic(HapticTypes.LightImpact);
            }
            collision.gameObject.GetComponent<Container>().SetDamage(5f);
        }
        else if (collision.gameObject.isStatic)
        {
            CameraController.Instance.Shake(0.15f, 0.2f, false);
            if (SettingsManager.Instance && SettingsManager.Instance.main_vibration.isOn)
            {
                MMVibrationManager.Haptic(HapticTypes.MediumImpact);
            }
            runAttack = false;
        }
    }

    /// <summary>
    /// Undoes AreaFireCoroutine's speed, animation and particle changes.
    /// </summary>
    public void StopAreaFireCoroutine()
    {
        fireEffect = false;
        speed_mod = 1;
        animSpeed = defaultAnimSpeed;
        childParticleFire.SetActive(false);
    }

    /// <summary>
    /// Drops destroyed or inactive helpers, walking backward so removal keeps indices valid.
    /// </summary>
    void UpdateSpawnedList()
    {
        if (spawnList.Count > 0)
        {
            for (int i = spawnList.Count-1; i >= 0; i--)
            {
                if (spawnList[i] == null || !spawnList[i].activeInHierarchy)
                {
                    spawnList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Final movement step. TELEPORTER creatures may jump first; otherwise AIPath gets a speed and
    /// destination, or, without an agent, the creature moves straight at the point.
    /// </summary>
    protected void MoveTo(Vector2 targetPosition)
    {
        if (behaviorsList.Contains(BEHAVIORS.TELEPORTER))
        {
            // A teleport is tried when its cooldown is over or the way is blocked. The landing
            // point is the target moved by up to 1.3 on each axis; if that is blocked, it retries
            // after 0.5 s. A successful jump shows particles at both ends and waits 3.5 s.
            if (Time.time > teleportCooldown || ObstacleToTarget(targetPosition))
            {
                Vector2 newPos = targetPosition;
                newPos.x += Random.Range(-1.3f, 1.3f);
                newPos.y += Random.Range(-1.3f, 1.3f);
            
                if (ObstacleToTarget(newPos))
                {
                    teleportCooldown = Time.time + 0.5f;
                }
                else
                {
                    Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 1);
                    myTransform.position = newPos;
                    Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 1);
                    teleportCooldown = Time.time + 3.5f;
                    return;
                } 
            }
        }
        if (_ai && _ai.enabled)
        {
            // AIPath speed is the product of every modifier times 0.4, so speed_move 5 with all
            // modifiers at 1 gives 2.
            _ai.maxSpeed = speed_move * speed_mod* speed_modSlowly * speed_modFloor * 0.4f * staing;
            _ai.destination = targetPosition;
            if (_ai.velocity.sqrMagnitude > 0.1f)
            {
                MovementEffects();
            }
        }
        else
        {
            Move((targetPosition - (Vector2)myTransform.position).normalized * speed_mod);
        }
    }

    /// <summary>
    /// Picks the closest enemy in the trigger's list within agrRange that has lockAsTarget, pruning
    /// dead entries on the way. When none qualifies, the existing _target is kept and then
    /// re-validated below.
    /// </summary>
    void UpdateTarget()
    {
        if (trigger==null || trigger.targetsList == null || !trigger.isActiveAndEnabled || trigger.targetsList.Count == 0)
        {
            return;
        }
        
        float distance = agrRange * agrRange;
        for (int i = trigger.targetsList.Count - 1; i >= 0; i--)
        {
            if (trigger.targetsList[i] == null || !trigger.targetsList[i].gameObject.activeInHierarchy)
            {
                trigger.targetsList.RemoveAt(i);
                continue;
            }

            if (trigger.targetsList.Count == 0)
            {
                return;
            }

            if (trigger.targetsList[i].faction != _creature.faction)
            {
                if ((myTransform.position - trigger.targetsList[i].ctrl.myTransform.position).sqrMagnitude < distance)
                {
                    if (trigger.targetsList[i].lockAsTarget)
                    {
                        // The search radius shrinks to each accepted candidate's distance, so the
                        // last one kept is the nearest.
                        distance = (myTransform.position - trigger.targetsList[i].ctrl.myTransform.position).sqrMagnitude;
                        _target = trigger.targetsList[i].ctrl.myTransform;
                    }
                }
            }
        }

        if (_target != null)
        {
            // A stealthed, same-faction or blocked pick is rejected, leaving no target at all.
            if (_target.GetComponent<Controller>().stealth || _target.GetComponent<Creature>().faction == _creature.faction || ObstacleToTarget(_target.position))
            {
                _target = null;
                return;
            }
            // A valid target ends wandering. The first one ever also resets speed_mod from the
            // slow pre-combat value.
            targetPos = Vector2.zero;
            
            if (!firstTarget)
            {
                firstTarget = true;
                speed_mod = 1;
            }
        }
    }

    protected void UpdateAnimator()
    {
        if (_ai)
        {
            // Move is on only while the agent has a path, a finite destination and has not
            // arrived, so the infinite destination from FixedUpdateTick turns it off.
            anim.SetBool("Move", _ai.hasPath && _ai.destination.x != Mathf.Infinity && !_ai.reachedDestination);   
        }
        else
        {
            // Without AIPath, Move turns on once squared speed reaches 0.001, about 0.032 units
            // per second.
            anim.SetBool("Move", (int)(rigid.velocity.sqrMagnitude * 1000) > 0);
        }
    }

    
    /// <summary>
    /// Turns the creature into a pet for time seconds: it marks it friendly, clears and refreshes
    /// the trigger list, moves it to the Pets layer and starts controlTime.
    /// </summary>
    public void Control(Transform particle, float time = 20, Transform wizard = null)
    {
        friendly = true;
        this.particle = particle;
        trigger.targetsList.Clear();
        trigger.UpdateList();
        control_IE = controlTime(particle, time, wizard);
        gameObject.layer = LayerMask.NameToLayer("Pets");
        StartCoroutine(control_IE);
    }
    
    /// <summary>
    /// Ends pet control, doing nothing unless friendly is set. It restores the old faction and the
    /// Mobs layer, tells PetUI the pet is gone, and rescans with callToFind so nearby AIs also
    /// re-evaluate their enemies.
    /// </summary>
    public void ControllOff()
    {
        if (friendly)
        {
            if (particle != null)
            {
                Destroy(particle.gameObject);
            }

            particle = null;
            followTarget = null;
            _creature.faction = oldFaction;
            friendly = false;
            OverlapTargets(true);
            GameManager.Instance.PetUI.OnDie(_creature);
            gameObject.layer = LayerMask.NameToLayer("Mobs");
        }
    }
    
    
    

    /// <summary>
    /// Rebuilds the trigger's list from an 8-unit circle centered one unit ahead, keeping live
    /// enemies with lockAsTarget, then runs UpdateTarget. With callToFind, each enemy AI found
    /// rescans too, once; their own scans pass no flag.
    /// </summary>
    public void OverlapTargets(bool callToFind = false)
    {
        if (!trigger || !trigger.isActiveAndEnabled)
        {
            return;
        }
        trigger.targetsList.Clear();
        trigger.UpdateList();
        foreach (var i in Physics2D.OverlapCircleAll(transform.position + myTransform.right, 8f, targets))
        {
            
            i.TryGetComponent(out Creature cr);
            if (cr && cr.faction != _creature.faction && cr.lockAsTarget && cr.alive)
            {
                trigger.targetsList.Add(cr);
                if (callToFind && cr.ctrl is AIController)
                {
                    ((AIController)cr.ctrl).OverlapTargets();
                }
            }
        }
        UpdateTarget();
    }

    /// <summary>
    /// Copies the owner's faction, so followTarget must already be set or passed as wizard. It then
    /// drops the current target, rescans and, after time seconds, calls ControllOff, which does
    /// nothing if control already ended.
    /// </summary>
    IEnumerator controlTime(Transform particle, float time, Transform wizard)
    {
        if (wizard)
        {
            followTarget = wizard;
        }
        oldFaction = _creature.faction;
        _creature.faction = followTarget.GetComponent<Creature>().faction;
        _target = null;
        targetPos = Vector2.zero;
        OverlapTargets();
        yield return new WaitForSeconds(time);
        ControllOff();
    }

    /// <summary>
    /// Adds the explosion flag before setting HP to 0 and calling Death, so any OnDeath that runs
    /// afterwards sees it.
    /// </summary>
    public void AddExplosionOnDie()
    {
        behaviorsList.Add(BEHAVIORS.EXPLORATION_ON_DIE);
        _creature.HP_cur = 0;
        _creature.Death();
    }
    
    public void OnDeath()
    {
        // Human-faction creatures count as pets: each player is told through CheckControlled and
        // PetUI removes the entry.
        if (_creature.faction == c.Factions.Human)
        {
            foreach(var i in GameManager.Instance.playerList)
            {
                i.CheckControlled(this);
            }
            GameManager.Instance.PetUI.OnDie(_creature);
        }
        if (BoltNetwork.IsConnected && friendly)
        {
            _creature.BoltEntityCreature.SendEvent_SetAsControlled(false);
        }
        
        ControllOff();
        // In a Bolt session only the entity owner runs the explosion and spawns below, so they
        // happen once.
        if (BoltNetwork.IsConnected && !_creature.BoltEntityCreature.entity.IsOwner)
        {
            return;
        }
        if (behaviorsList.Contains(BEHAVIORS.EXPLORATION_ON_DIE) || behaviorsList.Contains(BEHAVIORS.EXPLORATION_ON_DIE_DAMAGE_FRIENDS))
        {
            // Targets in the 1-unit explosion take this creature's Damage. explorateAll hits
            // everyone; otherwise plain EXPLORATION_ON_DIE hits other factions and
            // EXPLORATION_ON_DIE_DAMAGE_FRIENDS hits this creature's own faction. Containers take
            // 1.
            bool damageAll = behaviorsList.Contains(BEHAVIORS.EXPLORATION_ON_DIE_DAMAGE_FRIENDS);
            if (explorationGo)
            {
                Destroy(Instantiate(explorationGo, myTransform.position, myTransform.rotation), 2);
            }
            var players = Physics2D.OverlapCircleAll(transform.position, 1f, targets);
            foreach (var i in players)
            {
                if (i.GetComponent<Container>())
                {
                    i.GetComponent<Container>().SetDamage(1);
                }
                else if (i.GetComponent<Creature>())
                {
                    if (explorateAll ||
                        (!damageAll && i.GetComponent<Creature>().faction != _creature.faction) ||
                        (damageAll && i.GetComponent<Creature>().faction == _creature.faction)
                    )
                    {
                        i.GetComponent<Creature>().SetDamage(_creature.Damage);
                    }
                }
            }

            if (_creature.ExplosionSound)
            {
                SFXController.Instance.PlaySFX(_creature.ExplosionSound, myTransform.position);
            }
        }
        if (behaviorsList.Contains(BEHAVIORS.SPAWN_AT_FIGHT) && spawnList.Count > 0)
        {
            foreach (GameObject i in spawnList)
            {
                if (i != null)
                {
                    // Helpers from SPAWN_AT_FIGHT get damage one above their current HP so they
                    // die with their spawner.
                    i.GetComponent<Creature>().SetDamage(i.GetComponent<Creature>().HP_cur + 1);
                }
            }
        }

        if (behaviorsList.Contains(BEHAVIORS.SPAWN_ON_DIE))
        {
            // SPAWN_ON_DIE creates 1 to 5 spawnedGo instances, since the integer Random.Range
            // excludes 6, and registers each with GameManager.AddMob.
            int count = Random.Range(1, 6);
            for (int i = count; i > 0; i--)
            {
                GameObject go = CustomPhotonNetwork.Instantiate(spawnedGo.name, (Vector2)transform.position + new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)), myTransform.rotation);
                go.SetActive(true);
                go.GetComponent<Animator>().SetTrigger("GetDamage");
                GameManager.Instance.AddMob(go.GetComponent<AIController>(), true);
            }
        }
        
        if (behaviorsList.Contains(BEHAVIORS.SPAWN_SELF_ON_DIE) && _creature.lvl > 10)
        {
            // Above level 10, SPAWN_SELF_ON_DIE makes 1 to 3 smaller copies from this object's own
            // resource path.
            int count = Random.Range(1, 4);
            for (int i = count; i > 0; i--)
            {
                GameObject go = CustomPhotonNetwork.Instantiate(Resources.Load(GetComponent<SavingObject>().GetClearPath) as GameObject, (Vector2)transform.position + new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)), myTransform.rotation);
                if (go)
                {
                    go.SetActive(true);
                    Mob newEnemy = go.GetComponent<Mob>();
                    // Copies get a fifth of HP and level, a sixth of attack damage, a fifteenth of
                    // the price, and a tenth of XP clamped to 1–999. They lose buffs, drops and
                    // their upper, with upperWasUsed set.
                    newEnemy.HP_cur /= 5;
                    newEnemy.HP_max /= 5;
                    newEnemy.attackDamage /= 6;
                    newEnemy.lvl /= 5;
                    newEnemy.mobPrice /= 15;
                    newEnemy.mobPriority = Mob.MobPriority.normal;
                    newEnemy.upper = Mob.MobUppers.normal;
                    newEnemy.XP_price /= 10;
                    newEnemy.XP_price = Mathf.Clamp(newEnemy.XP_price, 1, 999);
                    newEnemy.buffsList.Clear();
                    newEnemy.dropedGo.Clear();
                    newEnemy.upperWasUsed = true;
                    // Copies of a pet return to the faction it had before control.
                    if (friendly)
                    {
                        newEnemy.faction = oldFaction;
                    }
                    if (newEnemy.transform.childCount > 2)
                    {
                        Destroy(newEnemy.transform.GetChild(2).gameObject);
                    }

                    go.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                    AIController ai = go.GetComponent<AIController>();
                    // Copies start as non-pets, move 1.25 times faster, lose SPAWN_SELF_ON_DIE so
                    // they cannot split again, lose COMBAT_DISTANCE, and shrink by 1.5.
                    ai.friendly = false;
                    ai.speed_move *= 1.25f;
                    if (ai.behaviorsList.Contains(AIController.BEHAVIORS.SPAWN_SELF_ON_DIE))
                    {
                        ai.behaviorsList.Remove(AIController.BEHAVIORS.SPAWN_SELF_ON_DIE);
                    }
                    if (ai.behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_DISTANCE))
                    {
                        ai.behaviorsList.Remove(AIController.BEHAVIORS.COMBAT_DISTANCE);
                    }
                    go.transform.localScale /= 1.5f;
                    go.GetComponent<Animator>().SetTrigger("GetDamage");
                    GameManager.Instance.AddMob(go.GetComponent<AIController>(), true);
                }
            }
        }
    }
}
