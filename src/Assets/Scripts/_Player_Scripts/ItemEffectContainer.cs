/*
 * Fills an effect row (icon, title, description) from one of several effect types. It picks
 * English text when the "lang" pref is 0 and Russian for any other value. Each of Icon, Title and
 * Description is optional and is skipped when not assigned. Descriptions are format strings whose
 * {0} receives a number from the artifact, buff or debuff, depending on the overload.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemEffectContainer : MonoBehaviour
{
    public Image Icon;
    public Text Title;
    public Text Description;
    /// <summary>
    /// Non-artifact effects are first drawn by the three-argument overload, so they get its
    /// description and note, and then the title is rewritten with TitleMod on the end. Artifacts
    /// skip that overload and get their icon and description here, with their value in {0}.
    /// </summary>
    public void Initialize(ItemEffect effect, string TitleMod)
    {
        bool a = effect is ItemEffectArtifact;
        if(!(effect is ItemEffectArtifact))
        {
            Initialize(effect,false,false);
        }

        if (Title)
        {
            Title.text = ((FileBasedPrefs.GetInt("lang") == 0) ? effect.Title_EN : effect.Title_RU) + TitleMod; ;
        }
        if (a)
        {
            if (Icon)
            {
                Icon.sprite = effect.Icon;
            }

            if (Description)
            {
                Description.text = string.Format((FileBasedPrefs.GetInt("lang") == 0) ? effect.Descr_EN : effect.Descr_RU, ((ItemEffectArtifact)effect).value);
            }

        }
    }

    public void Initialize(ItemEffect effect, bool multipleEffect = false, bool showTooltip = false)
    {

        if (Title)
        {
            Title.text = (FileBasedPrefs.GetInt("lang") == 0) ? effect.Title_EN : effect.Title_RU;
        }
        // The tooltip needs Icon to receive raycasts, so raycastTarget is switched on together
        // with adding TipOnSelect.
        if(Icon && showTooltip)
        {
            TipOnSelect T = Icon.gameObject.AddComponent<TipOnSelect>();
            T.text_RU = effect.Title_RU;
            T.text_EN = effect.Title_EN;
            T.customOffset.y = 50f;
            T.left = true;
            Icon.raycastTarget = true;
        }
        // With UseEffectDescription set and a buff present, the buff's icon and text replace the
        // effect's own, and the buff value fills {0}.
        if (effect.UseEffectDescription && effect.effectBuff != null)
        {
            if(Icon)
            {
                Icon.sprite = effect.effectBuff.icon;
            }

            if (Description)
            {
                // Unless multipleEffect is true, a grey small-font line saying the effects do not
                // stack is appended in the chosen language; it is part of the format string, so it
                // is formatted as well.
                Description.text = string.Format(((FileBasedPrefs.GetInt("lang") == 0) ? effect.effectBuff.Custom_DescrEN : effect.effectBuff.Custom_DescrRU) + ((multipleEffect || effect.effectBuff == null) ? "" : "\n<color=GREY><size=16>" +
                    ((FileBasedPrefs.GetInt("lang") == 0) ? "Multiple item effects do not stack" : "Эффекты от нескольких предметов не суммируются") + "</size></color>"), effect.effectBuff.value);
            }
        }
        else
        {
            if(Icon)
            {
                Icon.sprite = effect.Icon;
            }

            if (Description)
            {
                // Here the note also needs effectBuff to be set; {0} gets the artifact value, or 0
                // for other effects.
                Description.text = string.Format(((FileBasedPrefs.GetInt("lang") == 0) ? effect.Descr_EN : effect.Descr_RU) + ((multipleEffect || effect.effectBuff == null) ? "" : "\n<color=GREY><size=16>" +
                    ((FileBasedPrefs.GetInt("lang") == 0) ? "Multiple item effects do not stack" : "Эффекты от нескольких предметов не суммируются") + "</size></color>"),
                    (effect is ItemEffectArtifact)? ((ItemEffectArtifact)effect).value : 0);
            }
        }

        
    }

    public void Initialize(PetEffect effect)
    {
        if (Icon)
        {
            Icon.sprite = effect.Icon;
        }

        if (Title)
        {
            Title.text = (FileBasedPrefs.GetInt("lang") == 0) ? effect.Title_EN : effect.Title_RU;
        }

        if (Description)
        {
            // Pet descriptions are shown as they are, without string.Format.
            Description.text = (FileBasedPrefs.GetInt("lang") == 0) ? effect.Descr_EN : effect.Descr_RU;
        }
    }

    public void Initialize(Buff effect)
    {
        if (Icon)
        {
            Icon.sprite = effect.icon;
        }

        if (Title)
        {
            Title.text = (FileBasedPrefs.GetInt("lang") == 0) ? effect.Custom_TitleEN : effect.Custom_TitleRU;
        }

        if (Description)
        {
            // The buff's value fills {0} in its description; the Debuff overload below works the
            // same way.
            Description.text = string.Format((FileBasedPrefs.GetInt("lang") == 0) ? effect.Custom_DescrEN : effect.Custom_DescrRU, effect.value);
        }
    }

    public void Initialize(Debuff effect)
    {
        if (Icon)
        {
            Icon.sprite = effect.icon;
        }

        if (Title)
        {
            Title.text = (FileBasedPrefs.GetInt("lang") == 0) ? effect.Custom_TitleEN : effect.Custom_TitleRU;
        }

        if (Description)
        {
            Description.text = string.Format((FileBasedPrefs.GetInt("lang") == 0) ? effect.Custom_DescrEN : effect.Custom_DescrRU, effect.value);
        }
    }
}
