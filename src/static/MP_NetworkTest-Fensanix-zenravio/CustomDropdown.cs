using UnityEngine;
using UnityEngine.UI;

// The lobby's player colour chooser: a button showing the chosen colour and a list of the lobby colours.
public class CustomDropdown : MonoBehaviour
{
    public PlayerContainer PC;
    public int selectedIndex;
    public Image colorImage;
    public GameObject itemsList;

    public void ToggleList()
    {
        if (itemsList)
            itemsList.SetActive(!itemsList.activeSelf);
    }

    public void SelectItem(int index, bool useNormalize)
    {
        int count = LobbyManager.Instance ? LobbyManager.Instance.colors.Count : 0;
        if (useNormalize && count > 0)
            index = ((index % count) + count) % count;

        selectedIndex = index;

        if (colorImage && count > 0 && index >= 0 && index < count)
            colorImage.color = LobbyManager.Instance.colors[index];
    }
}
