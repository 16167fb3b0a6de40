using UnityEngine;
using UnityEngine.Events;

// A trigger zone that fires its event when a player walks in (the Paladin's arena entrance calls InitBoss), once.
public class TriggerEvent : MonoBehaviour
{
    public string targetTag = "Player";
    public bool once = true;
    public UnityEvent onEnter = new UnityEvent();

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag(targetTag))
        {
            return;
        }
        onEnter.Invoke();
        if (once)
        {
            gameObject.SetActive(false);
        }
    }
}
