/*
 * Plays a panel's show and hide animations in unscaled time. Hiding can also reset the time scale,
 * hide gold and gems, and save prefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PRUI_Controller : MonoBehaviour {


    public bool changeTimeScale_Hide = true;

    public bool show;
    public bool saveOnClose = false;





    void Start () {
        show = false;
    }

    public void OnEnable()
    {
        show = true;
        // Unscaled time lets the animation play even when Time.timeScale is 0.
        GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
        GetComponent<Animator>().SetTrigger("OnEnable");
    }





    public void Hide (){
        show = false;
        GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
        GetComponent<Animator>().SetTrigger("OnDisable");

        if (changeTimeScale_Hide)
            Time.timeScale = 1;

        if (GameManager.Instance && GameManager.Instance.showGems)
            GameManager.Instance.ShowGoldAndGems(false);

        if (saveOnClose)
        {
            FileBasedPrefs.ManualySave();
        }

        
    }


    /// <summary>
    /// Waits 0.1 real seconds, which pass even while the game is paused, then resets the time
    /// scale.
    /// </summary>
    IEnumerator SetTimeToNormal(){
        yield return new WaitForSecondsRealtime(0.1f);
        Time.timeScale = 1;
    }
	

}
