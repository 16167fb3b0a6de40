/*
 * Runs the slime boss fight. Start raises the boss's HP from the saved boss level, the character's
 * saved level and the player's weapon and damage, raises container prices, and holds the player
 * for a short intro before setting FightStarted. FixedUpdate then randomly moves between BEGIN and
 * two timed phases, AGGRESSIVE and POISONED, which change speed and damage modifiers and tint. It
 * attacks with ranged earth spikes or melee, followed by a retreat to a random free point. In the
 * poisoned phase, OnDamage spawns slime minions, which the boss ticks itself in Update and
 * FixedUpdate.
 */
using System.Collections;
using UnityEngine;

public class BossAI_Slime : BossAI
{
    // OBJECTS

    [Header("Custom")]
    public BOSS_SLIME_PHASES BossPhase;
    public GameObject slimeMob;
    public float archCD = 3f;
    [Range(0f, 1f)]
    public float changePhaseChance = 0.05f;//change phases rarely
    [Range(0f, 1f)]
    public float hpAggressive = 0.7f;
    [Range(0f, 1f)]
    public float hpPoisoned = 0.55f;
    public float timeAggressive = 8f;
    public float timePoisoned = 10f;
    float nextMelee;
    public enum BOSS_SLIME_PHASES
    {
        BEGIN, AGGRESSIVE, POISONED
    }
    IEnumerator Start()
    {

        _creature.lvl = FileBasedPrefs.GetInt("SlimeBoss", 0);
        // Example: HP_max 300, boss level 3, saved character level 10 gives 300 + (300 * 3 / 3 +
        // 10 * 3) = 630.
        _creature.HP_max = _creature.HP_max + (_creature.HP_max * _creature.lvl / 3 + FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0) * 3);//buff startHP for bossfight
        if (GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().Weapon)
        {
            // An armed player adds five times the weapon's maximum damage plus five times the
            // character's Damage.
            _creature.HP_max += GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().Weapon._damageMax * 5 + GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().Damage * 5;
        }
        _creature.HP_cur = _creature.HP_max;
        Container[] containers = FindObjectsOfType<Container>();
        foreach (Container c in containers)
        {
            c.price += c.price * 0.15f * Mathf.Clamp(_creature.lvl, 0, 10);
        }
        _creature.Init();
        targetPC = FindObjectOfType<PlayerController>();
        mob = GetComponent<Mob>();
        targetPC.playerTarget = mob;
        ActivateSpawners(false);
        Camera.main.transform.position = transform.position - Vector3.up * 2f;
        targetPC.Staing(0);
        // Camera is held looking at the boss for 1.6 s, then handed back.
        Camera.main.GetComponent<CameraController>().controled = false;
        UpdateStatsUI();
        yield return new WaitForSeconds(1.6f);
        Camera.main.GetComponent<CameraController>().controled = true;
        yield return new WaitForSeconds(0.2f);
        targetPC.Staing(1);
        FightStarted = true;
        _target = targetPC.transform;
        // The first earth-spike attack waits at least 1 s after the fight starts.
        archNext = Time.time + 1f;
        WG = FindObjectOfType<WorldGrid>();
    }

    void Update()
    {
        if (!FightStarted) return;
        UpdateStatsUI();
        if (_creature.HP_cur <= 0) OnDeath();
        if (spawned.Count > 0)
        {
            for (int i = 0; i < spawned.Count; i++)
            {
                // Destroyed minions compare as null through Unity's object check and are skipped;
                // the boss drives each surviving minion's AI ticks.
                if (spawned[i])
                {
                    spawned[i].GetComponent<AIController>().UpdateTick();
                }
            }
        }
        base.Update();
    }
    void FixedUpdate()
    {
        if (!FightStarted) return;
        oncePerUpdateMove = true;
        oncePerUpdateAI = true;
        CheckOtherTargets();

        Rotate(_target.position - transform.position);
        if (_creature.HP_cur < _creature.HP_max * 0.6f && !spawnersActive)
        {
            ActivateSpawners(true);
        }

        //Change phase, more aggressive, spawner of slimes or buff self hp
        if (BossPhase == BOSS_SLIME_PHASES.BEGIN)
        {
            // The aggressive roll comes first, so below hpPoisoned both can fire: with 0.05 each,
            // AGGRESSIVE is 5% and POISONED 0.95 * 0.05 = 4.75% per step.
            if (mob.HP_cur < mob.HP_max * hpAggressive && Random.value < changePhaseChance)
            {
                BossPhase = BOSS_SLIME_PHASES.AGGRESSIVE;
                // Phase length is randomised between 0.5x and 1.5x (4–12 s for 8), and leaving it
                // still needs a changePhaseChance roll after that time.
                nextAgr = Time.time + timeAggressive * Random.Range(0.5f, 1.5f);
                speed_mod = 1.5f;
                attackDamageMod = 1.5f;
                attackSpeedMod = 3f;
                GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 0.5f, 0.5f, 0.9f);
                return;
            }
            else if (mob.HP_cur < mob.HP_max * hpPoisoned && Random.value < changePhaseChance)
            {
                BossPhase = BOSS_SLIME_PHASES.POISONED;
                nextPois = Time.time + timePoisoned * Random.Range(0.5f, 1.5f);
                speed_mod = 0.5f;
                attackDamageMod = 1.5f;
                attackSpeedMod = 1f;
                GetComponentInChildren<SpriteRenderer>().color = new Color(0f, 0.5f, 0f, 0.9f);
                return;
            }
        }
        else if (BossPhase == BOSS_SLIME_PHASES.AGGRESSIVE)
        {
            if (Time.time > nextAgr && Random.value < changePhaseChance)
            {
                BossPhase = BOSS_SLIME_PHASES.BEGIN;
                speed_mod = 1f;
                attackDamageMod = 1f;
                attackSpeedMod = 1f;
                GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.9f);
                return;
            }
        }
        else if (BossPhase == BOSS_SLIME_PHASES.POISONED)
        {
            if (Time.time > nextPois && Random.value < changePhaseChance)
            {
                BossPhase = BOSS_SLIME_PHASES.BEGIN;
                speed_mod = 1f;
                attackDamageMod = 1f;
                attackSpeedMod = 1f;
                GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.9f);
                return;
            }
            //leave poison blood
            if (Random.value < 0.1f)
                BloodManager.Instance.SpawnBlood(BloodManager.BloodType.poison, myTransform.position, 5f);
        }

        if (Time.time > nextAttack)//attack
        {
            float sqrDist = (transform.position - _target.position).sqrMagnitude;
            MoveMain(_target.position, sqrDist);
            // Beyond sqrDist 1.5 (about 1.22 units) only ranged spikes are used, and only once
            // archNext has passed.
            if (sqrDist > 1.5f)// range
            {
                if (Time.time > archNext)//earth spikes
                {
                    Attack(11);
                    // Arch count by HP: above 90% gives 1, above 65% gives 3, above 15% gives 5,
                    // else 7.
                    multiArch = (_creature.HP_cur > _creature.HP_max * 0.9f) ? 1 : (_creature.HP_cur > _creature.HP_max * 0.65f) ? 3 : (_creature.HP_cur > _creature.HP_max * 0.15f) ? 5 : 7;
                    // The integer Random.Range(0, 3) yields 0–2, so with archCD 3 the next spikes
                    // come 3–5 s later.
                    archNext = Time.time + archCD + Random.Range(0, 3);
                }
            }
            else// melee
            {
                Attack(0);
                // After a melee hit, picks a retreat point within ±2 units and retries while an
                // obstacle blocks it; after 12 tries it falls back to the boss's own position.
                int a = 0;
                do
                {
                    targetPosition = new Vector2(Random.Range(-2f, 2f), Random.Range(-2f, 2f));
                    if (Random.value < 0.5) targetPosition *= -1;
                    targetPosition += (Vector2)transform.position;
                    a++;
                    if (a >= 12)
                    {
                        targetPosition = transform.position;
                        break; // hotfix if script has infinity loop, sometimes....
                    }
                } while (ObstacleToTarget(targetPosition));
            }
        }
        else// NOT_ATTACK: waypoints or stay in place
        {
            // Vector2.zero means there is no retreat point, and the boss holds still.
            if (targetPosition != Vector2.zero)
            {
                float sqrDist = ((Vector2)transform.position - targetPosition).sqrMagnitude;
                MoveMain(targetPosition, sqrDist, false);
            }
            else MoveMain(transform.position, 0, true);
        }
        if (spawned.Count > 0)
        {
            for (int i = 0; i < spawned.Count; i++)
            {
                if (spawned[i])
                {
                    spawned[i].GetComponent<AIController>().FixedUpdateTick();
                }
            }
        }
        UpdateAnimator();
    }

    public override void OnDamage()
    {
        UpdateList();
        //spawn slimes(poisoned)
        if (BossPhase == BOSS_SLIME_PHASES.POISONED && Time.time > nextSpawn && spawned.Count < maxSpawns)
        {
            // Minions spawn only in the poisoned phase, paced by spawnCD and limited by maxSpawns,
            // within ±1.5 units of the boss.
            GameObject GO = Instantiate(slimeMob, (Vector2)transform.position + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)), Quaternion.identity);
            GO.transform.localScale *= 1.5f;
            AIController boss = GO.GetComponent<AIController>();
            // The spawned slime loses its distance-keeping and respawn-on-death behaviors, gives
            // no price and 1 XP, and attacks the boss's target.
            boss.behaviorsList.Remove(AIController.BEHAVIORS.COMBAT_DISTANCE);
            boss.behaviorsList.Remove(AIController.BEHAVIORS.SPAWN_SELF_ON_DIE);
            GO.GetComponent<Mob>().mobPrice = 0;
            GO.GetComponent<Mob>().XP_price = 1;
            GO.GetComponent<AIController>()._target = _target;
            spawned.Add(GO);
            nextSpawn = Time.time + spawnCD;
        }
    }
}
