/*
 * Shows a loading screen that reads the target scene name and the language from saved prefs, then
 * loads that scene asynchronously. The progress bar first climbs in random steps to 0.8 on its own
 * timer. Only after that is the real scene load started, and the bar then jumps to 95–100%. Update
 * fades in the current tip and pulses the loading label each frame, and on quit the raid count and
 * deepest-depth record are updated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using SmartLocalization;
using HedgehogTeam.EasyTouch;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class LoadingManager : MonoBehaviour {
    public Image ProgressBar;
	public Text loadingText, loadingTextProgress;
    public string[] TipsArrayString;
    public Text TipsArrayText;
    int tipsIndex = 0;
    List<int> oldIndexArray;
    float progress;
    /// <summary>
    /// Read only when the scene load starts: true stops the loaded scene from activating.
    /// </summary>
    public bool pause = false;
    AsyncOperation operation;

    void Start () {
        oldIndexArray = new List<int>();
        
        LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "en-US" : "ru-RU");
        LoadLevel(FileBasedPrefs.GetString("sceneName", ""));
        
    }
	void Update () {
		
		
        // NextTip makes the tip fully transparent, and moving 5% toward white each frame fades it
        // in.
        if (TipsArrayText.color.a < 1)
            TipsArrayText.color = Color.Lerp(TipsArrayText.color, Color.white, 0.05f);

        
		loadingText.text = LanguageManager.Instance.GetTextValue("ui_loading")+"...";
		// Alpha swings between 0.35 and 0.95.
		loadingText.color = new Color(1,1,1,Mathf.PingPong(Time.time, 0.6f)+0.35f);
		
		
	}


	public void LoadLevel(string scene){
		NextTip();
        StartCoroutine(LoadAsynchronously(scene));
	}

    IEnumerator LoadAsynchronously(string sceneName)
    {
        progress = 0;
        while (progress < 0.8)
        {
            ProgressBar.fillAmount = progress;
            loadingTextProgress.text = ((int)(progress * 100)).ToString()+"%";
            // Steps of 0.01–0.05 every ~5 ms of real time take roughly 16 to 80 steps to pass 0.8.
            progress += UnityEngine.Random.Range(0.01f, 0.05f);
            yield return new WaitForSecondsRealtime(0.005f);
        }
        try
        {
            operation = SceneManager.LoadSceneAsync(sceneName);
            operation.allowSceneActivation = !pause;
        } catch(Exception e)
        {
            print("ERRRORR: "+e);
            // If starting the load throws, the scene name saved under "locationStringBckp" is
            // loaded instead.
            operation = SceneManager.LoadSceneAsync(FileBasedPrefs.GetString("locationStringBckp", ""));
            operation.allowSceneActivation = !pause;
        }
        // Example: 0.95 + 0.03 shows "98%".
        progress = 0.95f + UnityEngine.Random.Range(0, 0.05f);
        ProgressBar.fillAmount = progress;
        loadingTextProgress.text = ((int)(progress * 100)).ToString() + "%";
    }

    private void OnApplicationQuit()
    {
        FileBasedPrefs.SetInt("maxRaids", FileBasedPrefs.GetInt("maxRaids", 0) + 1);
        PlayerPrefs.SetInt("NewItem", 0);
        FileBasedPrefs.SetInt("clearsList", 0);
        // Example: realDeep 4 and maxDeep 3 give a new maxDeep of 5.
        if (FileBasedPrefs.GetInt("realDeep", 0)+1 > FileBasedPrefs.GetInt("maxDeep", 0))
        {
            FileBasedPrefs.SetInt("maxDeep", FileBasedPrefs.GetInt("realDeep", 0)+1);
        }
    }

    void NextTip()
    {
        int next = 0;
        int tries = 0;
        // Draws random indices until one not shown before; after 40 tries it returns and leaves
        // the previous tip in place.
        do
        {
            next = UnityEngine.Random.Range(0, TipsArrayString.Length);
            tries++;
            if (tries > 40)
                return;
        }
        while (oldIndexArray.Contains(next));
        TipsArrayText.text = LanguageManager.Instance.GetTextValue(TipsArrayString[next]);
        TipsArrayText.gameObject.SetActive(true);
        TipsArrayText.color = Color.clear;
        oldIndexArray.Add(next);
        tipsIndex++;
    }
}
