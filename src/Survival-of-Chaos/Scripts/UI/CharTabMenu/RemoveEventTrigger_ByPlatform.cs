/*
 * On enable, removes the EventTrigger from its object unless gamepad input is in use. Gamepad use
 * is judged by SettingsManager.input_type, or, when there is no SettingsManager, by PlayerPrefs
 * "input" being 2.
 */
using UnityEngine;

public class RemoveEventTrigger_ByPlatform : MonoBehaviour
{
    private void OnEnable()
    {
        if (SettingsManager.Instance 
            && SettingsManager.Instance.input_type != GameManager.InputTypes.GAMEPAD 
            || (!SettingsManager.Instance && PlayerPrefs.GetInt("input") != 2))
        {
            if (GetComponent<UnityEngine.EventSystems.EventTrigger>())
            {
                Destroy(GetComponent<UnityEngine.EventSystems.EventTrigger>());
            }
        }
    }
}
