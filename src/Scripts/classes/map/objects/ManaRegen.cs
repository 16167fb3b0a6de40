/*
 * Restores ST_cur of each creature inside the trigger by speed points per second while it stays.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManaRegen : MonoBehaviour
{
    public float speed;
    private void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.GetComponent<Creature>())
            coll.GetComponent<Creature>().ST_cur += Time.deltaTime * speed;
    }
}
