/*
 * When enabled, sets the AudioSource on this object or a child to the saved sound volume,
 * defaulting to 1.
 */
using UnityEngine;

public class AudioVolume : MonoBehaviour
{
    private void OnEnable()
    {
        if (GetComponentInChildren<AudioSource>())
        {
            ChangeVolume(PlayerPrefs.GetFloat("sound", 1f));
        }
    }

    public void ChangeVolume(float value)
    {
        GetComponentInChildren<AudioSource>().volume = value;
    }
}
