/*
 * Switches the world-map panel between its location, quests and endless tabs, and colours the tab
 * buttons. The endless tab button appears only for locations marked Endless. UpdateFloors enables
 * the 5/10/25/50 floor-start buttons from the location's saved "Endless" progress, and disables
 * all of them when "Ultimate" is 0. NextPage cycles through the tabs, and any out-of-range or
 * hidden tab falls back to location.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldMap_Tabs : MonoBehaviour {

	public enum tabs
		{
		location, quests, endless
		}

	public tabs _tab;

	/// <summary>
	/// but_next is the start button, which is disabled on the endless tab unless
	/// WM.AvailableOnlyUltimate is set.
	/// </summary>
	public GameObject
		LocationScreen,
		QuestsScreen,
		EndlessDescription,
		but_next;

	public AudioClip SFX_click;

	public Button[] buttons;
	public Color
		but_normal,
		but_pressed,
		text_normal,
		text_pressed,
		but_en,
		but_dis;

	private WorldManager WM;
	public Button but5, but10, but25, but50;

    public Image deepProgressResult;

    void Awake () {
		WM = FindObjectOfType<WorldManager> ();
		UpdateScreen ();
	}

	/// <summary>
	/// An index past the buttons array or on a hidden button selects location, which is how
	/// NextPage wraps around.
	/// </summary>
	public void SelectTab (int i) {
		if (i < buttons.Length && buttons[i].gameObject.activeInHierarchy) {
			_tab = (tabs)i;
			} else {
			_tab = tabs.location;
			}
		UpdateScreen ();
		if (SFXController.Instance) {
			SFXController.Instance.PlaySFX (SFX_click);
		}
	}

	void Update () {
        if (KeyBinding.GetButtonDown(KeyBinding.Instance.playerActions.NextPage))
            {
            SelectTab((int)_tab + 1);
            }
        }

    void UpdateFloors()
        {
        // The progress bar fills against 50 floors; for example, a saved value of 25 gives a fill
        // of 0.5.
        deepProgressResult.fillAmount = (float)FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless") / (float)50;
        but5.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless") >= 5;
        but5.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_5");
        // When "Ultimate" is 0, the button stays disabled whatever the progress, and it shows a
        // greyed label with an extra line.
        if (FileBasedPrefs.GetInt("Ultimate") == 0)
            {
            but5.interactable = false;
            but5.GetComponentInChildren<Text>().text = "<color=Grey>" + SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_5") + "</color>"+"\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
            }                
        // Enabled buttons use the text_pressed colour, and disabled ones use text_normal.
        but5.GetComponentInChildren<Text>().color = but5.interactable ? text_pressed : text_normal;


        but10.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless") >= 10;
        but10.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_10");
        if (FileBasedPrefs.GetInt("Ultimate") == 0)
            {
            but10.interactable = false;
            but10.GetComponentInChildren<Text>().text = "<color=Grey>" + SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_10") + "</color>" + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
            }
        but10.GetComponentInChildren<Text>().color = but10.interactable ? text_pressed : text_normal;


        but25.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless") >= 25;
        but25.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_25");
        if (FileBasedPrefs.GetInt("Ultimate") == 0)
            {
            but25.interactable = false;
            but25.GetComponentInChildren<Text>().text = "<color=Grey>" + SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_25") + "</color>" + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
            }
        but25.GetComponentInChildren<Text>().color = but25.interactable ? text_pressed : text_normal;

        but50.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless") >= 50;
        but50.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_50");
        if (FileBasedPrefs.GetInt("Ultimate") == 0)
            {
            but50.interactable = false;
            but50.GetComponentInChildren<Text>().text = "<color=Grey>" + SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_50") + "</color>" + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
            }
        but50.GetComponentInChildren<Text>().color = but50.interactable ? text_pressed : text_normal;
        }

	void UpdateScreen () {

		if (!WM) {
			WM = FindObjectOfType<WorldManager> ();
			}

        // The endless button's visibility is set before the colour loop, so SelectTab can check it
        // through activeInHierarchy.
        buttons[2].gameObject.SetActive(WM.locationsList[WM.locationIndex].Endless);
        if (!WM.AvailableOnlyUltimate)
            {
            but_next.GetComponentInChildren<Button>().interactable = !(_tab == tabs.endless);
            }

		for (int i = 0; i < buttons.Length; i++) {

			buttons[i].GetComponent<Image> ().color = (i == (int) _tab ? but_pressed : but_normal);
			buttons[i].GetComponentInChildren<Text> ().color = (i == (int) _tab ? text_pressed : text_normal);

			}

		EndlessDescription.SetActive (_tab == tabs.endless);
		LocationScreen.SetActive (_tab == tabs.location);
		QuestsScreen.SetActive (_tab == tabs.quests);
		
		UpdateFloors ();
		
	}

}
