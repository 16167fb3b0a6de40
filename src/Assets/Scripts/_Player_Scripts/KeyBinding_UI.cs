/*
 * Builds the key-binding list, one KeyContainer row per InControl action, and scrolls it to follow
 * gamepad selection. Initialize reuses existing rows and instantiates the prefab for missing ones.
 * It names each row after its index and chains the up/down navigation of matching buttons between
 * neighbouring rows, and KeyContainer calls it again after each rebind. SelectVertical reads a
 * row's index from its name and starts a smoothing coroutine toward the matching scrollbar value.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Diagnostics;

public class KeyBinding_UI : MonoBehaviour
{
    public GameObject KeyContainer_Prefab;
    public Transform ContainerTransform;
    public Scrollbar VerticalScroll;
    int containerSize;
    Navigation nav;
    Coroutine tempCoroutine;
    public void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        UnityEngine.Debug.Log("Inialize");
        AllButtons[] allKeys = Enum.GetValues(typeof(AllButtons)) as AllButtons[];
        // The i-th AllButtons value titles the i-th action, so AllButtons needs at least as many
        // values as there are actions.
        for (int i = 0, count = KeyBinding.Instance.playerActions.Actions.Count; i < count; i++)
        {
            
            if(i < ContainerTransform.childCount)
            {
                ContainerTransform.GetChild(i).GetComponent<KeyContainer>().SetKey(allKeys[i], KeyBinding.Instance.playerActions.Actions[i]);
            }
            else
            {
                Instantiate<GameObject>(KeyContainer_Prefab, ContainerTransform).GetComponent<KeyContainer>().SetKey(allKeys[i], KeyBinding.Instance.playerActions.Actions[i]);
            }
            ContainerTransform.GetChild(i).name = i.ToString();

            // Row 0 has no row above it, so linking starts at row 1. Children 1 to 3 of each row
            // are linked, and each Nav call sets both the up and the down direction.
            for (int j = 1; j <= 3; j++)
            {
                if(i > 0)
                {
                    Nav(i, j);
                }
            }




        }
        containerSize = ContainerTransform.childCount;
    }

    void Nav(int i, int index)
    {
        nav = ContainerTransform.GetChild(i).GetChild(index).GetComponent<Button>().navigation;
        nav.selectOnUp = ContainerTransform.GetChild(i - 1).GetChild(index).GetComponent<Button>();
        ContainerTransform.GetChild(i).GetChild(index).GetComponent<Button>().navigation = nav;

        nav = ContainerTransform.GetChild(i - 1).GetChild(index).GetComponent<Button>().navigation;
        nav.selectOnDown = ContainerTransform.GetChild(i).GetChild(index).GetComponent<Button>();
        ContainerTransform.GetChild(i - 1).GetChild(index).GetComponent<Button>().navigation = nav;
    }

    public void SelectVertical(GameObject go)
    {
        // Auto-scrolling applies only when the settings report GAMEPAD as the input type.
        if(SettingsManager.Instance.input_type != GameManager.InputTypes.GAMEPAD)
        {
            return;
        }

        // Parsing to float makes the division below fractional: with 10 rows, row 3 gives
        // (10-3)/10 = 0.7 and row 6 gives (10-6-1)/10 = 0.3.
        if(float.TryParse(go.name, out float i))
        {
            // Stopping the previous lerp keeps two coroutines from pulling the scrollbar toward
            // different targets.
            if(tempCoroutine != null)
            {
                StopCoroutine(tempCoroutine);
            }
            
            if (i < 5)
            {
                tempCoroutine = StartCoroutine(VerticalLerp((containerSize - i) / containerSize));
                
            }
            else
            {
                tempCoroutine = StartCoroutine(VerticalLerp((containerSize - i - 1) / containerSize));
            }
            
        }
    }

    IEnumerator VerticalLerp(float yPos)
    {
        UnityEngine.Debug.Log("Vertical: " + yPos);
        // Each frame covers a share of the remaining distance set by 6.5 times the unscaled delta
        // time, so it also runs while paused. The loop ends only when the value equals yPos
        // exactly or SelectVertical stops it.
        while (VerticalScroll.value != yPos)
        {
            VerticalScroll.value = Mathf.Lerp(VerticalScroll.value, yPos, 6.5f * Time.unscaledDeltaTime);
            yield return new WaitForEndOfFrame();
        }
    }
}
