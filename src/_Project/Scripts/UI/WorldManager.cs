/*
 * Awake restores the saved index clamped to the list, Start initialises every location and fills
 * the texts, and SelectLocation saves a valid pick, refreshes the texts and returns the world map
 * tabs to the first. StartLocation refuses a closed location, or one marked OnlyUltimate while the
 * Ultimate pref is 0; otherwise it resets the run prefs and loads the location's floor scene. The
 * leaderboard button does something only for locations in the table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The world map: the list of dungeon locations, the selected one (kept in prefs CurLocation), and the start of a run.
public class WorldManager : MonoBehaviour
{
    public static WorldManager Instance;

    public List<LocationsClass> locationsList = new List<LocationsClass>();
    public int locationIndex;
    public Text locationsCounter;
    public Text locationTitle;
    public Text locationDescription;

    // the numbers SteamLeaderboards.UpdateScore opens a location's leaderboard by
    static readonly Dictionary<Locations, int> leaderboards = new Dictionary<Locations, int> { { Locations.crypt, 1 }, { Locations.catacombs, 2 }, { Locations.prison, 5 }, { Locations.tomb, 7 } };

    public bool AvailableOnlyUltimate
    {
        get { return locationsList.Count > 0 && locationsList[locationIndex].OnlyUltimate && FileBasedPrefs.GetInt("Ultimate", 0) == 0; }
    }

    void Awake()
    {
        Instance = this;
        // With a saved index of 9 and four locations the index becomes 3; with an empty list Max
        // keeps the upper bound at 0, so the index is 0.
        locationIndex = Mathf.Clamp(FileBasedPrefs.GetInt("CurLocation", 0), 0, Mathf.Max(0, locationsList.Count - 1));
    }

    void Start()
    {
        foreach (LocationsClass location in locationsList)
        {
            location.Init();
        }
        UpdateUI();
    }

    public void SelectLocation(int index)
    {
        if (index < 0 || index >= locationsList.Count)
        {
            return;
        }
        locationIndex = index;
        FileBasedPrefs.SetInt("CurLocation", locationIndex);
        UpdateUI();
        WorldMap_Tabs tabs = FindObjectOfType<WorldMap_Tabs>();
        if (tabs)
        {
            tabs.SelectTab(0);
        }
    }

    public void StartLocation()
    {
        LocationsClass location = locationsList[locationIndex];
        if (!location.Opened || AvailableOnlyUltimate)
        {
            return;
        }
        PlayerPrefs.SetInt("curDeep", 1);
        PlayerPrefs.SetInt("Endless", 0);
        // The scene name uses the enum member's name, so Locations.crypt loads floor_crypt.
        Fading.LoadScene("floor_" + location.location, false, true, false);
    }

    public void ShowLeaderboard()
    {
        int board;
        if (leaderboards.TryGetValue(locationsList[locationIndex].location, out board))
        {
            SteamLeaderboards.UpdateScore(board);
        }
    }

    void UpdateUI()
    {
        if (locationsList.Count == 0)
        {
            return;
        }
        if (locationsCounter)
        {
            locationsCounter.text = (locationIndex + 1) + "/" + locationsList.Count;
        }
        if (locationTitle)
        {
            locationTitle.text = locationsList[locationIndex].Name;
        }
        if (locationDescription)
        {
            locationDescription.text = locationsList[locationIndex].Description + "\n" + locationsList[locationIndex].Price;
        }
    }
}
