/*
 * Animator state behaviours that hold a boss in place during an attack. On entry they set the
 * Controller's staing to 0 and call BossAI.ChangeRigidType(2), and on exit they set staing to 1
 * and call ChangeRigidType(0). MB_Staing also stops the AIController's movement on entry and
 * restarts it on exit, and with lockOnUpdate it reapplies the entry settings every frame.
 * MB_StaingRunAttack leaves AI movement alone and instead watches ahead for an obstacle that ends
 * the charge.
 */
using UnityEngine;

public class MB_Staing : StateMachineBehaviour
{
    public bool lockOnUpdate;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.GetComponent<Controller>().staing = 0;
        animator.gameObject.GetComponent<BossAI>().ChangeRigidType(2);
        animator.GetComponent<AIController>()._ai.canMove = false;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Reapplied every frame, so any change to these values during the state is overwritten.
        if (lockOnUpdate)
        {
            animator.gameObject.GetComponent<Controller>().staing = 0;
            animator.gameObject.GetComponent<BossAI>().ChangeRigidType(2);
            animator.GetComponent<AIController>()._ai.canMove = false;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.GetComponent<Controller>().staing = 1;
        animator.gameObject.GetComponent<BossAI>().ChangeRigidType(0);
        animator.GetComponent<AIController>()._ai.canMove = true;
    }
}

public class MB_StaingRunAttack : MB_Staing
{

    /// <summary>
    /// Becomes true after the first hit, so the trigger and the shake fire only once per state
    /// entry.
    /// </summary>
    bool ready;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ready = false;
        animator.gameObject.GetComponent<Controller>().staing = 0;
        animator.gameObject.GetComponent<BossAI>().ChangeRigidType(2);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!ready)
        {
            // Casts 2.2 units along the transform's right axis against the layer mask. The first
            // hit sets attackRunStop and shakes the scene with a strength of 0.75.
            RaycastHit2D find = Physics2D.Raycast(animator.transform.position,
            animator.transform.right, 2.2f, 35651840);

            if (find)
            {
                animator.SetTrigger("attackRunStop");
                animator.GetComponent<BossAI>()?.ShakeScene(0.75f);
                ready = true;
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Unlike the base exit, this leaves the AI's canMove untouched, because this entry never
        // turned it off.
        ready = true;
        animator.gameObject.GetComponent<Controller>().staing = 1;
        animator.gameObject.GetComponent<BossAI>().ChangeRigidType(0);
    }
}
