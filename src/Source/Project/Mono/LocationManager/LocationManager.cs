/*
 * Base class whose OnPlayerInstanced hook does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class LocationManager : MonoBehaviour
{
    public virtual void OnPlayerInstanced(GameObject Player)
    {

    }
}
