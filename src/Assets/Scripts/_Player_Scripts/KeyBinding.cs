/*
 * Holds the game's InControl action set and static helpers for reading it. OnEnable publishes the
 * instance, builds the default bindings and loads any saved ones; the static Get* methods read
 * through Instance and return false while there is none. The generic helpers take an index into
 * playerActions.Actions. The A, B, X and Y helpers also read fixed face buttons of the active
 * device directly, so rebinding does not change them. The optional onlyGamepad flag makes a helper
 * answer only when the last input came from a device binding.
 */
using InControl;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Order matters: KeyBinding_UI pairs the i-th value with playerActions.Actions[i] to choose each
/// row's localized title.
/// </summary>
public enum AllButtons
{
    dpad,
    up, right, down, left,
    run,
    attack,
    inventory_tab_inventory,
    inventory_tab_quests,
    inventory_tab_bestiary,
    inventory_drop,
    stats_open_skills,
    UI_up, UI_right, UI_down, UI_left,
    terrain_up, terrain_right, terrain_down, terrain_left,
    terrain_confirm, terrain_cancel,
    inventoryOrTabs_cancel,
    inventoryOrTabs_edit,
    inventoryOrTabs_confirm_txt,
    inventoryOrTabs_confirm,
    inventoryOrTabs_confirm_y,
    inventoryOrTabs_tips_help

}

public class KeyBinding : MonoBehaviour
{
    public static KeyBinding Instance; 

    public PlayerActions playerActions;     
    public static class KEY { public const int I = 11; } //индекс Inventory в playerActions.Actions
    string saveData;

    /// <summary>
    /// The defaults come first, then the saved bindings are laid over them, then a reset runs once.
    /// A prefs flag guards the reset, so a stored layout is dropped on that first run and never
    /// again.
    /// </summary>
    private void OnEnable()
    {
        Instance = this;
        playerActions = PlayerActions.CreateWithDefaultBindings();
        LoadBindings();
        if (!FileBasedPrefs.HasKey("resetKeys_1.23.1b"))
        {
            Button_RemoveBinding();
            FileBasedPrefs.SetInt("resetKeys_1.23.1b", 1);
        }
    }

    /// <summary>
    /// Releases the action set built in OnEnable; the next OnEnable creates a fresh one.
    /// </summary>
    private void OnDisable()
    {
        playerActions.Destroy();
    }

    /// <summary>
    /// Stores InControl's serialized bindings under "Bindings", which LoadBindings reads back on
    /// the next enable.
    /// </summary>
    public void SaveBindings()
    {
        saveData = playerActions.Save();
        FileBasedPrefs.SetString("Bindings", saveData);
    } 
    
    void LoadBindings()
    {
        if (FileBasedPrefs.HasKey("Bindings"))
        {
            saveData = FileBasedPrefs.GetString("Bindings", "");
            playerActions.Load(saveData);
        }
    }

    private void OnApplicationQuit()
    {
        // Flushes the file-backed prefs when the application quits.
        FileBasedPrefs.ManualySave();
    }

    public void Button_RemoveBinding()
    {
        // Returns every action to its default bindings; nothing is written to prefs until
        // SaveBindings runs.
        playerActions.Reset();
    }

    public static bool GetButtonDown(PlayerAction action)
    {
        return action != null && action.WasPressed;
    }

    public static bool GetButtonDown(int button, bool onlyGamepad = false)
    {
        if (!Instance)
        {
            return false;
        }

        // LastInputType is DeviceBindingSource when the newest input came from a controller, so
        // keyboard or mouse input makes this return false.
        if (onlyGamepad && Instance.playerActions.LastInputType != BindingSourceType.DeviceBindingSource)
        {
            return false;
        }

        // button must be a valid index into Actions.
        return Instance.playerActions.Actions[button].WasPressed; 
    }

    public static bool GetButton(int button, bool onlyGamepad = false)
    {
        if (!Instance)
        {
            return false;
        }
        if (onlyGamepad && Instance.playerActions.LastInputType != BindingSourceType.DeviceBindingSource)
        {
            return false;
        }

        return Instance.playerActions.Actions[button].IsPressed;
    }

    public static bool GetButtonUp(int button, bool onlyGamepad = false)
    {
        if (!Instance)
        {
            return false;
        }
        if (onlyGamepad && Instance.playerActions.LastInputType != BindingSourceType.DeviceBindingSource)
        {
            return false;
        }

        return Instance.playerActions.Actions[button].WasReleased;
    }
    public static bool GetButtonUp_A()
    {
        if (!Instance)
        {
            return false;
        }
        if (GetButtonUp(0))
        {
            return true;
        }
        // Besides action 0, a release of the controller's Action1 counts, but only while the
        // controller was the last input used.
        if ((Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action1).WasReleased))
        {
            return true;
        }
        else  return false;
    }

    public static bool GetButtonDown_A()
    {
        if (!Instance)
        {
            return false;
        }
        if (GetButtonDown(0))
        {
            return true;
        }
        if ((Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action1).WasPressed))
        {
            return true;
        }
        else return false;
    }

    public static bool GetButtonUp_B(bool onlyGamepad = false)
    {
        if (!Instance)
        {
            return false;
        }

        if (onlyGamepad)
        {
            return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action2).WasReleased;
        }

        // Escape counts after any input, and the controller's Action2 counts only after controller
        // input. Button2 of the active device counts without that check.
        return Input.GetKeyUp(KeyCode.Escape) || ((Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action2).WasReleased) 
            || InputManager.ActiveDevice.GetControl(InputControlType.Button2).WasReleased);
    }

    public static bool GetButton_B(bool onlyGamepad = false)
    {
        if (!Instance)
        {
            return false;
        }

        if (onlyGamepad)
        {
            return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action2).IsPressed;
        }

        // The held and pressed variants check Escape and Action2 the same way, without the Button2
        // alternative.
        return Input.GetKey(KeyCode.Escape) || (Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action2).IsPressed);
    }

    public static bool GetButtonDown_B(bool onlyGamepad = false)
    {
        if (!Instance)
        {
            return false;
        }

        if (onlyGamepad)
        {
            return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action2).WasPressed;
        }

        return Input.GetKeyDown(KeyCode.Escape) || (Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action2).WasPressed);
    }

    public static bool GetButtonUp_X()
    {
        if (!Instance)
        {
            return false;
        }

        // X and Y are read only from the controller, so these helpers return false after keyboard
        // or mouse input.
        return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action3).WasReleased;
    }

    public static bool GetButtonUp_Y()
    {
        if (!Instance)
        {
            return false;
        }

        return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action4).WasReleased;
    }
    public static bool GetButton_Y()
    {
        if (!Instance)
        {
            return false;
        }

        return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action4).IsPressed;
    }
    
    public static bool GetButtonDown_Y()
    {
        if (!Instance)
        {
            return false;
        }

        return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InputControlType.Action4).WasPressed;
    }
}
