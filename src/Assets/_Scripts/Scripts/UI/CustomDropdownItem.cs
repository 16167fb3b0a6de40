/*
 * Colours a dropdown entry and its lock icon for the selected and locked states, and disables the
 * entry's Button while it is locked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomDropdownItem : MonoBehaviour {

	public bool selected;
	public bool locked;

	public Color32 backgroundColor_disabled = Color.grey;
	public Color32 backgroundColor_selected = Color.white;

	public Color32 contentColor_locked = Color.grey;
	public Color32 contentColor_normal = Color.white;

	public Image background;
	public Image content;
	public Image lockImage;

	public void ChangeState(bool selected, bool locked){
		this.selected = selected;
		this.locked = locked;
		lockImage.gameObject.SetActive (locked);

		// Locked overrides selected, and an unlocked entry that is not selected also gets the
		// disabled background, so only a selected, unlocked entry gets the selected colour.
		background.color = (locked) ? backgroundColor_disabled : (selected) ? backgroundColor_selected : backgroundColor_disabled;
		content.color = (locked) ? contentColor_locked : contentColor_normal;
		GetComponent<Button>().interactable = !locked;
	}

}
