/*
 * Keeps an on-screen log panel and slides it between four heights. DebugLine adds text rows as
 * children of the container, with the newest at the top, and trims the oldest row once the line
 * limit is passed. ChangeConsoleSize(bool) moves the size level one step up or down. The private
 * overload then applies that level: it toggles the up/down buttons and runs a coroutine that moves
 * the panel's anchored Y toward a fixed target. Awake publishes the static Instance, empties the
 * container and starts at TwoLines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InEditor_Console : MonoBehaviour {

    /// <summary>
    /// Upper bound on rows kept in consoleContainer; DebugLine deletes the oldest row once a new
    /// one pushes the count past it.
    /// </summary>
    public int maxConsoleLines = 20;
    public RectTransform consoleRect;
    public Transform consoleContainer;
    public GameObject consoleLinePrefab;

    public GameObject btn_changeState_up;
    public GameObject btn_changeState_down;
    /// <summary>
    /// Current size level; ChangeConsoleSize(bool) reads it to pick the next level and the private
    /// overload overwrites it.
    /// </summary>
    ConsoleStates state = ConsoleStates.TwoLines;

    /// <summary>
    /// Set in Awake; other code writes lines to the panel through it.
    /// </summary>
    public static InEditor_Console Instance;

    /// <summary>
    /// Handle of the swipe coroutine now running, kept so a new size change can stop it first and
    /// two swipes never move the panel in opposite directions.
    /// </summary>
    IEnumerator tempCoroutine;

    #region Console Basics
    void Awake()
    {
        Instance = this;

        ClearConsole();
        ChangeConsoleSize(ConsoleStates.TwoLines);
    }

    public void ClearConsole()
    {
        if (consoleContainer.childCount > 0)
        {
            for (int i = consoleContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(consoleContainer.GetChild(i).gameObject);
            }
        }
    }
    public void DebugLine(string line)
    {
        GameObject temp = Instantiate(consoleLinePrefab, consoleContainer);
        temp.GetComponent<Text>().text = line;

        // The new row goes to index 0, so rows read newest first and the oldest always sits at the
        // last index.
        temp.transform.SetAsFirstSibling();

        if (consoleContainer.childCount > maxConsoleLines)
        {
            Transform last = consoleContainer.GetChild(consoleContainer.childCount - 1);
            // Destroy only takes effect at the end of the frame; detaching first drops the row
            // from childCount at once, so a second call in the same frame sees the true count.
            last.SetParent(null);
            Destroy(last.gameObject);
        }
    }
    #endregion

    #region Enums And Accessor Functions
    enum ConsoleStates
    {
        Hidded,
        TwoLines,
        ManyLines,
        FullScreen
    }

    /// <summary>
    /// Steps along Hidded, TwoLines, ManyLines, FullScreen; up at FullScreen or down at Hidded
    /// leaves the level as it is, and that level is still applied again.
    /// </summary>
    public void ChangeConsoleSize(bool up)
    {
        switch (state)
        {
            case ConsoleStates.Hidded:
                if (up)
                    state = ConsoleStates.TwoLines;
                else
                    state = ConsoleStates.Hidded;
                break;
            case ConsoleStates.TwoLines:
                if (up)
                    state = ConsoleStates.ManyLines;
                else
                    state = ConsoleStates.Hidded;
                break;
            case ConsoleStates.ManyLines:
                if (up)
                    state = ConsoleStates.FullScreen;
                else
                    state = ConsoleStates.TwoLines;
                break;
            case ConsoleStates.FullScreen:
                if (up)
                    state = ConsoleStates.FullScreen;
                else
                    state = ConsoleStates.ManyLines;
                break;
        }

        ChangeConsoleSize(state);
    }
    /// <summary>
    /// The down button is hidden only at Hidded and the up button only at FullScreen; the panel
    /// then slides to Y -70, 0, 320 or 580 for the four levels.
    /// </summary>
    void ChangeConsoleSize(ConsoleStates state)
    {
        this.state = state;
        switch (state)
        {
            case ConsoleStates.Hidded:
                btn_changeState_down.SetActive(false);
                btn_changeState_up.SetActive(true);

                if (tempCoroutine != null)
                    StopCoroutine(tempCoroutine);
                tempCoroutine = SwipeConsoleRect(-70);
                StartCoroutine(tempCoroutine);
                break;
            case ConsoleStates.TwoLines:
                btn_changeState_down.SetActive(true);
                btn_changeState_up.SetActive(true);

                if (tempCoroutine != null)
                    StopCoroutine(tempCoroutine);
                tempCoroutine = SwipeConsoleRect(0);
                StartCoroutine(tempCoroutine);
                break;
            case ConsoleStates.ManyLines:
                btn_changeState_down.SetActive(true);
                btn_changeState_up.SetActive(true);

                if (tempCoroutine != null)
                    StopCoroutine(tempCoroutine);
                tempCoroutine = SwipeConsoleRect(320);
                StartCoroutine(tempCoroutine);
                break;
            case ConsoleStates.FullScreen:
                btn_changeState_down.SetActive(true);
                btn_changeState_up.SetActive(false);

                if (tempCoroutine != null)
                    StopCoroutine(tempCoroutine);
                tempCoroutine = SwipeConsoleRect(580);
                StartCoroutine(tempCoroutine);
                break;
        }
    }
    IEnumerator SwipeConsoleRect(float targetY)
    {
        // Direction comes from where the panel is now, and each frame moves it 40 units toward the
        // target.
        bool larger = consoleRect.anchoredPosition.y > targetY;
        float step = larger ? -1 : 1;
        step *= 40;

        // Going from 0 to 320 takes eight frames (40, 80 ... 320); going from 0 to -70 overshoots
        // to -80 after two frames, and the line after the loop corrects that.
        while ((larger && consoleRect.anchoredPosition.y > targetY) || (!larger && consoleRect.anchoredPosition.y < targetY))
        {
            consoleRect.anchoredPosition = new Vector2(0, consoleRect.anchoredPosition.y + step);
            yield return null;
        }

        // Lands exactly on the target after any overshoot; X is forced to 0 here and on every
        // step.
        consoleRect.anchoredPosition = new Vector2(0, targetY);
    }
    #endregion
}
