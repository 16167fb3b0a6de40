/*
 * Torch that can be taken while lit, or relit with a torch item from the user's inventory. A
 * hidden network drop of torchItem is created once and added to the game manager's item list.
 * Taking the torch moves and initializes that drop and hands it to loot creation, while relighting
 * removes the item from the inventory and shows a popup. Online, the owner writes the lit state
 * into the shared CustomBool and other peers read it back.
 */
using UnityEngine;

/// <summary>
/// Взаимодействие с факелом - зажечь, потушить или получить факел.
/// </summary>
public class UO_Torch : IUO
{
    /// <summary>
    /// Модель активного факела (с огнем).
    /// </summary>
    public GameObject activeTorch;
    private GameObject torchDrop;
    /// <summary>
    /// Предмет, полученный при включенном состоянии факела.
    /// </summary>
    public SO_Item torchItem;
    /// <summary>
    /// Состояние факела горит ли пламя.
    /// </summary>
    public bool active = false;
    /// <summary>
    /// Загрузка может быть сделана вручную, основа - PickLocaitonsController
    /// </summary>
    public bool manualLoaded = false;
    /// <summary>
    /// Вероятность загарания факела.
    /// </summary>
    [Range(0f, 1f)] public float activateChance = 0.5f;

    public override void Initialize()
    {
        // Unless placement was done manually, the torch lights with probability activateChance;
        // for example, 0.5 lights about half of them.
        if (!manualLoaded && Random.value < activateChance)
            active = true;

        Initialize(active);

        BoltController = GetComponent<UsableObjectPhotonController>();
        // The owner publishes its own roll, while non-owners discard theirs and re-apply the
        // owner's value.
        if (BoltNetwork.IsConnected && BoltController && BoltController.entity && BoltController.entity.IsAttached)
        {
            if (BoltController.entity.IsOwner)
                BoltController.state.CustomBool = active;
            else
                Initialize(BoltController.state.CustomBool);
        }
    }

    public void Initialize(bool active)
    {
        this.active = active;
        activeTorch.SetActive(active);

        // The drop is created only once and stays disabled until the torch is taken.
        if (!torchDrop)
        {
            torchDrop = torchItem.CreateNetworkDrop();
            GameManager.Instance.allItems.Add(torchDrop.GetComponent<ItemDrop>());
            torchDrop.SetActive(false);
        }
    }
    public void OnUseDisable()
    {
        active = false;
        activeTorch.SetActive(false);

        // Turns the torch off and, when the target is a confirmed Character carrying torchItem,
        // removes torchItem from it.
        if (target && target.BoltConfirm && target is Character && ((Character)target).InventoryContainsItem(torchItem))
            ((Character)target).RemoveItem(torchItem);
    }
    public override bool Condition(Creature t)
    {
        // Online, only creatures whose entity this peer owns may use it; otherwise the torch must
        // be lit or the Character must carry torchItem.
        if (BoltNetwork.IsConnected && !t.BoltEntityCreature.entity.IsOwner)
            return false;

        return active || (t is Character && ((Character)t).InventoryContainsItem(torchItem));
    }
    public override void OnUse()
    {
        if (active)
        {
            activeTorch.SetActive(false);
            if (!torchDrop)
            {
                torchDrop = torchItem.CreateNetworkDrop();
                GameManager.Instance.allItems.Add(torchDrop.GetComponent<ItemDrop>());
                torchDrop.SetActive(false);
            }
            torchDrop.transform.position = transform.position;
            torchDrop.GetComponent<ItemDrop>().Init(0.1f);
            // When online and attached, the drop is marked as a player drop in network state.
            if (BoltNetwork.IsConnected && torchDrop.GetComponent<DropPhotonController>().entity.IsAttached)
                torchDrop.GetComponent<DropPhotonController>().state.isPlayerDrop = true;

            System.Collections.Generic.List<GameObject> dropItems = new System.Collections.Generic.List<GameObject>();
            dropItems.Add(torchDrop);
            GameManager.Instance.CreateLoot(dropItems, transform.position);
        }
        else if (target is Character && ((Character)target).InventoryContainsItem(torchItem))
        {
            ((Character)target).RemoveItem(torchItem);
            // Relighting after the item was removed; any case other than these two returns before
            // active is toggled.
            activeTorch.SetActive(true);
            if (torchDrop)
                torchDrop.GetComponentInChildren<ItemDrop>().isPlayerDrop = true;
            GameManager.Instance.GetComponentInChildren<PopupTextManager>().CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), 
                SmartLocalization.LanguageManager.Instance.GetTextValue("uo_torchOn"), Color.magenta, 1.3f);
        }
        else
            return;

        active = !active;
    }
    public override void DisableIUO()
    {
        activeTorch.SetActive(false);
    }
}
