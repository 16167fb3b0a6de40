/*
 * When the object is enabled, destroys it if the player already owns its dropped item, either in
 * the inventory or worn in the matching head, body, weapon or shield slot. Each check looks up the
 * object tagged "Player" and its Character again. The checks run only when an ItemDrop with a
 * non-null item is present.
 */
using UnityEngine;

public class ItemDrop_IfPlayerHavent : MonoBehaviour
{
    private void OnEnable()
    {
        bool NeedDestroy = false;
        if (GetComponent<ItemDrop>())
        {
            SO_Item item = GetComponent<ItemDrop>().item;
            if (item)
            {
                // Equipment slots are compared with ==, which for Unity objects means the same
                // instance. A separate copy of the same item does not match.
                if (GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().InventoryContainsItem(item))
                {
                    NeedDestroy = true;
                }
                else
                {
                    if (item is SO_ItemHead)
                    {
                        if (GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().Head == (SO_ItemHead)item)
                        {
                            NeedDestroy = true;
                        }
                    }
                    else
                    {
                        if (item is SO_ItemBody)
                        {
                            if (GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().Body == (SO_ItemBody)item)
                            {
                                NeedDestroy = true;
                            }
                        }
                        else
                        {
                            if (item is SO_ItemWeapon)
                            {
                                if (GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().Weapon == (SO_ItemWeapon)item)
                                {
                                    NeedDestroy = true;
                                }
                            }
                            else
                            {
                                if (item is SO_ItemShield)
                                {
                                    if (GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().Shield == (SO_ItemShield)item)
                                    {
                                        NeedDestroy = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        if (NeedDestroy)
        {
            // Destroys the whole drop object at the end of the frame, not just this component.
            Destroy(gameObject);
        }
    }
}
