/*
 * Links the volume sliders in a settings screen to MusicController and SFXController and plays a
 * short sample sound when sound volume changes. Controllers are found lazily the first time
 * ChangeVolume runs and kept for later calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SoundManager : MonoBehaviour
{
    #region Objects
    [Header("Objects")]
    public Slider soundSlider;
    public Slider musicSlider;
    public AudioClip sound;

    [Header("Settings")]
    [Range(0f, 1f)]
    public float soundVolume = 1f;
    [Range(0f, 1f)]
    public float musicVolume = 1f;
    #endregion

    #region Get Components
    SoundManager Instance;
    MusicController MC;
    SFXController SC;
    GameManager GM;
    #endregion

    #region OnEnable & OnDisable
    void OnEnable()
    {    
    }

    void OnDisable()
    {
    }
    #endregion

    #region Load/Save Volume
    void LoadSoundVolume()
    {
        // Fills the sliders from the saved "sound" and "music" prefs.
        soundSlider.value = PlayerPrefs.GetFloat("sound", 1f);
        musicSlider.value = PlayerPrefs.GetFloat("music", 0.65f);
    }

    // Сохранение звука
    void SaveSoundVolume()
    {
        //Загрузка объектов на сцене
        AudioVolume[] objVolumeScript = FindObjectsOfType<AudioVolume>();

        //Если есть объекты
        if (objVolumeScript.Length != 0)
        {
            //Цикл для каждого объекта
            foreach (AudioVolume objScript in objVolumeScript)
            {
                //Ставим наш звук
                objScript.ChangeVolume(soundSlider.value);
            }
        }
    }
    #endregion

    #region Change Volume
    public void ChangeVolume()
    {
        StartCoroutine(SFX_delay());

        // FindObjectOfType searches the loaded scenes, so the results are cached and the search
        // repeats only while a reference is still missing.
        if (!MC)
        {
            MC = FindObjectOfType<MusicController>();
        }
        if (!SC)
        { 
            SC = FindObjectOfType<SFXController>(); 
        }
        if (!GM)
        { 
            GM = FindObjectOfType<GameManager>(); 
        }
        // With no MusicController found, neither volume is applied.
        if (!MC)
        {
            return;
        }
        MC.ChangeVolumeMusic(musicSlider.value);
        SC.ChangeVolumeSound(soundSlider.value);
    }

    IEnumerator SFX_delay()
    {   
        // Real-time wait, so the sample also plays while Time.timeScale is zero, as in a paused
        // game.
        yield return new WaitForSecondsRealtime(0.05f);
        // No sample plays while the left mouse button is held, for example while dragging the
        // slider.
        if (SC && !Input.GetMouseButton(0))
        {
            // Passing the controller's own position makes the distance zero, so the sample plays
            // at full volume.
            SC.PlaySFX(sound, SC.transform.position);
        }
    }
    #endregion
}
