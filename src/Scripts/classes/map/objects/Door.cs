/*
 * A two-state door that shows either its Opened or its Closed object and toggles when used, unless
 * it needs a key. Its trigger tells the game manager which keyless door the player is standing in,
 * and every enter and exit asks the manager to recheck doors.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    bool opened;
    public bool needKey;
    public GameObject Opened;
    public GameObject Closed;
    public AudioClip UseDoorSound;
    GameManager gm;
    void Awake()
    {
        // Starts closed, since opened defaults to false.
        UpdateDoor();

        // gm is set in Awake, which Unity runs before any trigger callback reads it.
        if (!gm)
            gm = GameManager.Instance ?? GameObject.FindObjectOfType<GameManager>();
    }
    public void UseDoor()
    {
        if (!needKey)
        {
            opened = !opened;
            UpdateDoor();
            if (UseDoorSound != null && SFXController.Instance)
                SFXController.Instance.PlaySFX(UseDoorSound, SFXController.Instance.transform.position);
        }
    }
    public void UpdateDoor()
    {
        Opened.SetActive(opened);
        Closed.SetActive(!opened);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Player") && !needKey)
        {
            gm.doorObj = this;
        }
        gm.CheckDoors();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Leaving clears the reference even when it points at another door.
            gm.doorObj = null;
        }
        gm.CheckDoors();
    }
}
