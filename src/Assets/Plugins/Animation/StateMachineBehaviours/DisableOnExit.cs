/*
 * Deactivates the animator's GameObject once the animation state carrying this behaviour exits.
 */
using UnityEngine;

public class DisableOnExit : StateMachineBehaviour {

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {
        animator.gameObject.SetActive(false);
    }
}
