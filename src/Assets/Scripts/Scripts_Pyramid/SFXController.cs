/*
 * Plays one-shot sound effects on one AudioSource, with volume read from the "sound" pref. Some
 * PlaySFX overloads pick a random clip from an array, and others fade volume with distance from
 * this object, optionally after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SFXController : MonoBehaviour
{
    static public SFXController Instance;

    private void Awake()
    {
        Instance = this;
        AS = GetComponent<AudioSource>();
        // Volume is taken from the "sound" pref, defaulting to 0.8.
        AS.volume = PlayerPrefs.GetFloat("sound", 0.8f);
    }

    public SFX_ContainerCreatures creaturesSFX = new SFX_ContainerCreatures();
    
    public AudioClip DefMenuSound;

    AudioSource AS;

    public void ChangeVolumeSound(float value)
    {
        AS.volume = value;
    }

    public void PlaySFX(AudioClip clip)
    {
        if (clip != null)
        {
            AS.PlayOneShot(clip);
        }
    }

    public void PlaySFX(AudioClip[] clip)
    {
        if (clip == null || clip.Length == 0)
        { return; }
        if (clip.Length == 1)
        {
            AS.PlayOneShot(clip[0]);
        }
        else
        {
            // Several clips give a random one each call; Random.Range with ints excludes the upper
            // bound, so every index can be chosen.
            AS.PlayOneShot(clip[Random.Range(0, clip.Length)]);
        }
    }

    public void PlaySFX(AudioClip[] clip, Vector2 position, float delay = 0, float volume = 1)
    {
        if (clip == null || clip.Length == 0)
        { return; }
        if (delay == 0)
        {
            // Squared distance is compared with 36, so sounds within 6 units play; volume falls
            // linearly with squared distance, e.g. 3 units gives 9, so 1 - 9/36 = 0.75 times the
            // volume argument.
            float distance = ((Vector2)transform.position - position).sqrMagnitude;
            if (distance < 36)
            {
                if (clip.Length == 1)
                {
                    AS.PlayOneShot(clip[0], (1 - distance / 36) * volume);
                }
                else
                {
                    AS.PlayOneShot(clip[Random.Range(0, clip.Length)], (1 - distance / 36) * volume);
                }
            }
        }
        else
        {
            StartCoroutine(PlaySFXDelay(clip, position, delay));
        }
    }

    /// <summary>
    /// After the delay the distance is measured from this object's position at that moment, and
    /// volume is scaled only by that distance.
    /// </summary>
    public IEnumerator PlaySFXDelay(AudioClip[] clip, Vector2 position, float delay)
    {        
        yield return new WaitForSeconds(delay);
        float distance = ((Vector2)transform.position - position).sqrMagnitude;
        if (distance < 36)
        {
            if (clip.Length == 1)
            {
                AS.PlayOneShot(clip[0], 1 - distance / 36);              
            }
            else
            {
                AS.PlayOneShot(clip[Random.Range(0, clip.Length)], 1 - distance / 36);
            }
        }
    }

    public void PlaySFX(AudioClip clip, Vector2 position)
    {
        if (clip != null)
        {
            float distance = ((Vector2)transform.position - position).sqrMagnitude;
            if (distance < 36)
            {
                AS.PlayOneShot(clip, (1 - distance / 36));
            }
        }
    }
}

/// <summary>
/// Serializable so these clips can be set in the Inspector as part of SFXController.
/// </summary>
[System.Serializable]
public class SFX_ContainerCreatures
{
    public AudioClip dodgeSound;
}
