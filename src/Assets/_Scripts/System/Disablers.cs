/*
 * Shows or hides this object's Image, or its Text when there is no Image, depending on whether the
 * saved input setting equals 2, with deactive inverting the result. OnEnable reads the setting and
 * applies it; FixedUpdate reapplies the same choice at a random interval of 0.5 to 1.5 seconds
 * picked on each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveIfGamepad : MonoBehaviour
{
    public bool deactive;
    public bool show;
    private Image image;
    private Text text;
    private float time;
    private float time_delay;

    public void OnEnable()
    {
        // show is read only here, so a changed setting takes effect on the next enable.
        show = PlayerPrefs.GetInt("input") == 2;
        image = GetComponent<Image>();
        time_delay = Random.Range(0.5f, 1.5f);
        if (image)
        {
            // With show set, a disabled component is turned on unless deactive is set; without
            // show, an enabled one is turned off unless deactive is set.
            if (show && image.enabled == false)
                image.enabled = !deactive;
            else if(!show && image.enabled == true)
                image.enabled = deactive;
        }
        else if (GetComponent<Text>())
        {
            text = GetComponent<Text>();
            if (show && text.enabled == false)
                text.enabled = !deactive;
            else if (!show && text.enabled == true)
                text.enabled = deactive;
        }
    }

    private void FixedUpdate()
    {
        if (Time.time > time)
        {
            if (image)
            {
                if (show && image.enabled == false)
                    image.enabled = !deactive;
                else if (!show && image.enabled == true)
                    image.enabled = deactive;
            }
            else if (text)
            {
                if (show && text.enabled == false)
                    text.enabled = !deactive;
                else if (!show && text.enabled == true)
                    text.enabled = deactive;
            }
            // The next check waits for the interval picked in OnEnable.
            time = Time.time + time_delay;
        }
        
    }


}
