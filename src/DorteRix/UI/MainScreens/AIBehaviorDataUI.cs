/*
 * Both Initialize overloads pass the enum name to Show as the id. Show then fills whichever of
 * icon, title and description are assigned.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

// A behaviour row of the bestiary's skills tab.
public class AIBehaviorDataUI : MonoBehaviour
{
    public Image icon;
    public Text title;
    public Text description;

    public void Initialize(AIController.BEHAVIORS behavior, Sprite sprite)
    {
        Show(behavior.ToString(), sprite);
    }

    public void Initialize(AIController.ADDITIONAL_BEHAVIORS behavior, Sprite sprite)
    {
        Show(behavior.ToString(), sprite);
    }

    void Show(string id, Sprite sprite)
    {
        if (icon)
            icon.sprite = sprite;
        if (title)
            title.text = LocalizationManager.GetTranslation("Bestiary/Behaviors/" + id) ?? id;
        if (description)
            description.text = LocalizationManager.GetTranslation("Bestiary/Behaviors/dscr_" + id) ?? "";
    }
}
