using Bolt;
using UnityEngine;

// Network face of the Pumpkinhead boss: the owner shares the boss level and each attack trigger, the other machines
// replay the trigger on their animator. Offline nothing is sent.
public class BossNetworkCtrl_Pumpkinhead : EntityBehaviour<BossNetworkCtrl_Pumpkinhead.IBossPumpkinheadState>
{
    public interface IBossPumpkinheadState : IState
    {
        int Lvl { get; set; }
        string AttackTrigger { get; set; }
        int AttackCount { get; set; }
    }

    int playedAttacks;

    public void SendAttackEvent(string trigger)
    {
        if (!BoltNetwork.IsConnected || !entity.IsAttached || !entity.IsOwner)
        {
            return;
        }
        state.AttackTrigger = trigger;
        state.AttackCount++;
        playedAttacks = state.AttackCount;
    }

    public override void Attached()
    {
        if (!entity.IsOwner)
        {
            GetComponent<Creature>().lvl = state.Lvl;
            playedAttacks = state.AttackCount;
        }
    }

    void Update()
    {
        if (BoltNetwork.IsConnected && entity && entity.IsAttached && !entity.IsOwner && state.AttackCount != playedAttacks)
        {
            playedAttacks = state.AttackCount;
            GetComponent<Animator>().SetTrigger(state.AttackTrigger);
        }
    }
}
