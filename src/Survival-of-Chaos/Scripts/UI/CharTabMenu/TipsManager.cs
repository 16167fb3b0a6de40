/*
 * Provides one shared tooltip. The first instance builds it from the prefab under the canvas.
 * OnObjectSelected then places, fills and shows it for a TipOnSelect, and Disable hides it and
 * clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsManager : MonoBehaviour
{
    public GameObject tipPrefab;
    public Transform canvasTransform;
    public Image tipBG;
    public Text tip;
    public static TipsManager Instance;
    public TipOnSelect currentSelected;
    Vector2 defaultSize;
    private void Awake()
    {
        if (Instance == null)
        {
            tipBG = Instantiate(tipPrefab, canvasTransform).GetComponent<Image>();
            tip = tipBG.GetComponentInChildren<Text>();
            // Kept so that a zero component of customSize falls back to this size.
            defaultSize = tip.rectTransform.sizeDelta;
            Disable();
            Instance = this;
        }
        else
        {
            // Only this component is destroyed; its GameObject stays.
            Destroy(this);
        }
    }

    public void OnObjectSelected(Vector2 position, TipOnSelect tipObject, string s, bool left, bool showBG, Vector2 customSize)
    {
        tipBG.enabled = showBG;
        tip.text = s;
        tipBG.transform.position = position;
        tip.alignment = left ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
        // When left is true, the tip's top-right corner sits at position and the tip extends
        // leftward; otherwise the top-left corner sits there.
        tipBG.rectTransform.pivot = new Vector2(left ? 1 : 0, 1f);
        tipBG.gameObject.SetActive(true);
        // Each axis falls back on its own, so customSize (300, 0) gives width 300 and the default
        // height.
        tip.rectTransform.sizeDelta = new Vector2(customSize.x != 0 ? customSize.x : defaultSize.x, customSize.y != 0 ? customSize.y : defaultSize.y);
        // A null tipObject keeps the earlier selection.
        if (tipObject)
        {
            currentSelected = tipObject;
        }
    }

    public void Disable()
    {
        currentSelected = null;
        tipBG.gameObject.SetActive(false);
    }
}
