/*
 * Holds three Inspector-filled string arrays that split product entries into non-consumable,
 * consumable and an alternative consumable list; it has no behavior of its own.
 */
using UnityEngine;

public class PurchaseManagerData : MonoBehaviour
 {
    [Tooltip("Не многоразовые товары. Больше подходит для отключения рекламы и т.п.")]
    public string[] NC_PRODUCTS = null;

    [Tooltip("Многоразовые товары. Больше подходит для покупки игровой валюты и т.п.")]
    public string[] C_PRODUCTS = null;

    [Tooltip("Многоразовые товары. Альтернативный вариант для бесплатной ios-версии")]
    public string[] C_PRODUCTS_iosFREE = null;
}
