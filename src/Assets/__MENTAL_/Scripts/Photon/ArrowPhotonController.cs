using Bolt;
using UnityEngine;

// Network face of an arrow (ArrowController): scene-placed trap arrows become network entities on the server,
// the owner shares whether the arrow is still flying and its transform. Offline it does nothing.
public class ArrowPhotonController : EntityBehaviour<ArrowPhotonController.IArrowState>
{
    public interface IArrowState : IState
    {
        NetworkTransform ArrowTransform { get; }
        bool Enabled { get; set; }
    }

    public bool instantiateOnAwake;

    void Start()
    {
        if (BoltNetwork.IsConnected && BoltNetwork.IsServer && instantiateOnAwake && (entity == null || !entity.IsAttached))
        {
            BoltNetwork.Attach(gameObject);
        }
    }

    public override void Attached()
    {
        state.SetTransforms(state.ArrowTransform, transform);
        if (entity.IsOwner)
        {
            state.Enabled = gameObject.activeSelf;
        }
    }

    public void ChangeEnableState(bool active)
    {
        if (BoltNetwork.IsConnected && entity && entity.IsAttached && entity.IsOwner)
        {
            state.Enabled = active;
        }
    }

    void Update()
    {
        if (BoltNetwork.IsConnected && entity && entity.IsAttached && !entity.IsOwner && !state.Enabled)
        {
            gameObject.SetActive(false);
        }
    }
}
