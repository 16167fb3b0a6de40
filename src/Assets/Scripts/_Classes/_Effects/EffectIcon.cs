/*
 * Shows one effect's icon and, for timed effects, a one-decimal countdown refreshed each physics
 * step from timeReal. The item-effect overloads show only the icon with empty timer text.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectIcon : MonoBehaviour
{
    public IEffect effect;      // Effect container
    public Image icon;          // Effect icon container
    public Text CD;             // Effect timer text container
    /// <summary>
    /// Zero means no countdown. The item-effect overloads leave it at zero, so FixedUpdate never
    /// reads their null effect.
    /// </summary>
    private float timeCD;

    public void Init(IEffect effect)
    {
        this.effect = effect;

        icon.sprite = effect.icon;
        CD.text = effect.time.ToString();
        timeCD = effect.time;
    }

    public void Init(ItemEffectArtifact effect)
    {
        this.effect = null;

        icon.sprite = effect.Icon;
        CD.text = "";
        timeCD = 0;
    }

    public void Init(ItemEffectArmor effect)
    {
        this.effect = null;
        icon.sprite = effect.Icon;
        CD.text = "";
        timeCD = 0;
    }

    public void Init(ItemEffectWeapon effect)
    {
        this.effect = null;
        icon.sprite = effect.Icon;
        CD.text = "";
        timeCD = 0;
    }

    private void FixedUpdate()
    {

        if (timeCD > 0)
        {
            // Once timeReal drops to zero or below, the next step clears the text and stops
            // polling.
            timeCD = effect.timeReal;
            CD.text = timeCD.ToString("F1");
        }
        else
        {
            CD.text = "";
        }
    }

}
