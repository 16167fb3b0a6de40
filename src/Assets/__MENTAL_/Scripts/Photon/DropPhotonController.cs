/*
 * Keeps a Bolt entity's state and the ItemDrop on the same object in step. The owner fills the
 * state as soon as it is attached, and WriteData may be called again later. A proxy reads the
 * state only once, in Attached, and builds its drop only when the state carries an item path or a
 * non-zero value. A pickup ends differently on each side: the owner destroys the network object,
 * while a proxy sets taken and hides its own copy.
 */
using Bolt;
using UnityEngine;

// Network face of a drop (ItemDrop): the owner writes the item, value and flags into the state, the others build
// the drop from it; picking it up removes it everywhere. Offline a pickup just hides the drop.
public class DropPhotonController : EntityBehaviour<DropPhotonController.IDropState>
{
    public interface IDropState : IState
    {
        string itemPath { get; set; }
        int value { get; set; }
        /// <summary>
        /// Holds the ItemDrop.DropEffect value cast to int; Attached casts it back.
        /// </summary>
        int effect { get; set; }
        bool isRecipe { get; set; }
        bool isPlayerDrop { get; set; }
        /// <summary>
        /// Set by a proxy that picks the drop up.
        /// </summary>
        bool taken { get; set; }
    }

    ItemDrop drop;
    /// <summary>
    /// Fetched on first use and then kept; Unity's null test also fetches again after the component
    /// has been destroyed.
    /// </summary>
    ItemDrop Drop
    {
        get
        {
            if (!drop)
            {
                drop = GetComponent<ItemDrop>();
            }
            return drop;
        }
    }

    public override void Attached()
    {
        if (entity.IsOwner)
        {
            WriteData();
        }
        else if (!string.IsNullOrEmpty(state.itemPath) || state.value != 0)
        {
            // A proxy whose state has no item path and a value of 0 builds nothing and keeps the
            // drop as the prefab made it.
            Drop.InitRPC(state.itemPath, state.value, (ItemDrop.DropEffect)state.effect);
            Drop.isPlayerDrop = state.isPlayerDrop;
            if (state.isRecipe)
            {
                Drop.SetAsRecipe();
            }
        }
    }

    public void WriteData()
    {
        // Offline play, an unattached entity and proxies all return here, so only the owner's
        // state is ever written.
        if (!BoltNetwork.IsConnected || !entity.IsAttached || !entity.IsOwner)
        {
            return;
        }
        // A drop without an item stores an empty path.
        state.itemPath = Drop.item ? Drop.item.savingObjectPath : "";
        state.value = Drop.Value;
        state.effect = (int)Drop.effect;
        state.isRecipe = Drop.recipe;
        state.isPlayerDrop = Drop.isPlayerDrop;
    }

    public void OnGetItem()
    {
        if (BoltNetwork.IsConnected && entity.IsAttached)
        {
            if (entity.IsOwner)
            {
                BoltNetwork.Destroy(gameObject);
            }
            else
            {
                // Only the owner destroys the entity; a proxy records the pickup in taken and
                // hides its local copy.
                state.taken = true;
                gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
