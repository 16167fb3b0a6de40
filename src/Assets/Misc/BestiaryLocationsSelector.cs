/*
 * Builds the bestiary's location filter. Initialize first clears earlier entries under locRoot.
 * Once the stored "bld_bestiary" value is above 1, it creates one LocationDataUI for each location
 * that has a stored value above 0 in normal or Endless mode. Each entry's on/off state comes back
 * from PlayerPrefs. Hiding the selector asks the list adapter to refresh its locations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Your.Namespace.Here.UniqueStringHereToAvoidNamespaceConflicts.Lists;

[System.Serializable]
public class LocationBoolDictionary : UnitySerializedDictionary<Locations, LocationDataUI> { }

public class BestiaryLocationsSelector : MonoBehaviour
{       
    public BasicListAdapterBestiary OSA;
    public LocationBoolDictionary selectedLocations = new LocationBoolDictionary();
    public List<LocationData> locations = new List<LocationData>();

    public GameObject locPrefab;
    public Transform locRoot;
    public Text textNeedLibrary;
    public bool initialized;

    public void Initialize()
    {
        // Removes entries left from an earlier call before the list is rebuilt.
        if (locRoot.childCount > 0)
        {
            for (int i = locRoot.childCount - 1; i >= 0; i--)
            {
                Destroy(locRoot.GetChild(i).gameObject);
            }
        }
        // A value of 0 or 1 shows the notice and leaves initialized false; a missing key counts as
        // 0.
        if (FileBasedPrefs.GetInt("bld_bestiary", 0) <= 1)
        {
            textNeedLibrary.gameObject.SetActive(true);
            return;
        }
        textNeedLibrary.gameObject.SetActive(false);
        foreach (LocationData item in locations)
        {
            if (FileBasedPrefs.GetInt(item.location.ToString(), 0) > 0 || FileBasedPrefs.GetInt(item.location.ToString() + "Endless", 0) > 0)
            {
                selectedLocations.Add(item.location, Instantiate(locPrefab, locRoot).GetComponent<LocationDataUI>());
                selectedLocations[item.location].Initialize(item);
                // A missing PlayerPrefs key defaults to 1, so a location starts active unless it
                // was stored as off.
                selectedLocations[item.location].ManualActivation(PlayerPrefs.GetInt("bestyLocationsSelected_" + item.location.ToString(), 1) == 1);
            }
        }
        initialized = true;
    }

    public void ShowLocationsSelector()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }
    public void HideLocationsSelector()
    {
        transform.GetChild(0).GetComponent<PRUI_Controller>().Hide();
        OSA.UpdateLocationsList();
    }
}
