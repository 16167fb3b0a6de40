/*
 * Holds a blood stain's networked poison flag and colour. The owner writes both through
 * SendChangeBloodEvent, and the other machines copy them onto the renderer and the PoisonTrigger
 * when the entity attaches and then every frame while connected. The SR and RS getters find their
 * components lazily, and DisableAfter hides the stain on a timer.
 */
using Bolt;
using UnityEngine;

// Network face of a pooled blood stain: its renderer and sprite picker for BloodManager, and the poison flag that
// the owner shares so every machine colours the stain and poisons with it alike.
public class BloodPhotonController : EntityBehaviour<BloodPhotonController.IBloodState>
{
    public interface IBloodState : IState
    {
        bool Poison { get; set; }
        Color BloodColor { get; set; }
    }

    SpriteRenderer sr;
    public SpriteRenderer SR
    {
        get
        {
            if (!sr)
            {
                // Looks on this object first and then in its children; the result is cached once
                // found.
                sr = GetComponent<SpriteRenderer>() ?? GetComponentInChildren<SpriteRenderer>();
            }
            return sr;
        }
    }

    RandomSprite rs;
    public RandomSprite RS
    {
        get
        {
            if (!rs)
            {
                rs = GetComponent<RandomSprite>() ?? gameObject.AddComponent<RandomSprite>();
            }
            return rs;
        }
    }

    public void SendChangeBloodEvent(bool poison)
    {
        if (!BoltNetwork.IsConnected || !entity.IsAttached)
        {
            return;
        }
        if (entity.IsOwner)
        {
            state.Poison = poison;
            // The colour sent is whatever the renderer shows at this moment, so set the colour
            // before calling this.
            state.BloodColor = SR.color;
        }
    }

    public void DisableAfter(float time)
    {
        // Cancelling first means a repeated call restarts the timer instead of scheduling a second
        // hide.
        CancelInvoke("Disable");
        Invoke("Disable", time);
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }

    public override void Attached()
    {
        if (!entity.IsOwner)
        {
            ApplyState();
        }
    }

    void Update()
    {
        if (BoltNetwork.IsConnected && entity.IsAttached && !entity.IsOwner)
        {
            ApplyState();
        }
    }

    void ApplyState()
    {
        SR.color = state.BloodColor;
        if (GetComponent<PoisonTrigger>())
        {
            GetComponent<PoisonTrigger>().UsePoisoning = state.Poison;
        }
    }
}
