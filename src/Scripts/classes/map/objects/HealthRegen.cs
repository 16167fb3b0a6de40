/*
 * Heals each creature inside the trigger by speed points per second while it stays there.
 */
using UnityEngine;

public class HealthRegen : MonoBehaviour
{
    public float speed;
    private void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.GetComponent<Creature>())
            coll.GetComponent<Creature>().HP_cur += Time.deltaTime * speed;
    }
}
