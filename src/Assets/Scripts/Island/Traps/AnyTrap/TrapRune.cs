/*
 * A one-shot rune that arms when a creature enters, brightens its sprite, and then hits everything
 * in radius. Creatures take damage and debuffs, trap-breakable containers take one point, and the
 * rune then removes itself with particles. In a Bolt session only the entity's owner runs the
 * blast. The activated flag is set on every peer, so each instance triggers once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrapRune : MonoBehaviour
{
    public float activateSpeed;
    public float radius = 1;
    public float damage;
    public GameObject DestroyParticles;
    public LayerMask targets;
    public List<Debuff> effects;
    public bool RandomEffect;
    public AudioClip ActivateSound;
    public AudioClip DestroySound;

    SpriteRenderer SR;

    bool activated;

    private void OnEnable()
    {
        SR = GetComponent<SpriteRenderer>();
        // Adds the stored "realDeep" value times a random 0.8 to 1.2 factor, truncated to int. For
        // example, 10 times 1.15 adds 11. The bonus is added on each OnEnable.
        damage += (int)(FileBasedPrefs.GetInt("realDeep", 0) * UnityEngine.Random.Range(0.8f, 1.2f));
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!activated)
            if (collision.GetComponent<Creature>())
            {
                activated = true;
                if (!BoltNetwork.IsConnected || GetComponent<BoltEntity>().IsOwner)
                    StartCoroutine(Activate());
            }
    }

    IEnumerator Activate()
    {
        if (ActivateSound)
            SFXController.Instance.PlaySFX(ActivateSound, transform.position);

        // Each physics step lerps the color toward white by activateSpeed times fixedDeltaTime
        // until red reaches 0.7. If red already starts at 0.7 or above, the blast happens at once.
        // Starting below 0.7, the loop needs activateSpeed above 0 to end.
        while (SR.color.r < 0.7f)
        {
            SR.color = Color.Lerp(SR.color, Color.white, activateSpeed * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }

        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, radius, targets);

        foreach (Collider2D coll in hits)
        {
            if (coll.TryGetComponent(out Creature creature))
            {
                // Damage is the flat value plus 15% of max HP; for example, 20 plus 0.15 times 100
                // gives 35.
                if (damage != 0)
                    creature.SetDamage((damage + (creature.HP_max * 0.15f)), 1, true, null, true, false);
                if (effects != null && effects.Count > 0)
                {
                    // One listed effect is always applied. With several, RandomEffect picks one of
                    // them, otherwise all are applied.
                    if (effects.Count == 1)
                        creature.AddEffect(effects[0]);
                    else
                    {
                        if (RandomEffect)
                        {
                            int i = UnityEngine.Random.Range(0, effects.Count);
                            creature.AddEffect(effects[i]);
                        }
                        else foreach (Debuff deb in effects)
                                creature.AddEffect(deb);
                    }
                }
            }
            else if (damage != 0) // single use with sacrifice
                if (coll.TryGetComponent(out Container cont) && cont.canBeDestroyedByTrap)
                    cont.SetDamage(1, true, false, null);
        }

        if (DestroySound)
            SFXController.Instance.PlaySFX(DestroySound, transform.position);

        // The particles remove themselves after 1.2 seconds. The rune goes through
        // BoltNetwork.Destroy when connected so the removal reaches the network.
        Destroy(Instantiate(DestroyParticles, transform.position, Quaternion.identity), 1.2f);
        if (BoltNetwork.IsConnected)
            BoltNetwork.Destroy(gameObject);
        else
            Destroy(gameObject);
    }
}
