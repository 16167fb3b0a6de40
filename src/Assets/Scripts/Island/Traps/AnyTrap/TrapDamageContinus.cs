/*
 * Damages whatever stays inside the trigger, with a separate cooldown for each collider. Creatures
 * take a share of their max HP plus flat damage, reduced by a modifier for the trap's own faction.
 * Containers flagged as trap-breakable take flat damage. An optional parent is never hit, and
 * targets behind obstacles as seen from it are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrapDamageContinus : MonoBehaviour
{
    public float timeCD = 0.2f;
    private float currentTime;
    /// <summary>
    /// Stores the next time each collider may be hit again; the table is cleared in OnEnable.
    /// </summary>
    private readonly Dictionary<Collider2D, float> nextTimes = new Dictionary<Collider2D, float>();

    public float damage = 0.3f;
    public LayerMask obstacles = 2097408;
    public c.Factions faction = c.Factions._NoFaction;
    [Range(0f, 1f)] public float myFactionDamageMod = 0.1f; // e.g. supply location can damage it's owner by this value

    public Transform parent;

    private void OnEnable()
    {
        currentTime = 0;
        nextTimes.Clear();
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // For a collider not yet seen, TryGetValue sets currentTime to 0, so the first stay call
        // hits it at once.
        nextTimes.TryGetValue(collision, out currentTime);
        if (Time.time > currentTime) // damage with CD
        {
            if (parent != null && collision.transform == parent)
                return;

            // Casts from the parent to the target over their distance against the obstacles mask.
            // A hit means the target is blocked, and the cooldown is not set, so the test runs
            // again on the next stay.
            if (parent != null && Physics2D.Raycast(parent.transform.position, collision.transform.position - parent.transform.position,
                Vector2.Distance(parent.transform.position, collision.transform.position), obstacles))
                return;

            // Creatures of the trap's own faction are spared only when myFactionDamageMod is 0.
            if (collision.GetComponent<Creature>() && (myFactionDamageMod > 0 || collision.GetComponent<Creature>().faction != faction)) // zero for supply damage
            {
                // Example: a non-boss with HP_max 100 and damage 0.3 gets 5.3, and a boss with 100
                // gets 0.8. The result is capped at 10, and an own-faction target with modifier
                // 0.1 gets 0.53.
                float moddmg = (collision.GetComponent<Creature>().HP_max * ((collision.GetComponent<BossAI>() ? 0.005f : 0.05f))) + damage;
                moddmg = Mathf.Clamp(moddmg, 0, 10);

                if (collision.GetComponent<Creature>().faction == faction) // use mod
                    moddmg *= myFactionDamageMod;

                collision.GetComponent<Creature>().SetDamage(moddmg, 1, true, null);
            }
            else if (collision.GetComponent<Container>() && collision.GetComponent<Container>().canBeDestroyedByTrap)
                collision.GetComponent<Container>().SetDamage(damage < 1 ? damage : damage / 3, true, false, null);

            // The cooldown is set even when nothing took damage, so unaffected colliders are
            // checked only once every timeCD.
            currentTime = Time.time + timeCD;
            nextTimes[collision] = currentTime;
        }
    }
}
