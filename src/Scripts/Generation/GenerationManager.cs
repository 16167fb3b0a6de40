using UnityEngine;

// Holds the floor's generation settings and runs its Generation (GenerateCatacombs / GeneratePalace), or restores a
// saved floor when the player comes back to it.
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

    int defRoomsCount;
    int defMaxMobs;

    void Awake()
    {
        Instance = this;
        defRoomsCount = roomsCount;
        defMaxMobs = maxMobsDefault;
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
        if (!generateOnStart || WasGenerated)
        {
            if (useCustomCP && GEN)
            {
                GEN.CreateCharacter(customCharacterPosition, false);
            }
            return;
        }
        DungeonSaving saving = GameManager.Instance ? GameManager.Instance.GetComponent<DungeonSaving>() : null;
        if (saving && FileBasedPrefs.GetInt("NeedLoading", 0) == 1)
        {
            FileBasedPrefs.SetInt("NeedLoading", 0);
            GEN.Init();
            saving.LoadFloor();
            if (DungeonSaving.HaveSave())
            {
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

    Generation FindGeneration()
    {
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
            GEN.GenerateWalls();
            GEN.FinilizeFloor();
            GEN.BuildOtherForRooms();
            WasGenerated = true;
        }
    }
}
