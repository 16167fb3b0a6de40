/*
 * Runs a hiring point that only a Character can use, and only while the NPC's faction is Human.
 * The NPC faces a creature in range and turns back to its starting direction when there is none.
 * Using it shows the currency display and passes the controller's creature to the hiring screen.
 */
using System.Xml.Serialization;
using UnityEngine;

public class UO_Hiring:IUO
{
    GameManager GM;
    Controller ctrl;
    Creature npc;
    Vector3 defaulRotation;

    public override void Initialize()
    {
        GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
        ctrl = GetComponentInParent<Controller>();
        // Takes the first Creature found under the root object as the NPC whose faction is
        // checked.
        npc = transform.root.GetComponentInChildren<Creature>();
        defaulRotation = transform.right;
    }

    public override bool Condition(Creature t)
    {
        return t is Character && npc.faction == c.Factions.Human;
    }

    public override void OnStay()
    {
        if (target != null && ctrl != null)
        {
            // Faces along the line from the parent's position to the target.
            ctrl.Rotate(target.transform.position - transform.parent.position);
        }
    }

    void Update()
    {
        if (target == null && ctrl != null)
            ctrl.Rotate(defaulRotation);
    }

    public override void OnUse()
    {
        GM.ShowGoldAndGems(true);
        GM.SelectHiringPet(ctrl._creature);
    }
}
