using UnityEngine;

/// <summary>
/// Example script for testing the the AppstoreHandler plugin.
/// Drop this on an empty game obect and set an apppropriate ID as reference.
/// Button references can be set in Inspector via its UnityEvent.
/// </summary>
public class AppstoreTestScene : MonoBehaviour
{
	
	// References to the appIDs
	public string m_appID_IOS = "YOUR_IOS_APP_ID";
    public string m_appID_Android = "YOUR_ANDROID_APP_ID";

    /// <summary>
    /// Only "ViewApp" is checked; in the Editor it logs and returns early.
    /// </summary>
    public void OnButtonClick(string buttonName)
    {
        if (buttonName == "ViewApp")
        {
            if (Application.isEditor)
            {
                Debug.Log("AppstoreTestScene:: Cannot view app in Editor.");
                return;
            }
        }
    }
}
