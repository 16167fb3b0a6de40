/*
 * Start fills the scene in one of three ways. If the scene is already built (WasGenerated) or
 * isn't set to generate on start, it only places the character at the custom point when asked, and
 * runs StartRoom if nothing has been built yet. Otherwise, a pending NeedLoading flag together
 * with an existing save loads the floor through DungeonSaving. Anything else runs
 * GenerateFunction, which first restores the room and mob counts captured in Awake. It then either
 * hands the whole run to GeneratePalace or GenerateCatacombs, or runs the base Generation steps
 * itself.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// Holds the floor's generation settings and runs its Generation (GenerateCatacombs / GeneratePalace), or restores a
// saved floor or hand-made room when the player comes back to it.
public class GenerationManager : MonoBehaviour
{
    public static GenerationManager Instance;

    public Generation GEN;
    public c.MapTypes mapType;
    public bool generateOnStart = true;

    [Header("Sizes")]
    public float width = 40;
    public float height = 40;
    public int roomsCount = 12;
    public int roomsOffset = 1;
    public int failsMax = 100;
    public int maxMobsDefault = 20;

    [Header("Start position")]
    public bool useCustomCP;
    public Vector2 customCharacterPosition;

    [HideInInspector] public bool WasGenerated;

    /// <summary>
    /// Copies of the inspector values taken in Awake; GenerateFunction puts roomsCount and
    /// maxMobsDefault back to these before every run.
    /// </summary>
    int defRoomsCount;
    int defMaxMobs;

    void Awake()
    {
        Instance = this;
        defRoomsCount = roomsCount;
        defMaxMobs = maxMobsDefault;
        // A generator set in the inspector is kept; FindGeneration fills only an empty slot.
        if (!GEN)
        {
            GEN = FindGeneration();
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Start()
    {
        // This is null when there is no GameManager or when it has no DungeonSaving, so each
        // branch below tests it before use.
        DungeonSaving saving = GameManager.Instance ? GameManager.Instance.GetComponent<DungeonSaving>() : null;
        if (!generateOnStart || WasGenerated)
        {
            if (useCustomCP && GEN)
            {
                GEN.CreateCharacter(customCharacterPosition, false);
            }
            if (!WasGenerated)
            {
                StartRoom(saving);
            }
            return;
        }
        if (saving && FileBasedPrefs.GetInt("NeedLoading", 0) == 1)
        {
            // The flag is cleared before loading, so the next scene start reads 0 and doesn't load
            // the same save again.
            FileBasedPrefs.SetInt("NeedLoading", 0);
            // Init runs before LoadFloor. When no save turns up, the GenerateFunction call below
            // runs Init a second time.
            GEN.Init();
            saving.LoadFloor();
            if (DungeonSaving.HaveSave())
            {
                // A character is created at the origin only if the scene has no player yet.
                if (!FindObjectOfType<PlayerController>())
                {
                    GEN.CreateCharacter(Vector2.zero, false);
                }
                saving.LoadObjects();
                WasGenerated = true;
                return;
            }
        }
        GenerateFunction();
    }

    // A hand-made room: the save it left for a side trip is its own (the scene saved in _data0) when the player comes
    // back, and brings it back as it was left; else its random mobs are made from the region's (loc), as for a floor's rooms.
    void StartRoom(DungeonSaving saving)
    {
        // Resuming needs all four: DungeonSaving, the NeedLoading flag, a save, and a scene name
        // in data/_data0.json that matches the open scene. The file is read only when the first
        // three hold.
        bool resume = saving && FileBasedPrefs.GetInt("NeedLoading", 0) == 1 && DungeonSaving.HaveSave()
            && JsonUtility.FromJson<Dung>(File.ReadAllText(Path.Combine(Application.persistentDataPath + "/data/", "_data0.json"))).sceneName == SceneManager.GetActiveScene().name;
        if (resume)
        {
            FileBasedPrefs.SetInt("NeedLoading", 0);
            saving.LoadFloor();
            saving.LoadObjects();
        }
        foreach (RandomMob mob in FindObjectsOfType<RandomMob>())
        {
            if (resume)
            {
                // On a resume the restored objects take the place of the random spawners, which
                // are switched off instead of spawning.
                mob.gameObject.SetActive(false);
                continue;
            }
            // Each spawner gets the stored "loc" string, or an empty one when it was never set,
            // before its Init runs.
            mob.next = FileBasedPrefs.GetString("loc", "");
            mob.Init();
        }
    }

    Generation FindGeneration()
    {
        // GeneratePalace is picked first only on PALACE maps. On other maps GenerateCatacombs
        // wins, and failing that the first Generation component is taken, which may itself be a
        // GeneratePalace.
        if (mapType == c.MapTypes.PALACE && GetComponent<GeneratePalace>())
        {
            return GetComponent<GeneratePalace>();
        }
        if (GetComponent<GenerateCatacombs>())
        {
            return GetComponent<GenerateCatacombs>();
        }
        return GetComponent<Generation>();
    }

    public void GenerateFunction()
    {
        roomsCount = defRoomsCount;
        maxMobsDefault = defMaxMobs;
        // WasGenerated is set back to true below only on the base path.
        WasGenerated = false;
        if (!GEN)
        {
            GEN = FindGeneration();
        }
        GEN.Init();

        if (GEN is GeneratePalace)
        {
            ((GeneratePalace)GEN).Generate();
        }
        else if (GEN is GenerateCatacombs)
        {
            ((GenerateCatacombs)GEN).Generate();
        }
        else
        {
            // The base path builds walls, then finishes the floor, then fills the rooms, in that
            // order.
            GEN.GenerateWalls();
            GEN.FinilizeFloor();
            GEN.BuildOtherForRooms();
            WasGenerated = true;
        }
    }
}
