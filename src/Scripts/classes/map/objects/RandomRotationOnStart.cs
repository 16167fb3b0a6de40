/*
 * Start turns the object by a random 0 to 359 degrees.
 */
using UnityEngine;

public class RandomRotationOnStart : MonoBehaviour
{
    void Start()
    {
        transform.Rotate(transform.forward, Random.Range(0, 360));
    }
}
