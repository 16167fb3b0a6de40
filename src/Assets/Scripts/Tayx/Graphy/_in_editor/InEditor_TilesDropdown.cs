/*
 * Shows a toggleable list of tile buttons built from the editor manager's sorted tile list.
 * Clicking a button records its index, shows its icon on this object's first child, passes the
 * choice to the manager as both selected and default tile, and closes the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InEditor_TilesDropdown : MonoBehaviour
{
    public GameObject _dd;
    public GameObject dButPrefab;
    public Color colorSelected;
    public Color colorNotSelected;

    public int selectedTile;

    private List<InEditor_Tile> AllTiles = new List<InEditor_Tile>();

    public void OnEnable()
    {
        if (InEditor_Manager.Instance && InEditor_Manager.Instance.sortedList != null)
        {
            // AllTiles refers to the manager's list itself; it stays empty if the manager or its
            // list is missing.
            AllTiles = InEditor_Manager.Instance.sortedList;
        }
        HideDropdown();
    }

    public void ShowDropdown()
    {
        // A second press while the list is open closes it.
        if (_dd.activeInHierarchy) { HideDropdown(); return; }
        _dd.SetActive(true);

        if (_dd.transform.childCount > 0)
        {
            // Existing buttons are destroyed back to front, so each opening rebuilds the list from
            // the current tiles.
            for(int i = _dd.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(_dd.transform.GetChild(i).gameObject);
            }
        }
        if (AllTiles != null && AllTiles.Count > 0)
        {
            for (int i = 0; i < AllTiles.Count; i++)
            {
                GameObject dButGO = Instantiate(dButPrefab, _dd.transform);
                // The copy gives each listener its own index; capturing i would make every button
                // use the loop's final value.
                int x = i;
                dButGO.GetComponent<Button>().onClick.AddListener(() => SelectTile(x));

                dButGO.transform.GetChild(0).GetComponent<Image>().sprite = AllTiles[i].GetTileIcon();
                // Only the button matching selectedTile gets the selected color.
                dButGO.GetComponent<Image>().color = i == selectedTile ? colorSelected : colorNotSelected;
            }
        }
    }

    public void SelectTile(int index)
    {
        selectedTile = index;
        transform.GetChild(0).GetComponent<Image>().sprite = AllTiles[index].GetTileIcon();

        InEditor_Manager.Instance.SelectTile(index);
        InEditor_Manager.Instance.defaultTile = AllTiles[index];
        HideDropdown();
    }

    public void HideDropdown() => _dd.SetActive(false);
}
