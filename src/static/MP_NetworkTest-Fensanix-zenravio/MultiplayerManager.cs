/*
 * Offers only a static Instance field, with no other state or behaviour.
 */
using UnityEngine;

public class MultiplayerManager : MonoBehaviour
{
    public static MultiplayerManager Instance;
}
