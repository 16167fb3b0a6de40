/*
 * A trap triggered by a Character. After fading to white, it moves every creature in radius to a
 * random other TrapTeleport found at Start, then destroys that destination and itself. When no
 * other teleport is left, it instead damages the creatures and breaks trap-breakable containers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrapTeleport : MonoBehaviour
{
    public float activateSpeed;
    public float radius = 1;
    public float damage = 15;
    public GameObject DestroyParticles;
    public GameObject UseParticles;
    public LayerMask targets;
    public AudioClip ActivateSound;
    public AudioClip DestroySound;

    SpriteRenderer SR;

    bool activated;
    List<TrapTeleport> TT;
    private void Start()
    {
        SR = GetComponent<SpriteRenderer>();
        // Same scaling as the rune: the stored "realDeep" value times 0.8 to 1.2, truncated, is
        // added to damage.
        damage += (int)(FileBasedPrefs.GetInt("realDeep", 0) * UnityEngine.Random.Range(0.8f, 1.2f));

        // The other teleports are collected once, in Start. Teleports created later are not
        // included, and destroyed ones are pruned before use.
        TT = new List<TrapTeleport>((TrapTeleport[])FindObjectsOfType(typeof(TrapTeleport)));
        TT.Remove(this);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!activated)
            if (collision.GetComponent<Character>())
            {
                activated = true;
                StartCoroutine(Activate());
            }
    }

    IEnumerator Activate()
    {
        if (ActivateSound)
            SFXController.Instance.PlaySFX(ActivateSound, transform.position);

        while (SR.color.r < 0.7f)
        {
            SR.color = Color.Lerp(SR.color, Color.white, activateSpeed * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }

        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, radius, targets);

        int tele = -1;

        if (TT != null && TT.Count > 0)
            for (int i = TT.Count - 1; i >= 0; i--)
            {
                // Removes destinations Unity has destroyed since Start, walking backwards so that
                // RemoveAt skips nothing.
                if (TT[i] == null)
                    TT.RemoveAt(i);
            }

        foreach (Collider2D coll in hits)
        {
            if (coll.GetComponent<Creature>())
            {
                if (TT != null && TT.Count > 0)
                {
                    // Each creature draws its own destination, and tele keeps only the last draw.
                    // For example, two creatures with three targets may land at 0 and 2; only 2 is
                    // destroyed afterwards.
                    tele = TT.Count == 1 ? 0 : UnityEngine.Random.Range(0, TT.Count);
                    coll.transform.position = TT[tele].transform.position;

                    if (DestroySound)
                        FindObjectOfType<SFXController>().PlaySFX(DestroySound, transform.position);

                    Destroy(Instantiate(UseParticles, coll.transform.position, Quaternion.identity));
                }
                else
                    coll.GetComponent<Creature>().SetDamage(damage, 1, true, null, true, false);
            }
            else if (TT == null || TT.Count == 0)
                if (coll.GetComponent<Container>() && coll.GetComponent<Container>().canBeDestroyedByTrap)
                    coll.GetComponent<Container>().SetDamage(1, true, false, null);
        }

        if (DestroySound)
            SFXController.Instance.PlaySFX(DestroySound, transform.position);

        // tele stays -1 when no creature was teleported, so no destination is destroyed.
        if (tele != -1)
        {
            Destroy(Instantiate(DestroyParticles, TT[tele].transform.position, Quaternion.identity), 1.2f);

            Destroy(TT[tele].gameObject);
        }

        Destroy(Instantiate(DestroyParticles, transform.position, Quaternion.identity), 1.2f);
        Destroy(gameObject);
    }
}
