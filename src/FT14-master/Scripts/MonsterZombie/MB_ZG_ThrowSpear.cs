using UnityEngine;

/// <summary>
/// 좀비 돌전사 던지기 패턴(공격) - 애니메이터
/// </summary>
public class MB_ZG_ThrowSpear : StateMachineBehaviour
{
    public events Evnt;

    /// <summary>
    /// Runs on entering the state. The Animator's object must carry BossAI_H_ZombieGuardian, or
    /// GetComponent returns null and the call throws.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (Evnt)
        {
            case events.throwSpear:
                animator.GetComponent<BossAI_H_ZombieGuardian>().ThrowSpear();
                break;
            case events.getSpear:
                animator.GetComponent<BossAI_H_ZombieGuardian>().ResetThrowSpear();
                break;
        }
    }

    public enum events
    {
        throwSpear,
        getSpear
    }
}
