/*
 * Runs a talk trigger for an NPC. Initialize finds the scene's DialogueSystem, the parent NPC and
 * its controller, and stores the starting facing direction. The NPC turns toward a creature in
 * range and turns back when there is none. Using the trigger starts the dialogue, and leaving
 * closes it.
 */
using System.Xml.Serialization;
using UnityEngine;

public class UO_Dialogue : IUO
{
    NPC npc;
    Controller ctrl;

    DialogueSystem DS;

    public override void Initialize()
    {
        DS = FindObjectOfType<DialogueSystem>();
        npc = GetComponentInParent<NPC>();
        ctrl = npc.GetComponent<Controller>();
        // The facing is stored once, at initialization, as the object's right direction.
        defaulRotation = transform.right;
    }

    void Update()
    {
        if(target == null && ctrl != null && useDefRotation)
            ctrl.Rotate(defaulRotation);
    }

    public override bool Condition(Creature t)
    {
        // Talking is blocked during a fight or an open dialogue, and when the NPC's index is out
        // of range; with 3 nodes only indexes 0 to 2 work, and -1 turns talking off.
        return !npc.atFight && !DS.show && npc.dialogueIndex >= 0 && npc.dialogueIndex < npc.Nodes.Length;
    }

    public override void OnStay()
    {
        if (target)
            ctrl.Rotate(target.transform.position - ctrl.transform.position);
    }

    /// <summary>
    /// DS.target must be set before StartDialogue so the dialogue opens for this NPC.
    /// </summary>
    public override void OnUse()
    {
        SetTarget();
        DS.StartDialogue();
    }

    public override void OnExit()
    {
        CloseDialogue();
    }

    public bool useDefRotation = true;
    public Vector3 defaulRotation;

    public void SetTarget()
    {
        DS.target = npc;
    }

    public void CloseDialogue()
    {
        DS.CloseDialog(npc);
    }
}
