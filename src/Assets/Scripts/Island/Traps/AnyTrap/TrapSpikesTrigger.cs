/*
 * A spike collider that damages creatures entering it and breaks trap-breakable containers. When
 * animator is set, the parent Animator stays disabled for a delay and is then started with a
 * chosen animation index and speed. With the random defaults, neighbouring spikes therefore do not
 * move in step.
 */
using Bolt;
using UnityEngine;

public class TrapSpikesTrigger : MonoBehaviour
{
    public float damage = 1;
    public float customSpeed = 1;
    [Tooltip("-1 - dont use")]
    [Range(-1, 1)]
    public int customType = -1;

    public bool animator;
    public float customTimeOffset;
    private Animator parent;
    public float damageModForAI = 1f;

    public Debuff debuff; // deBuff stun

    /// <summary>
    /// So the owner of trap won't be able to hit it
    /// </summary>
    public Controller ParentDamageSource;

    private void Start()
    {
        if (animator)
        {
            parent = GetComponentInParent<Animator>();
            parent.enabled = false;
            // Waits customTimeOffset seconds, or a random 0.5 to 2 seconds when that value is 0.
            Invoke("StartParent",customTimeOffset != 0 ? customTimeOffset : Random.Range(0.5f,2f));
        }
    }
    
    private void StartParent()
    {
        parent.enabled = true;
        // A customType of -1 picks 0 or 1 at random, because the int Random.Range excludes 2.
        parent.SetInteger("Index", customType != -1 ? customType : Random.Range(0, 2));
        parent.speed = customSpeed;
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.TryGetComponent(out Creature creature) && creature.ctrl != ParentDamageSource)
        {
            // Example: a non-boss with HP_max 100 and damage 1 gets 15 + 1 = 16. A boss with 100
            // gets 3 + 0.5 = 3.5. The clamp then keeps the result between damage and 50.
            float monteInt = (creature.HP_max * (creature.ctrl is BossAI ? 0.03f : 0.15f)) + (damage * (creature.ctrl is BossAI ? 0.5f : 1));
            monteInt = Mathf.Clamp(monteInt, damage, 50);

            creature.SetDamage(monteInt, 1, true, ParentDamageSource);
            if (debuff)
                creature.AddEffect(debuff);
        }
        else if (coll.TryGetComponent(out Container cont) && cont.canBeDestroyedByTrap)
            cont.SetDamage(1, true, false, null);
    }
}
