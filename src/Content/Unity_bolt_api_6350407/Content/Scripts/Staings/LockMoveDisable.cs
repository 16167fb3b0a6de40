/*
 * Animator state behaviour that, on entering its state, restores the movement LockMove freezes:
 * dynamic body, AI movement and rotation, Controller movement, Normal update mode and 0.01 mass.
 * It leaves collision damage and immortality as they are.
 */
using UnityEngine;
using Pathfinding;

public class LockMoveDisable : StateMachineBehaviour
{
    public bool changeBodyType;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (changeBodyType)
        {
            animator.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            if (animator.GetComponent<AIBase>())
            {
                animator.GetComponent<AIBase>().enableRotation = true;
                animator.GetComponent<AIBase>().canMove = true;
            }
        }

        animator.GetComponent<Controller>().canMove = true;
        animator.updateMode = AnimatorUpdateMode.Normal;
        animator.GetComponent<Rigidbody2D>().mass = 0.01f;
    }
}
