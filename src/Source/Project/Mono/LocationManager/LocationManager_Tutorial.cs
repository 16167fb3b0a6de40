/*
 * Holds the tutorial step in currentState, which Awake resets to helloWorld. FixedUpdate checks
 * only the useQuickAttack step: once any training dummy has lost at least six HP, it calls
 * ChangeState with talkWithMentor2. The two StartDialogue methods point the scene's DialogueSystem
 * at the mentor or trainer NPC and start a conversation. They depend on DS having been found in
 * Awake.
 */
using UnityEngine;

public class LocationManager_Tutorial : MonoBehaviour
{
    #region Vars

    [Header("States and Targets")]
    public States currentState;

    public Transform useQuickAttackTarget;
    public Transform talkWithMentor2Target;
    public Transform useStrAttackTarget;
    public Transform killWolfsTarget;
    public Transform useRunTarget;
    public Transform goToBridgeTarget;
    public Transform useShieldTarget;
    public Transform defenceBridgeTarget;//перед выходом с моста
    public Transform defenceGatesTarget;//возле ворот около точки с учителем

    [Header("NPCs")]
    public NPC NPC_Mentor;
    public NPC NPC_Trainer;

    [Header("Objects")]
    public Creature[] Dummies;

    DialogueSystem DS;

    #endregion

    private void Awake()
    {
        // Takes the first active DialogueSystem in the scene; if none exists, DS is null and both
        // StartDialogue methods fail.
        DS = FindObjectOfType<DialogueSystem>();

        // Overrides any state set in the inspector, so the tutorial always begins at helloWorld.
        currentState = States.helloWorld;
    }

    private void FixedUpdate()
    {
        switch (currentState)
        {
            case States.useQuickAttack:
                // The loop does not stop at the first match, so ChangeState runs once for each
                // damaged dummy on every physics step while this state lasts.
                foreach (var dummy in Dummies)
                {
                    // With HP_max 20, this triggers once HP_cur falls to 14 or below.
                    if (dummy.HP_cur <= dummy.HP_max - 6)
                    {
                        ChangeState(States.talkWithMentor2);
                    }
                }
                break;
        }
    }

    void ChangeState(States s)
    {
        switch (s)
        {
            case States.helloWorld:
                break;
            case States.useQuickAttack:
                break;
            case States.talkWithMentor2:
                break;
            case States.useStrAttack:
                break;
            case States.killWolfs:
                break;
            case States.useRun:
                break;
            case States.goToBridge:
                break;
            case States.useShield:
                break;
            case States.defenceBridge:
                break;
            case States.defenceGates:
                break;
        }
    }

    public void StartDialogue_Mentor()
    {
        // The target must be assigned before StartDialogue so the dialogue uses this NPC.
        DS.target = NPC_Mentor;
        DS.StartDialogue();
    }
    public void StartDialogue_Trainer()
    {
        DS.target = NPC_Trainer;
        DS.StartDialogue();
    }

    public enum States
    {
        helloWorld,
        useQuickAttack,
        talkWithMentor2,
        useStrAttack,
        killWolfs,
        useRun,
        goToBridge,
        useShield,
        defenceBridge,
        defenceGates,
    }
}
