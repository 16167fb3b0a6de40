/*
 * Shop trigger on an NPC: using it opens the sell display, and it is allowed only while the NPC
 * found under the same root has the Human faction. While a target is set, OnStay turns the parent
 * Controller toward it; once the target clears, Update stops the body and turns it back.
 */
using UnityEngine;

/// <summary>
/// Колейдер торговли.
/// </summary>
public class UO_Shop : IUO
{
    private GameManager GM;
    /// <summary>
    /// Контроллер игрока.
    /// </summary>
    private Controller ctrl;
    private NPC npc;
    /// <summary>
    /// Начальный поворот.
    /// </summary>
    private Vector3 defaulRotation; 

    public override void Initialize()
    {
        GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
        ctrl = GetComponentInParent<Controller>();
        npc = transform.root.GetComponentInChildren<NPC>();
        // This is a direction, not angles, because Update passes it straight to Rotate.
        defaulRotation = transform.right;
    }
    public override bool Condition(Creature t)
    {
        return npc.faction == c.Factions.Human;
    }
    public override void OnStay()
    {
        if (target != null && ctrl != null)
            ctrl.Rotate(target.transform.position - transform.parent.position, false);
    }
    void Update()
    {
        if (target == null && ctrl != null)
        {
            ctrl.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            ctrl.Rotate(defaulRotation, false);
        }
    }
    public override void OnUse()
    {
        GM.DisplaySell();
    }
}
