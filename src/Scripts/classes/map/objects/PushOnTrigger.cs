/*
 * Pushes any other Controller that enters the trigger away from the owning controller, or from
 * this object if there is none, and can otherwise damage containers.
 */
using UnityEngine;

public class PushOnTrigger : MonoBehaviour
{
    public float pushPower = 5;
    Controller parentController;
    public float containersDamage;
    public void Awake()
    {
        parentController = GetComponentInParent<Controller>();
    }
    public void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.TryGetComponent(out Controller cont))
        {
            // The owner's own controller is not pushed and falls through to the container check.
            if (parentController == null || cont != parentController)
            {
                cont.PushMeFromPoint(parentController ? parentController.transform.position : transform.position, pushPower);
                // Returning here means a pushed collider never takes container damage from the
                // same contact.
                return;
            }
        }
        if(containersDamage > 0 && collision.TryGetComponent(out Container container))
        {
            container.SetDamage(containersDamage, true);
        }
    }
}
