using UnityEngine;

public class ScreenshotCreator : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Numbering restarts at 1 each session, so earlier screenshots with the same names get
        // overwritten.
        PlayerPrefs.SetInt("screenName", 1);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F2))
        {
            string name = "PocketRoguesScreenshot_"+ PlayerPrefs.GetInt("screenName", 1) + ".png";
            ScreenCapture.CaptureScreenshot(name);
            Debug.Log("SCREENSHOT '"+ name + "' CREATED!");
            PlayerPrefs.SetInt("screenName", PlayerPrefs.GetInt("screenName") +1);
        }
    }
}
