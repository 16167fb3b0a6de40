/*
 * Gives its effect to creatures of other factions inside this trigger, skipping those with an
 * obstacle in the way when needBeVisible is set. Removes it on exit if removeOnExit is set, and
 * always when the zone is destroyed.
 */
using UnityEngine;

public class DeBuffZone : MonoBehaviour
{
	public Debuff effect;
	public bool removeOnExit;
	public bool needBeVisible;
	public c.Factions parentFaction;

	/// <summary>
	/// Replaces the assigned asset with a fresh copy, so creatures receive this zone's own
	/// instance.
	/// </summary>
	public void Init() {
		Debuff d = ScriptableObject.CreateInstance<Debuff>();
		d.CopyEffect(effect);
		effect = d;
	}
	
	private void OnTriggerEnter2D(Collider2D collision) {
		if (collision.TryGetComponent<Creature>(out Creature cr) && cr.faction != parentFaction) {
			if (needBeVisible && cr.ctrl.ObstacleToTarget(transform.position)) return;
			if (!cr.BuffsContains(effect))
				cr.AddEffect(effect, true);
		}
	}

    /// <summary>
    /// Repeats the entry check every frame, so a creature first blocked from view gets the effect
    /// once the view clears.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision) {
	    if (collision.TryGetComponent<Creature>(out Creature cr) && cr.faction != parentFaction && !cr.BuffsContains(effect)) {
		    if (needBeVisible && cr.ctrl.ObstacleToTarget(transform.position)) return;
		    cr.AddEffect(effect, true);
	    }
    }

	private void OnTriggerExit2D(Collider2D collision) {
		if (removeOnExit && collision.TryGetComponent<Creature>(out Creature cr) && cr.faction != parentFaction && cr.BuffsContains(effect)) {
			cr.RemoveEffect(effect);
		}
	}

	private void OnDestroy() {
		// Searches the circle collider's radius, or 2 units without one, for creatures that still
		// carry the effect.
		Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, TryGetComponent<CircleCollider2D>(out CircleCollider2D circleCol) ? circleCol.radius : 2);
		if (cols.Length > 0) {
			foreach (Collider2D coll in cols) {
				if (coll.TryGetComponent<Creature>(out Creature cr) && cr.faction != parentFaction && cr.BuffsContains(effect)) {
					cr.RemoveEffect(effect);
				}
			}
		}
	}
}
