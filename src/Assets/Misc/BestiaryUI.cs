/*
 * Opens and closes the bestiary panel, with an optional backdrop. It can also jump straight to one
 * creature's details once the list adapter has filled its item dictionary. The static Instance
 * points at whichever component ran Awake last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Your.Namespace.Here.UniqueStringHereToAvoidNamespaceConflicts.Lists;

public class BestiaryUI : MonoBehaviour
{
    public static BestiaryUI Instance;

    public BestiaryDetailsManager Details;
    public BasicListAdapterBestiary OSA;

    public GameObject BG;
    public bool showBG;
    public GameObject UI;

    private void Awake()
    {
        Instance = this;
    }
    public void ShowBestiary()
    {
        if (showBG)
        {
            BG.gameObject.SetActive(true);
        }
        UI.gameObject.SetActive(true);
    }
    public void ShowBestiary(string creatureID)
    {
        ShowBestiary();
        StartCoroutine(ShowAfterWait(creatureID));
        
    }

    /// <summary>
    /// Polls at each frame end until the adapter has items, since they may be filled after the
    /// panel becomes active. It then opens that creature's entry on tab 1.
    /// </summary>
    private IEnumerator ShowAfterWait(string creatureID)
    {
        while(OSA.itemsDictionary.Count == 0)
        {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("Try show : " + creatureID);
        Details.ShowBestiaryDetails(OSA.itemsDictionary[creatureID]);
        Details.SelectTab(1);
    }

    public void HideBestiary()
    {
        if (showBG)
        {
            BG.gameObject.SetActive(false);
        }
        UI.gameObject.SetActive(false);
    }
}
