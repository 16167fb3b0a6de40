/*
 * Shows or hides the PC and gamepad control hints to match the settings; Awake publishes the
 * instance so that settings code can call UpdateWithSettings again.
 */
using UnityEngine;

public class ControlTips : MonoBehaviour {

	public GameObject[] tipsPC;
	public GameObject[] tipsGamepad;

	public static ControlTips Instance;

	void Awake () {
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		UpdateWithSettings ();
	}

	public void UpdateWithSettings(){
		// A group shows only for its own input type, with the tips toggle on and outside the
		// tutorial; without a SettingsManager nothing changes.
		if (SettingsManager.Instance) {
			
			foreach (GameObject tip in tipsPC) {
				tip.SetActive (SettingsManager.Instance.input_type == GameManager.InputTypes.PC && SettingsManager.Instance.inp_showTips.isOn  && GameManager.Instance.location != Locations.tutorial);
			}

			foreach (GameObject tip in tipsGamepad) {
				tip.SetActive (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD && SettingsManager.Instance.inp_showTips.isOn   && GameManager.Instance.location != Locations.tutorial);
			} 
		}
	}

}
