/*
 * Animator state behaviour that calls InitFinish on the object's BossAI_M_Butcher, if it has one,
 * when leaving its state.
 */
using UnityEngine;

public class MB_StartFight : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.gameObject.GetComponent<BossAI_M_Butcher>())
        {
            animator.gameObject.GetComponent<BossAI_M_Butcher>().InitFinish();
        }
    }
}
