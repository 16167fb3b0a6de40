/*
 * Animator state behaviour that pins a character in place for the state's duration. On entry it
 * stops the Rigidbody2D, turns off Controller movement and any AIBase movement, and can switch on
 * collision damage and immortality. On exit, when disableOnExit is set, it undoes these changes
 * and snaps the object back to its entry position if it ended up overlapping a solid collider.
 */
using UnityEngine;
using Pathfinding;

public class LockMove : StateMachineBehaviour
{
    public bool disableOnExit = true;

    public bool changeBodyType;

    public bool damageOnCollisionEnter;

    public bool immortal;

    /// <summary>
    /// Position from the last entry that had no overlap. It keeps the value from an earlier entry
    /// when the current one overlaps, and stays zero until one is first recorded.
    /// </summary>
    private Vector2 oldPosition;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        // A spot is recorded as the return point only when no collider on the layer mask lies
        // within 0.2 units of it.
        if (!Physics2D.OverlapCircle(animator.transform.position, 0.2f, 2097408))
            oldPosition = animator.transform.position;

        if (changeBodyType)
        {
            animator.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            if (animator.GetComponent<AIBase>())
            {
                animator.GetComponent<AIBase>().enableRotation = false;
                animator.GetComponent<AIBase>().canMove = false;
            }
        }

        animator.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        animator.GetComponent<Controller>().canMove = false;
        // Animation runs on the physics step while the character is locked and goes back to Normal
        // on exit. Mass is set to 1 here and to 0.01 on exit.
        animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
        animator.GetComponent<Rigidbody2D>().mass = 1;

        if (damageOnCollisionEnter)
        {
            animator.GetComponent<Controller>().damageOnColliderEnter = true;
        }
        if (immortal)
        {
            animator.GetComponent<Controller>()._creature.Immortal = true;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (disableOnExit)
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

            if (damageOnCollisionEnter)
            {
                animator.GetComponent<Controller>().damageOnColliderEnter = false;
            }

            if (immortal)
            {
                animator.GetComponent<Controller>()._creature.Immortal = false;
            }

            Collider2D find = Physics2D.OverlapCircle(animator.transform.position, 0.1f, 35651840);

            // A zero value counts as "never recorded", so an object that entered at the origin is
            // not moved back. Trigger colliders do not count as an overlap.
            if (oldPosition != Vector2.zero && find && !find.isTrigger)
                animator.transform.position = oldPosition;
        }
    }
}
