/*
 * A thrown boss hammer. When enabled it locks onto the local player and flies toward them, either
 * tracking them or heading for where they first stood, until its timer passes timeToActive. It
 * then flies back to its parent, notifies the paladin boss and disables itself. A coroutine deals
 * area damage every 0.3 s and is the only thing that advances the timer; touching a creature of
 * the target faction deals 3 damage.
 */
using System.Collections;
using UnityEngine;

public class PaladinHummer : MonoBehaviour
{
    public Transform hummer, parent;
    public c.Factions targetFaction;
    public float timeToActive;
    public bool follow;

    Rigidbody2D rigid;
    Vector3 targetPos;
    Transform targetTransform;
    private float time;

    private void OnEnable()
    {
        // Targets the local player if the game manager has one, and otherwise any Character in the
        // scene.
        targetTransform = ((GameManager.Instance && GameManager.Instance.Player_Mine() ? GameManager.Instance.Player_Mine() : FindObjectOfType<Character>()) as Behaviour).transform;
        targetPos = targetTransform.position;
        time = 0;
        if (rigid == null)
        {
            rigid = GetComponent<Rigidbody2D>();
        }
        StartCoroutine(TimedDamage());
    }
    void Update()
    {
        if (time < timeToActive)
        {
            if (follow)
            {
                rigid.velocity = (targetTransform.position - transform.position) * 50 * Time.deltaTime;
            }
            else
            {
                rigid.velocity = (targetPos - transform.position) * 120 * Time.deltaTime;
            }
        }
        else
        {
            rigid.velocity = (parent.position - transform.position) * 150 * Time.deltaTime;
            // Arrival means within about 0.71 units (squared distance 0.5).
            if((parent.position - transform.position).sqrMagnitude < 0.5f)
            {
                StopCoroutine(TimedDamage());
                (parent as Component).GetComponent<BossAI_Paladin>().HummerSkillEvent();
                gameObject.SetActive(false);
            }
        }

        // Spins the head by 45 degrees per frame.
        hummer.Rotate(hummer.forward, 45);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        SendDamage(collision, 3); 
    }

    private void SendDamage(Collider2D c, float damage)
    {
        // Creatures of other factions fall through to the container check.
        if (c.GetComponent<Creature>() && c.GetComponent<Creature>().faction == targetFaction)
        {
            c.GetComponent<Creature>().SetDamage(damage);
        }
        else
        if (c.GetComponent<Container>())
        {
            c.GetComponent<Container>().SetDamage(1, false);
        }
    }

    IEnumerator TimedDamage()
    {
        while (gameObject.activeInHierarchy)
        {
            // Caps the outbound phase at 10 timer units.
            if(timeToActive > 10)
            {
                timeToActive = 10;
            }
            foreach (var item in Physics2D.OverlapCircleAll(transform.position, 1.45f))
            {
                SendDamage(item, 0.5f);
            }
            // time grows by 0.3 per tick, so a timeToActive of 3 means about ten ticks of area
            // damage before the return.
            time += 0.3f;
            yield return new WaitForSeconds(0.3f);
        }
    }
}
