using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using c;

/// <summary>
/// Holds a usable-item slot's UI references and looks up the scene's Character each frame until one
/// is found.
/// </summary>
public class UsableSlot : MonoBehaviour
{
    public Image icon;
    public Image cd;
    public Text countText;
    public Button SlotBtn;

	float curCD;

	ItemUsable curItem;
	Character character;

	void Update()
	{
		if (!character)
			character = FindObjectOfType<Character>();
	}
}
