/*
 * Shows one row of the key-binding screen: a localized title and up to three binding names for a
 * single InControl action, and lets the player rebind one of those three slots. KeyBinding_UI
 * assigns the action through SetKey(keyCode, action). Clicking a slot calls SetNewKey, which
 * starts InControl listening and a coroutine that waits for listening to end, then asks
 * KeyBinding_UI to redraw every row.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;
using System.Collections;
using SmartLocalization;

public class KeyContainer : MonoBehaviour
{
    public AllButtons keyCode;
    public Text title;
    public Button but1, but2, but3;
    int index;
    KeyBinding_UI KB;
    PlayerAction action;
    IEnumerator temp;
    /// <summary>
    /// Labels are redrawn on re-enable only once an action has been assigned, because SetKey()
    /// dereferences it; KB is looked up here because the coroutine and SelectVertical use it.
    /// </summary>
    public void OnEnable()
    { 
        if(action != null)
        {
            SetKey();
        }
        KB = FindObjectOfType<KeyBinding_UI>();
    }

    public void SetKey(AllButtons keyCode, PlayerAction action)
    {
        this.keyCode = keyCode;
        this.action = action;
        SetKey();
    }

    /// <summary>
    /// Slots beyond the action's binding count get an empty label, so an action with one binding
    /// shows text only on but1; all three buttons go back to the idle 0.45 alpha tint.
    /// </summary>
    public void SetKey()
    {
        title.text = LanguageManager.Instance.GetTextValue("key_" + keyCode.ToString());
        but1.GetComponentInChildren<Text>().text = (action.Bindings.Count >= 1) ? action.Bindings[0].Name : "";
        but1.GetComponent<Image>().color = new Color(0, 0, 0, 0.45f);
        but2.GetComponentInChildren<Text>().text = (action.Bindings.Count >= 2) ? action.Bindings[1].Name : "";
        but2.GetComponent<Image>().color = new Color(0, 0, 0, 0.45f);
        but3.GetComponentInChildren<Text>().text = (action.Bindings.Count >= 3) ? action.Bindings[2].Name : "";
        but3.GetComponent<Image>().color = new Color(0, 0, 0, 0.45f);
    }

    /// <summary>
    /// Indexes 0 to 2 pick a slot: an existing binding in that slot is replaced, and an empty slot
    /// gets a new binding added. Any other index highlights nothing and starts no listening, but
    /// the polling coroutine below still runs.
    /// </summary>
    public void SetNewKey(int index)
    {
        if(index == 0)
        {
            but1.GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
            but1.GetComponentInChildren<Text>().text = "...";
            if(action.Bindings.Count >= 1)
            {
                action.ListenForBindingReplacing(action.Bindings[0]);
            }
            else action.ListenForBinding();
        }
        else if(index == 1)
        {
            but2.GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
            but2.GetComponentInChildren<Text>().text = "...";
            if (action.Bindings.Count >= 2)
            {
                action.ListenForBindingReplacing(action.Bindings[1]);
            }
            else action.ListenForBinding();
        }
        else if(index == 2)
        {
            but3.GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
            but3.GetComponentInChildren<Text>().text = "...";
            if (action.Bindings.Count >= 3)
            {
                action.ListenForBindingReplacing(action.Bindings[2]);
            }
            else action.ListenForBinding();
        }

        this.index = index;

        // Only one poll runs per row, because a new request cancels the previous coroutine before
        // starting its own.
        if(temp != null)
        {
            StopCoroutine(temp);
        }

        temp = SetNewKeyCoroutine();

        StartCoroutine(temp);
    }

    IEnumerator SetNewKeyCoroutine()
    {
        // The wait uses real time so it still runs while the game is paused with timeScale at
        // zero; the short delay gives listening time to begin before the loop checks it.
        yield return new WaitForSecondsRealtime(0.05f);
        UnityEngine.Debug.Log("START BINDING.");
        while (action.IsListeningForBinding)
        {
            UnityEngine.Debug.Log("try change "+keyCode.ToString()+"...");
            yield return null;
        }
        // Rebuilding every row puts back the binding names and the idle tints, which clears the
        // "..." placeholder.
        KB.Initialize();
    }

    /// <summary>
    /// KeyBinding_UI reads this row's number from the GameObject's name, which its Initialize sets
    /// to the row index.
    /// </summary>
    public void SelectVertical()
    {
        KB.SelectVertical(gameObject);
    }
}
