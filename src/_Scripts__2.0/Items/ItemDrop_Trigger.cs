/*
 * Forwards 2D trigger enter and exit events from this collider to the nearest ItemDrop on itself
 * or a parent. It caches the ItemDrop when enabled and looks it up again whenever the cached
 * reference is null.
 */
using UnityEngine;

public class ItemDrop_Trigger : MonoBehaviour
{
    private ItemDrop ID;

    private void OnEnable()
    { 
        ID = transform.GetComponentInParent<ItemDrop>();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (ID == null)
        {
            ID = transform.GetComponentInParent<ItemDrop>();
        }
        ID.OnTriggerExit2D_Function(collision);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (ID == null)
        {
            ID = transform.GetComponentInParent<ItemDrop>();
        }
        ID.OnTriggerEnter2D_Function(collision);
    }
}
