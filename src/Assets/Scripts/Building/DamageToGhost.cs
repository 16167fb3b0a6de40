/*
 * Declares a 2D trigger-entry handler whose body is empty.
 */
using UnityEngine;

public class DamageToGhost : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D coll) {
        
    }
}
