/*
 * Initialize keeps the data and fills the row: the name from the "locations_" key, the floor
 * range, and the icon from BestiaryDetailsManager's icon table when that table has an entry for
 * the location. ManualActivation sets the on/off look and stores the choice in PlayerPrefs for
 * each location; OnClick flips it.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

// A location row of the bestiary: icon, name and floors; in the locations selector it is also a switch.
public class LocationDataUI : MonoBehaviour
{
    public Image icon;
    public Text title;
    public Text floors;
    public GameObject activeMark;

    public LocationData data;
    public bool active = true;

    public void Initialize(LocationData data)
    {
        this.data = data;

        if (title)
            title.text = LanguageManager.Instance.GetTextValue("locations_" + data.location);
        if (floors)
            floors.text = data.floorMax >= 99 ? data.floorMin + "+" : (data.floorMin == data.floorMax ? data.floorMin.ToString() : data.floorMin + "-" + data.floorMax);

        // Without a matching entry the icon keeps its prefab sprite.
        if (icon && BestiaryDetailsManager.Instance && BestiaryDetailsManager.Instance.allLocationIcons != null
            && BestiaryDetailsManager.Instance.allLocationIcons.ContainsKey(data.location))
            icon.sprite = BestiaryDetailsManager.Instance.allLocationIcons[data.location];
    }

    public void ManualActivation(bool active)
    {
        this.active = active;
        if (activeMark)
            activeMark.SetActive(active);
        if (icon)
            icon.color = active ? Color.white : Color.grey;
        // The choice is stored as 1 or 0 under "bestyLocationsSelected_" plus the location name.
        // This happens on every call, including calls that don't come from a click; nothing is
        // stored until Initialize has set data.
        if (data != null)
            PlayerPrefs.SetInt("bestyLocationsSelected_" + data.location, active ? 1 : 0);
    }

    // the row's button
    public void OnClick()
    {
        ManualActivation(!active);
    }
}
