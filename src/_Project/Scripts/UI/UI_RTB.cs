/*
 * Runs the top-right panel, which switches between nothing, the minimap, quests and pets. The
 * panel keeps the chosen tab in the "RTB_state" pref. Awake builds the minimap, sets which tab
 * buttons are visible from the map level, raid count and boss-arena flag, and moves the saved
 * state back to disabled if its button is hidden. ChangeTab skips hidden buttons and toggles off a
 * tab that is clicked again. UpdateTabs then shows only the bar at the current state index and
 * whitens only its button. ShowMapScreen turns the fullscreen map on or off and sets the game
 * screen state to match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_RightTopBar : MonoBehaviour {


    /// <summary>
    /// These values are used as indexes into buttons and bars, so their order must match the
    /// inspector arrays.
    /// </summary>
    public enum States {
        disabled, minimap, quests
        ,pets
    }

    public States cur_state;

    public GameObject MinimapPrefab;
    public Button[] buttons;
    public GameObject[] bars;
    public GameObject MapFullscreen;
    public GameObject FOW_go;

    /// <summary>
    /// This is the minimap level; 0 means no map can be shown.
    /// </summary>
    private int canShowMapIndex = 0;
	private PlayerInputManager PIM;
	private MinimapController minimap;
    bool resetOnHide;
    float oldScale;

    void Awake()
    {
        minimap = Instantiate(MinimapPrefab).GetComponent<MinimapController>();
        UpdMinimapLvl();
        // Fog of war is hidden when the player has art_Minimap and bld_map is at least 1.
        if (GameManager.Instance.Player_Mine() && GameManager.Instance.Player_Mine().art_Minimap && FileBasedPrefs.GetInt("bld_map",0) >= 1)
            {
            
            FOW_go.SetActive(false);
            }

        cur_state = (States)FileBasedPrefs.GetInt("RTB_state",0);
        if (GameManager.Instance.BossArena)
            {
            canShowMapIndex = 0;
            }

        if (canShowMapIndex == 0)
            {
            buttons[1].gameObject.SetActive(false);
            FOW_go.SetActive(false);
            if (cur_state == States.minimap)
                cur_state = States.disabled;
            }
        // The quests tab stays hidden until "maxRaids" is above 5.
        if (FileBasedPrefs.GetInt("maxRaids", 0) <= 5)
            {
            buttons[2].gameObject.SetActive(false);
            if (cur_state == States.quests)
                cur_state = States.disabled;
            }

        UpdateTabs();
        ShowMapScreen(false);
        }

    /// <summary>
    /// The level comes from "bld_map", and art_Minimap raises it to 4. When it is 0, the map button
    /// is hidden and an open minimap tab is closed.
    /// </summary>
    public void UpdMinimapLvl()
        {
        canShowMapIndex = FileBasedPrefs.GetInt("bld_map", 0);
        if (GameManager.Instance.Player_Mine() && GameManager.Instance.Player_Mine().art_Minimap)
            {
            canShowMapIndex = 4;
            }

        buttons[1].gameObject.SetActive(canShowMapIndex > 0);
        if (canShowMapIndex == 0 && cur_state == States.minimap)
            {
            cur_state = States.disabled;
            UpdateTabs();
            }
        }

    void Start()
        {
        if (GameObject.FindGameObjectWithTag("Player"))
            {
            HasPets(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().HasPets());
            }
        }
    #region Buttons

    /// <summary>
    /// "OldPetsTab" records that the pets tab was open when the pets went away. When pets come back
    /// and no tab is open, that tab is restored; otherwise the flag is cleared.
    /// </summary>
    public void HasPets(bool has)
        {
        if (has)
            {
            buttons[3].gameObject.SetActive(true);
            if (FileBasedPrefs.GetInt("OldPetsTab") == 1 && cur_state == 0)
                {
                cur_state = States.pets;
                UpdateTabs();
                }
            else
                {
                FileBasedPrefs.SetInt("OldPetsTab", 0);
                }
            }
        else
            {
            buttons[3].gameObject.SetActive(false);
            if (cur_state == States.pets)
                {
                cur_state = States.disabled;
                UpdateTabs();
                FileBasedPrefs.SetInt("OldPetsTab", 1);
                }
            }


        }
    public void ChangeTab(int index) {

		if (GameManager.Instance.screenState != GameManager.ScreenStates.INPUT_SETTINGS) {

			// An index past the last state wraps to 0 (disabled).
			if (index >= Enum.GetValues (typeof (States)).Length) {
				index = 0;
			}

            // Asking for the map when none is allowed, from the disabled state, falls through to
            // quests, then pets, then disabled. From any other state it closes the panel.
            if (index == 1 && canShowMapIndex == 0)
                {                    
                    if (cur_state == 0)
                        {
                        if (buttons[2].gameObject.activeInHierarchy)
                            {
                            index = 2;
                            }
                        else if (buttons[3].gameObject.activeInHierarchy)
                            {
                            index = 3;
                            }
                        else
                            {
                            index = 0;
                            }
                        }
                    else
                        {
                        index = 0;
                        }


                }
            else
                {
                // This steps forward to the next visible button. For example, index 2 with the
                // quests button hidden moves to 3 if pets is shown; otherwise it reaches 4 and
                // wraps to 0.
                while(buttons[index] && !buttons[index].gameObject.activeInHierarchy)
                    {
                    index++;
                    if (index >= Enum.GetValues(typeof(States)).Length)
                        {
                        index = 0;
                        break;
                        }
                    }
                }

            // Choosing the tab that is already open closes it.
            if ((int)cur_state == index) {
				cur_state = States.disabled;
			} else {
				cur_state = (States)index;
			}

            FileBasedPrefs.SetInt("RTB_state", (int)cur_state);
            FileBasedPrefs.SetInt("OldPetsTab", 0);


            UpdateTabs();
			ShowMapScreen (false);

			}
		}

	public void UpdateTabs() {
		// State 0 (disabled) still activates bars[0], if there is one.
		for (int i = 0; i < bars.Length; i++) {
			bars [i].SetActive (i == (int) cur_state);
			}
        for (int i = 0; i < buttons.Length; i++)
            {
            if (buttons[i])
                {
                buttons[i].GetComponentInChildren<Image>().color = (i == (int)cur_state ? Color.white : Color.grey);
                }
            }
    }
    #endregion
    #region MapFullscreen

    public void ShowMapScreen (bool show) {

        if (resetOnHide && !show)
            {
            StartCoroutine(ResetFullscreenCoroutine());
            resetOnHide = false;
            }

        // Screen state 5 is used while the map is fullscreen and 0 after it is hidden.
        if (show && !MapFullscreen.activeInHierarchy)
            {
            MapFullscreen.SetActive(true);
            }
        minimap.fullscreen = show;
        minimap.UpdateMapBorder ();
		if (show) {            
            MapFullscreen.GetComponent<PRUI_Controller> ().OnEnable ();
			GameManager.Instance.ChangeState ((GameManager.ScreenStates)(show ? 5 : 0));
        }
		else {
            MapFullscreen.GetComponent<PRUI_Controller> ().Hide ();
        }
		GameManager.Instance.ChangeState ((GameManager.ScreenStates)(show ? 5 : 0));
	}

	/// <summary>
	/// Follow is turned off for 0.3 real-time seconds, unaffected by timeScale, before the old zoom
	/// scale is restored.
	/// </summary>
	IEnumerator ResetFullscreenCoroutine () {
		minimap.EnableFollow (false);
		yield return new WaitForSecondsRealtime (0.3f);
		minimap.EnableFollow (true);
		minimap.SetFov ((int)oldScale);
	}

	public void ShowFullMap () {
		// Zooms out four steps before the fullscreen map opens.
		for (int i = 0; i < 4; i++) {
			MinimapZoom (false);
			}
		ShowMapScreen (true);
        }
    #endregion

    #region Minimap

    public void MinimapZoom (bool zoomIn) {
		if (zoomIn) {
			minimap.ButtonZoomIn ();
        }
		else {
			minimap.ButtonZoomOut ();
			}
		}

    #endregion
    public void ClearMapFog()
        {
        for (int i = 0; i < 0; i++)
            {
            MinimapZoom(false);
            }
        FOW_go.SetActive(false);
        }

    }
