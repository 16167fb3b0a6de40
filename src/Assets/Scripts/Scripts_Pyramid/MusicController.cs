/*
 * Picks and plays background music for the current game state on one AudioSource, changing track
 * when a clip ends and fading between tracks. ChangeState and ChangeStateEvent start a change,
 * NextSample chooses a clip list for MusicState and ChangeSampleFuction picks a random clip from
 * it. FixedUpdate compares Time.time with nextClip to move to the next track and to start a
 * fade-out shortly before the end. The MusicNormalize, MusicEnd and MusicPause coroutines share
 * the source volume and stop one another through their stored Coroutine handles. When enableMute
 * is false, no fades or pauses happen and tracks switch with a hard cut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class MusicController : MonoBehaviour
{   
    public enum MUSIC_STATE
    {
        MAIN_MENU,
        DUNGEON,
        AMBUSH,
        BOSS,
        CAMP,
        EVENTS
    }
    /// <summary>
    /// NextSample switches on this value to choose a list; EVENTS and MAIN_MENU-free cases with no
    /// branch leave the current clip in place.
    /// </summary>
    public MUSIC_STATE MusicState;
    public List<AudioClip> musicList_MENU;

    public List<AudioClip> musicList_DUNGEON;
    [Space]
    public List<AudioClip> musicList_DUNGEON_CATACOMBS;
    public List<AudioClip> musicList_DUNGEON_PRISON;
    public List<AudioClip> musicList_DUNGEON_CRYPT;
    public List<AudioClip> musicList_DUNGEON_HILL;
    public List<AudioClip> musicList_DUNGEON_GARDEN;
    public List<AudioClip> musicList_DUNGEON_BORDERLANDS;
    public List<AudioClip> musicList_DUNGEON_GROTTO;
    [Space]
    public List<AudioClip> musicList_DUNGEON_AMBUSH;
    public List<AudioClip> musicList_BOSS;
    [Space]
    public List<AudioClip> musicList_BOSS_CATACOMBS;
    public List<AudioClip> musicList_BOSS_PRISON;
    public List<AudioClip> musicList_BOSS_GARDEN;
    public List<AudioClip> musicList_MINIBOSS;
    [Space]
    public List<AudioClip> musicList_CAMP;
    public AudioClip musicList_EVENTS_OnDie;
    public AudioClip musicList_EVENTS_tutorial;

    /// <summary>
    /// Set in Awake, so it refers to whichever instance woke last.
    /// </summary>
    static public MusicController Instance;
    AudioSource AS;
    private void Awake()
    {
        Instance = this;
        // The parent object is kept across scene loads, so this component needs a parent
        // transform.
        DontDestroyOnLoad(transform.parent.gameObject);
        AS = GetComponent<AudioSource>();
        musicVolume = PlayerPrefs.GetFloat("music", 0.75f);
        // Starting silent means the first MusicNormalize fades in from zero rather than jumping to
        // full volume.
        AS.volume = 0;
    }

    public void Init()
    {
        // Rereads the saved music volume, which MusicNormalize uses as its fade-in target.
        musicVolume = PlayerPrefs.GetFloat("music", 0.75f);
    }

    /// <summary>
    /// Target volume for fade-ins; ChangeVolumeMusic sets it, and MusicNormalize reloads it from
    /// the "music" pref each time it runs.
    /// </summary>
    float musicVolume;
    Coroutine SmoothVolumeCoroutine;
    /// <summary>
    /// Stops the source, waits one second when enableMute is set, picks the next clip through
    /// NextSample, then restarts playback through the MusicNormalize fade-in.
    /// </summary>
    IEnumerator SmoothVolume()
    {   
        if (enableMute)
        {
            AS.volume = 0f;
        }
        StopCoroutine(MusicNormalize());
        StopCoroutine(MusicEnd());
        StopCoroutine(MusicPause());
        AS.Stop();
       
        if (enableMute)
        {
            yield return new WaitForSeconds(1f);
        }
        NextSample();
        AS.Stop();
        StartCoroutine(MusicNormalize());
    }

    Coroutine MusicPauseCoroutine;
    /// <summary>
    /// Cuts the sound, waits 0.3 s of real time so the gap also holds while Time.timeScale is zero,
    /// then fades back in through MusicNormalize; does nothing when enableMute is false.
    /// </summary>
    IEnumerator MusicPause()
    {
        if (enableMute)
        {
            AS.Stop(); 
            StopCoroutine(MusicNormalize());
            StopCoroutine(MusicEnd());
            yield return new WaitForSecondsRealtime(0.3f);
            StartCoroutine(MusicNormalize());
        }
    }

    Coroutine MusicNormalizeCoroutine;
    /// <summary>
    /// Loads the target volume, stops any fade-out or pause in progress, starts the source and,
    /// when enableMute is set, raises the volume frame by frame up to the target.
    /// </summary>
    IEnumerator MusicNormalize()
    {
        musicVolume = PlayerPrefs.GetFloat("music", 0.75f);
        if (MusicEndCoroutine != null)
        {
            StopCoroutine(MusicEndCoroutine);
        }
        if (MusicPauseCoroutine != null)
        {
            StopCoroutine(MusicPauseCoroutine); 
        }
              
        if (enableMute)
        {
            // A saved music volume of zero ends the coroutine before Play, so nothing starts.
            if (musicVolume == 0)
            { yield break; }
            // Fade-ins start at 0.2 at most; with a target of 0.2 or less the current volume is
            // kept as the start.
            if (musicVolume > 0.2f)
            {
                AS.volume = 0.2f;
            }
        }

        AS.Play();
        if(enableMute)
        {
            while (AS.volume < musicVolume)
            {
                // Adds one unit of volume per 1.5 s, so going from 0.2 to the default 0.75 takes
                // about 0.83 s.
                AS.volume += Time.deltaTime / 1.5f;
                yield return null;
            }
        }
    }

    Coroutine MusicEndCoroutine;
    /// <summary>
    /// Stops any fade-in or pause and, when enableMute is set, lowers the volume to zero.
    /// </summary>
    IEnumerator MusicEnd()
    {
        if (MusicNormalizeCoroutine != null)
        {
            StopCoroutine(MusicNormalizeCoroutine);
        }
        if (MusicPauseCoroutine != null)
        {
            StopCoroutine(MusicPauseCoroutine); 
        }
        
        if (enableMute)
        {
            while (AS.volume > 0f)
            {
                // Removes two units of volume per second, so a volume of 0.75 reaches zero in
                // about 0.375 s.
                AS.volume -= Time.deltaTime * 2f;
                yield return null;
            }
        }
    }
   
    bool musicEnd;
    /// <summary>
    /// Time.time at which the current clip ends; NextSample and NextSampleEvent set it from the
    /// clip length.
    /// </summary>
    float nextClip = 3f;
    private void FixedUpdate()
    {      
        // A curClip of -1 means no list track is active, for example during a state change or
        // event clip, so automatic advancing is skipped.
        if (curClip == -1)
        { return; }

        if(Time.time > nextClip)
        {            
            // Clears any fade still running before the next track starts; pending Invoke calls are
            // not affected.
            StopAllCoroutines();
            NextSample();
            if(enableMute)
            {
                MusicPauseCoroutine = StartCoroutine(MusicPause());
            }
        }
        else
        {
            if (enableMute)
            {
                // In the last 1.2 s of a clip the MusicEnd fade-out is restarted, so the track
                // fades out before the switch.
                if(nextClip - Time.time < 1.2f && !musicEnd)
                {
                    if (MusicEndCoroutine != null)
                    {
                        StopCoroutine(MusicEndCoroutine);
                    }
                    MusicEndCoroutine = StartCoroutine(MusicEnd());
                }
            }
        }
    }
    /// <summary>
    /// Index of the playing clip in the list last used by ChangeSampleFuction, used there to avoid
    /// repeating a track; -1 marks no active list track.
    /// </summary>
    public int curClip = -1;

    public void ChangeState(MUSIC_STATE state)
    {
        // Entering a new state clears the index, so the next pick may be any track and playback
        // switches at once below.
        if (MusicState != state)
        {
            curClip = -1;
        }
        MusicState = state;

        // A new state, or disabled muting, switches immediately without a fade.
        if(curClip == -1 || !enableMute)
        {
            NextSample();
            return;
        }
        // Same state with a track playing: the index is cleared so FixedUpdate stays idle, the
        // music fades out and a new track is picked one second later.
        curClip = -1;
        if (MusicEndCoroutine != null)
        {
            StopCoroutine(MusicEndCoroutine);
        }
        MusicEndCoroutine = StartCoroutine(MusicEnd());
        Invoke("NextSample", 1f);
    }

    public void ChangeStateEvent(AudioClip audio)
    {
        // Clearing the index keeps FixedUpdate from advancing while the event clip plays.
        curClip = -1;
        if (MusicEndCoroutine != null)
        {
            StopCoroutine(MusicEndCoroutine);
        }
        MusicEndCoroutine = StartCoroutine(MusicEnd());
        NextSampleEvent(audio);
    }

    /// <summary>
    /// Turns the fades and the short pauses between tracks on or off.
    /// </summary>
    public bool enableMute = true;
    public void ChangeVolumeMusic(float value)
    {
        // Applies the slider value straight to the source and stores it as the current fade
        // target.
        AS.volume = value;
        musicVolume = AS.volume;
    }

    public void Stop()
    {
        AS.Pause();
    }

    public void Continue()
    {
        AS.Play();
    }

    private void NextSampleEvent(AudioClip audio)
    {
        if (audio == null)
        { 
            return;
        }
        // The source's truthiness check skips playback once the AudioSource has been destroyed.
        if (AS)
        {
            // nextClip is set to when the event clip finishes.
            nextClip = Time.time + audio.length;
            AS.clip = audio; AS.Play();
            MusicNormalizeCoroutine = StartCoroutine(MusicNormalize());
        }        
    }

    private void NextSample()
    {     
        MUSIC_STATE newState = MusicState;
        switch (newState)
        {
            case MUSIC_STATE.MAIN_MENU:
                // Menu tracks depend on stored progress flags: without "Ultimate" only the first
                // clip plays; with it, "ruins" or "waterDung" allow the whole list, "prison" drops
                // the last clip and none of these drops the last two. With five clips the prison
                // case uses indices 0 to 3.
                if(FileBasedPrefs.GetInt("Ultimate", 0)== 1)
                {
                    if(FileBasedPrefs.GetInt("ruins", 0) != 0)
                    {
                        ChangeSampleFuction(musicList_MENU);
                    }                    
                    else if (FileBasedPrefs.GetInt("waterDung", 0) != 0)
                    {
                        List<AudioClip> list = new List<AudioClip>();
                        for (int i = 0; i <= musicList_MENU.Count-1; i++)
                        {
                            list.Add(musicList_MENU[i]);
                        }
                        ChangeSampleFuction(list);
                    }
                    else if (FileBasedPrefs.GetInt("prison", 0) != 0)
                    {
                        List<AudioClip> list = new List<AudioClip>();
                        for (int i = 0; i <= musicList_MENU.Count - 2; i++)
                        {
                            list.Add(musicList_MENU[i]);
                        }
                        ChangeSampleFuction(list);
                    }
                    else
                    {
                        List<AudioClip> list = new List<AudioClip>();
                        for (int i = 0; i <= musicList_MENU.Count - 3; i++)
                        {
                            list.Add(musicList_MENU[i]);
                        }
                        ChangeSampleFuction(list);
                    }
                }
                else
                {
                    List<AudioClip> list = new List<AudioClip>();
                    list.Add(musicList_MENU[0]);
                    ChangeSampleFuction(list);
                }
                break;
            case MUSIC_STATE.DUNGEON:
                // In about three of four picks a location-specific list is used when a GameManager
                // exists; otherwise the general dungeon list is used.
                if (GameManager.Instance && Random.value < 0.75f)
                {
                    switch (GameManager.Instance.location)
                    {
                        case Locations.catacombs:
                            ChangeSampleFuction(musicList_DUNGEON_CATACOMBS);
                            break;
                        case Locations.prison:
                            ChangeSampleFuction(musicList_DUNGEON_PRISON);
                            break;
                        case Locations.crypt:
                            ChangeSampleFuction(musicList_DUNGEON_CRYPT);
                            break;
                        case Locations.tomb:
                            ChangeSampleFuction(musicList_DUNGEON_HILL);
                            break;
                        case Locations.waterDung:
                            ChangeSampleFuction(musicList_DUNGEON_GARDEN);
                            break;
                        case Locations.ruins:
                            ChangeSampleFuction(musicList_DUNGEON_BORDERLANDS);
                            break;
                        case Locations.dirtDung:
                            ChangeSampleFuction(musicList_DUNGEON_GROTTO);
                            break;
                        default: 
                            ChangeSampleFuction(musicList_DUNGEON);
                            break;
                    }
                }
                else
                {
                    ChangeSampleFuction(musicList_DUNGEON);
                }
                break;
            case MUSIC_STATE.AMBUSH:
                ChangeSampleFuction(musicList_DUNGEON_AMBUSH);
                break;
            case MUSIC_STATE.BOSS:
                // Same 75 % split as the dungeon case, with boss arenas mapped to their own lists.
                if (GameManager.Instance && Random.value < 0.75f)
                {
                    switch (GameManager.Instance.location)
                    {
                        case Locations.catacombsBoss:
                            ChangeSampleFuction(musicList_BOSS_CATACOMBS);
                            break;
                        case Locations.prisonBoss:
                            ChangeSampleFuction(musicList_BOSS_PRISON);
                            break;
                        case Locations.waterDungBoss:
                            ChangeSampleFuction(musicList_BOSS_GARDEN);
                            break;
                        case Locations.miniBossArena:
                            ChangeSampleFuction(musicList_MINIBOSS);
                            break;
                        default:
                            ChangeSampleFuction(musicList_BOSS);
                            break;
                    }
                }
                else
                {
                    ChangeSampleFuction(musicList_BOSS);
                }
                break;
            case MUSIC_STATE.CAMP:
                ChangeSampleFuction(musicList_CAMP);
                break;
        }
        // Restarting MusicPause gives the short silence and fade-in before the new track when
        // enableMute is set.
        if (MusicPauseCoroutine != null)
        {
            StopCoroutine(MusicPauseCoroutine); 
        }
        MusicPauseCoroutine = StartCoroutine(MusicPause());
        // Relies on AS.clip already being assigned, either by the pick above or from earlier
        // playback.
        nextClip = Time.time + AS.clip.length;
        musicEnd = false;
    }

    void ChangeSampleFuction(List<AudioClip> list)
    {
        // An empty list returns at once and leaves both curClip and the playing clip unchanged.
        if(list.Count > 0)
        {
            if(list.Count == 1)
            {
                curClip = 0;
            }
            else
            {
                int rnd = 0;
                do
                {
                    // Rerolls until the index differs from the previous one; Random.Range with
                    // ints excludes the upper bound, so with four clips and curClip 2 it retries
                    // until it gets 0, 1 or 3.
                    rnd = Random.Range(0, list.Count);
                } while (curClip == rnd);                
                curClip = rnd;
            }
        }
        else { return; }
        // The clip entry must be non-null and the source must exist before it is assigned and
        // played.
        if (list[curClip] && AS)
        {
            AS.clip = list[curClip]; AS.Play();
        }
    }
}
