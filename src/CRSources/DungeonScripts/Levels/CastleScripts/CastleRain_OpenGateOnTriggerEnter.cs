/*
 * Fires the gate animator's Switch trigger each time a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class CastleRain_OpenGateOnTriggerEnter : MonoBehaviour
{
    [SerializeField] private Animator gates_anim;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            gates_anim.SetTrigger("Switch");
        }
    }

}
