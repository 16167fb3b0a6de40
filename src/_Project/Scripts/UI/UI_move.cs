/*
 * Lets a UI element be dragged within bounds and remembers its spot in PlayerPrefs. Positions are
 * stored as coordinates on a 1280x800 reference layout, keyed by id plus "_x" and "_y". OnEnable
 * and Reset scale the stored coordinates by the saved "set_resX" and "set_resY" resolution, which
 * defaults to the current resolution. OnDrag converts back using the current resolution.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_move : MonoBehaviour, IDragHandler {

    public string id = "butt_";
    public Vector2 defaultPosition;
    public Vector2 clampPositionMin;
    public Vector2 clampPositionMax;
    public bool moveUI;

    public void OnEnable()
        {
        // The clamp bounds are scaled by the current resolution, but the stored position is scaled
        // by the saved one. For example, a stored x of 640 with set_resX 1920 is placed at 960
        // before clamping.
        Vector2Int baseRes = new Vector2Int(Screen.currentResolution.width, Screen.currentResolution.height);
        Vector2Int src = new Vector2Int(PlayerPrefs.GetInt("set_resX", baseRes.x), PlayerPrefs.GetInt("set_resY", baseRes.y));

        GetComponent<RectTransform>().position = new Vector2(Mathf.Clamp(src.x * PlayerPrefs.GetFloat(id + "_x", defaultPosition.x) / 1280, clampPositionMin.x * baseRes.x / 1280, clampPositionMax.x * baseRes.x / 1280),
            Mathf.Clamp(src.y * PlayerPrefs.GetFloat(id + "_y", defaultPosition.y) / 800, clampPositionMin.y * baseRes.y / 800, clampPositionMax.y * baseRes.y / 800));
        }

    public void Reset()
        {
        GetComponent<RectTransform>().position = new Vector2(PlayerPrefs.GetInt("set_resX", Screen.currentResolution.width) * defaultPosition.x / 1280, PlayerPrefs.GetInt("set_resY", Screen.currentResolution.height) * defaultPosition.y / 800);
        PlayerPrefs.SetFloat(id + "_x", GetComponent<RectTransform>().position.x / PlayerPrefs.GetInt("set_resX", Screen.currentResolution.width) * 1280);
        PlayerPrefs.SetFloat(id + "_y", GetComponent<RectTransform>().position.y / PlayerPrefs.GetInt("set_resY", Screen.currentResolution.height) * 800);
        }

    /// <summary>
    /// Dragging does nothing unless moveUI is set. The pointer position is clamped first, then
    /// saved back in reference units.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (moveUI)
        {
            GetComponent<RectTransform>().position = new Vector2(Mathf.Clamp(eventData.position.x, clampPositionMin.x * Screen.currentResolution.width / 1280, clampPositionMax.x * Screen.currentResolution.width / 1280), 
                                                        Mathf.Clamp(eventData.position.y, clampPositionMin.y * Screen.currentResolution.height / 800, clampPositionMax.y * Screen.currentResolution.height / 800));
            PlayerPrefs.SetFloat(id + "_x", GetComponent<RectTransform>().position.x / Screen.currentResolution.width * 1280);
            PlayerPrefs.SetFloat(id + "_y", GetComponent<RectTransform>().position.y / Screen.currentResolution.height * 800);
        }
    }
}
