using UnityEngine;

// A thrown projectile (trap arrow, boss sword, spear or axe): flies straight, hurts the first creature it meets
// (never its thrower), sticks where it hits. Pooled trap arrows (launched on enable) are switched off instead.
public class ArrowForTrap : MonoBehaviour
{
    public int damage = 10;
    public float speed = 10f;
    public LayerMask obstacles;
    public float maxFlyTime = 5f;
    public Debuff debuff;

    Rigidbody2D rigid;
    Creature owner;
    bool flying;
    bool launchedManually;
    bool pendingLaunch;
    float flyEnd;

    void Awake()
    {
        rigid = GetComponent<Rigidbody2D>();
    }

    void OnEnable()
    {
        // a pooled arrow is placed after it is switched on: it leaves on the next step
        if (!launchedManually)
            pendingLaunch = true;
    }

    public void InitDontRotate(Vector2 direction)
    {
        launchedManually = true;
        pendingLaunch = false;
        owner = FindThrower();
        Launch(direction);
    }

    public void InitDontRotate(Transform target)
    {
        InitDontRotate(target != null ? (Vector2)(target.position - transform.position) : (Vector2)transform.right);
    }

    void Launch(Vector2 direction)
    {
        if (direction.sqrMagnitude < 0.0001f)
            direction = transform.right;

        flying = true;
        flyEnd = Time.time + maxFlyTime;
        if (rigid)
            rigid.velocity = direction.normalized * speed;
    }

    Creature FindThrower()
    {
        Creature nearest = null;
        float best = float.MaxValue;
        foreach (Collider2D c in Physics2D.OverlapCircleAll(transform.position, 1.5f))
        {
            Creature cr = c.GetComponent<Creature>();
            if (cr == null) continue;
            float d = (c.transform.position - transform.position).sqrMagnitude;
            if (d < best)
            {
                best = d;
                nearest = cr;
            }
        }
        return nearest;
    }

    void FixedUpdate()
    {
        if (pendingLaunch)
        {
            pendingLaunch = false;
            Launch(transform.right);
        }
        if (flying && Time.time > flyEnd)
            Stop(null);
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (!flying) return;

        Creature creature = coll.GetComponent<Creature>();
        if (creature != null)
        {
            if (creature == owner || creature.HP_cur <= 0) return;

            creature.SetDamage(damage, 1f, true, owner);
            if (debuff)
                creature.AddEffect(debuff);
            Stop(coll.transform);
        }
        else if (coll.TryGetComponent(out Container cont))
        {
            cont.SetDamage(1, true, false, null);
            Stop(null);
        }
        else if (((1 << coll.gameObject.layer) & (int)obstacles) != 0)
        {
            Stop(null);
        }
    }

    void Stop(Transform stuckTo)
    {
        flying = false;

        if (!launchedManually)
        {
            if (rigid)
                rigid.velocity = Vector2.zero;
            gameObject.SetActive(false);
            return;
        }

        // stuck: the thrower pulls it back or picks it up
        if (rigid)
            Destroy(rigid);
        rigid = null;
        if (stuckTo != null)
            transform.SetParent(stuckTo, true);
    }
}
