/*
 * Awake registers the boss as InstanceOnFloor, settles its Mob, hero flag and spawners, and starts
 * with the spawners off. Update then drains damageLimitValue and prunes spawned each frame until
 * death. UpdateStatsUI turns HP into the two bar fills, with hp2 trailing at a speed that
 * AddDamageLimitValue raises. OnDeath runs once: it stops the spawners, damages every live add and
 * hides the bar. For a non-hero boss it also grants the floor rewards, and it ends with the base
 * death.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Base of the BossAI_* bosses: shows its HP on the boss bar once its fight has started, spawns adds through the arena's
// spawners, and on death (after the Mob's own reward) marks the boss floor done.
public class BossAI : AIController
{
    /// <summary>
    /// Read by the camera's arena offset. The latest Awake wins, and OnDeath clears it only while
    /// it still points to that boss.
    /// </summary>
    public static BossAI InstanceOnFloor;

    [Header("BossAI")]
    public bool FightStarted;
    public bool isHero;
    public bool NotGetArrows;
    public string bossLvlKey; // the pref the boss reads as its level (GhostBoss, SlimeBoss, PaladinBoss): one more a kill
    public GameObject[] activateOnDeath;
    /// <summary>
    /// A Mob view of the base creature. The as cast yields null when the creature is another
    /// Creature, so callers need a null check.
    /// </summary>
    public new Mob _creature
    {
        get { return base._creature as Mob; }
        set { base._creature = value; }
    }

    [HideInInspector] public Mob mob;
    [HideInInspector] public PlayerController targetPC;
    [HideInInspector] public Vector2 targetPosition;

    [Header("Boss UI")]
    public Image hp1;
    public Image hp2;
    public Text hpText;
    public Text nameText;

    [Header("Spawners")]
    public Spawner[] spawners;
    public bool spawnersActive;
    public List<GameObject> spawned = new List<GameObject>();
    public int maxSpawns = 3;
    public float spawnCD = 6f;
    [HideInInspector] public float nextSpawn;

    [HideInInspector] public float archNext;
    [HideInInspector] public float nextAgr;
    [HideInInspector] public float nextPois;

    /// <summary>
    /// Held in 0..12 by AddDamageLimitValue and drained by 4 per second in Update. It speeds up
    /// hp2's catch-up.
    /// </summary>
    float damageLimitValue;
    bool bossDead;

    // Every boss runs this (the Ghost's, Paladin's and Slime's own Start hides Start).
    protected new void Awake()
    {
        base.Awake();
        InstanceOnFloor = this;
        mob = GetComponent<Mob>();
        // A Mob of hero priority counts as a hero even with the flag off. A hero gets no bar, no
        // spawners found for it and no floor rewards.
        isHero = isHero || (mob != null && mob.mobPriority == Mob.MobPriority.hero);
        if (GameManager.Instance && GameManager.Instance.WG)
        {
            WG = GameManager.Instance.WG;
        }
        // With none set, a regular boss takes every Spawner in the scene.
        if (spawners == null || spawners.Length == 0)
        {
            spawners = isHero ? new Spawner[0] : FindObjectsOfType<Spawner>();
        }
        ActivateSpawners(false);
        if (nameText && mob)
        {
            nameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("mobName_" + mob.creatureID);
        }
    }

    // The bosses' own Start calls it; the setup is in Awake.
    protected void Start()
    {
    }

    protected void Update()
    {
        if (bossDead)
        {
            return;
        }
        damageLimitValue = Mathf.MoveTowards(damageLimitValue, 0f, Time.deltaTime * 4f);
        UpdateList();
    }

    protected void CheckOtherTargets()
    {
        bool has = HasTarget();
        // A rival must be nearer than 80% of the current target's squared distance, about 89% of
        // the distance, so near-equal targets don't flip. At 5 units best is 20, and a rival must
        // be within about 4.47. Without a target, anyone inside agrRange qualifies.
        float best = has ? (_target.position - myTransform.position).sqrMagnitude * 0.8f : agrRange * agrRange;
        Transform found = null;
        if (GameManager.Instance)
        {
            // Players come first, then creatures in agrRange on the targets layers, and both
            // passes share best. Either kind must be alive, lockable, not in stealth and of
            // another faction.
            foreach (Character ch in GameManager.Instance.playerList)
            {
                if (ch && ch.alive && ch.gameObject.activeInHierarchy && ch.lockAsTarget && ch.Ctrl && !ch.Ctrl.stealth && ch.faction != _creature.faction)
                {
                    float d = (ch.transform.position - myTransform.position).sqrMagnitude;
                    if (d < best)
                    {
                        best = d;
                        found = ch.transform;
                    }
                }
            }
        }
        foreach (Collider2D col in Physics2D.OverlapCircleAll(myTransform.position, agrRange, targets))
        {
            if (col.TryGetComponent(out Creature cr) && cr != _creature && cr.alive && cr.lockAsTarget && cr.faction != _creature.faction && cr.ctrl && !cr.ctrl.stealth)
            {
                float d = (cr.transform.position - myTransform.position).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    found = cr.transform;
                }
            }
        }
        if (found)
        {
            _target = found;
        }
    }

    public void UpdateStatsUI()
    {
        if (_creature == null || _creature.HP_max <= 0)
        {
            return;
        }
        // The HP_max guard avoids dividing by zero, and Clamp01 keeps overheal or negative HP
        // inside the bar.
        float part = Mathf.Clamp01(_creature.HP_cur / _creature.HP_max);
        if (hp1)
        {
            if (FightStarted && !isHero)
            {
                // The bar panel appears only once the fight has started, and never for a hero.
                hp1.transform.parent.gameObject.SetActive(true);
            }
            hp1.fillAmount = part;
        }
        if (hp2)
        {
            // hp2 never drops below the current fill. It shrinks toward it by 0.1 per second plus
            // 0.05 per damage-limit point, which is 0.7 at the cap of 12. A heal lifts it at once.
            hp2.fillAmount = Mathf.Max(part, Mathf.MoveTowards(hp2.fillAmount, part, Time.deltaTime * (0.1f + damageLimitValue * 0.05f)));
        }
        if (hpText)
        {
            hpText.text = Mathf.CeilToInt(Mathf.Max(0f, _creature.HP_cur)) + "/" + Mathf.CeilToInt(_creature.HP_max);
        }
    }

    public void AddDamageLimitValue(float value)
    {
        damageLimitValue = Mathf.Clamp(damageLimitValue + value, 0f, 12f);
        UpdateStatsUI();
    }

    protected void RotateToTarget(GlobalDirection side)
    {
        // Does nothing while paused, while staing is zero or without a target.
        if (Time.timeScale == 0 || staing == 0f || !_target)
        {
            return;
        }
        Vector2 dir = (_target.position - myTransform.position).normalized;
        // The side offset aims the sprite's named side at the target: Up subtracts 90 so the local
        // up axis points at it. Any other side keeps the angle.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        switch (side)
        {
            case GlobalDirection.Up: angle -= 90f; break;
            case GlobalDirection.Down: angle += 90f; break;
            case GlobalDirection.Left: angle += 180f; break;
        }
        // Each call closes a share of staing * speed_rotate * 0.015 of the turn. Slerp caps the
        // share at 1, which snaps.
        myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.AngleAxis(angle, Vector3.forward), staing * speed_rotate * 0.015f);
    }

    public void ActivateSpawners(bool active)
    {
        spawnersActive = active;
        if (spawners == null)
        {
            return;
        }
        foreach (Spawner s in spawners)
        {
            if (s)
            {
                s.enabled = active;
            }
        }
    }

    public void UpdateList()
    {
        // Walks backward so RemoveAt doesn't skip the next entry. Destroyed and inactive adds drop
        // out.
        for (int i = spawned.Count - 1; i >= 0; i--)
        {
            if (spawned[i] == null || !spawned[i].activeInHierarchy)
            {
                spawned.RemoveAt(i);
            }
        }
    }

    public void ChangeRigidType(int type)
    {
        if (!rigid)
        {
            rigid = GetComponent<Rigidbody2D>();
        }
        // 0 is Dynamic, 1 Kinematic and 2 Static. Leaving Dynamic also zeroes the velocity.
        rigid.bodyType = (RigidbodyType2D)type;
        if (type != 0)
        {
            rigid.velocity = Vector2.zero;
        }
    }

    public void ShakeScene(float str)
    {
        if (CameraController.Instance)
        {
            // The shake lasts half of str in seconds: 2 gives one second at strength 2. It is
            // skipped while the camera isn't controled.
            CameraController.Instance.Shake(str * 0.5f, str, false);
        }
    }

    /// <summary>
    /// new hides rather than overrides, so a call through an AIController reference runs the base
    /// OnDeath instead.
    /// </summary>
    public new void OnDeath()
    {
        if (bossDead)
        {
            return;
        }
        bossDead = true;
        FightStarted = false;

        ActivateSpawners(false);
        List<GameObject> adds = new List<GameObject>(spawned);
        if (spawners != null)
        {
            foreach (Spawner s in spawners)
            {
                if (s)
                {
                    adds.AddRange(s.mobs);
                }
            }
        }
        foreach (GameObject add in adds)
        {
            if (add && add.activeInHierarchy && add.GetComponent<Creature>() && add.GetComponent<Creature>().alive)
            {
                add.GetComponent<Creature>().SetDamage(add.GetComponent<Creature>().HP_cur + 1);
            }
        }
        spawned.Clear();

        if (hp1)
        {
            hp1.fillAmount = 0;
            hp1.transform.parent.gameObject.SetActive(false);
        }
        if (targetPC && targetPC.playerTarget == mob)
        {
            targetPC.playerTarget = null;
        }

        if (!isHero)
        {
            if (!string.IsNullOrEmpty(bossLvlKey))
            {
                FileBasedPrefs.SetInt(bossLvlKey, FileBasedPrefs.GetInt(bossLvlKey, 0) + 1);
            }
            if (GameManager.Instance)
            {
                GameManager.Instance.floorWasCleared = true;
            }
            if (activateOnDeath != null)
            {
                foreach (GameObject go in activateOnDeath)
                {
                    if (go)
                    {
                        go.SetActive(true);
                    }
                }
            }
            if (GenerationManager.Instance && GenerationManager.Instance.GEN && GenerationManager.Instance.GEN.stairsOnThisFloor)
            {
                GenerationManager.Instance.GEN.stairsOnThisFloor.SetActive(true);
            }
            if (MusicController.Instance)
            {
                MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);
            }
        }

        if (InstanceOnFloor == this)
        {
            InstanceOnFloor = null;
        }
        base.OnDeath();
    }
}
