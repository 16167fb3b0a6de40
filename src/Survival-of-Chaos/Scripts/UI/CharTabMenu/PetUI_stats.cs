/*
 * Ties one creature to a small status panel. SetCreature fills the level and icon once, and
 * FixedUpdate keeps the health and stamina bars at current/max ratios. Pressing the panel points
 * the CameraController at that creature, and releasing it clears the camera target.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

public class PetUI_stats : MonoBehaviour
{
    public Color defaultColor;
    public Image background;
    public Image icon;
    public Image hp_bar;
    public Image mp_bar;
    public Text lvl;
    public Creature creature;

    public void SetBackgroundColor(Color color)
    {
        background.color = color;
    }

    public void SetCreature(Creature c, Sprite sprite)
    {
        creature = c;
        // Characters show realLvl instead of lvl; UpdateLvl refreshes only this case.
        if (c is Character)
        {
            lvl.text = (c as Character).realLvl.ToString();
        }
        else
        {
            lvl.text = c.lvl.ToString();
        }

        if (sprite != null)
        {
            icon.sprite = sprite;
        }
        else
        {
            // A null sprite hides the icon, and nothing in this class turns it back on.
            icon.enabled = false;
        }
    }

    public void UpdateLvl()
    {
        if (creature is Character)
        {
            lvl.text = (creature as Character).realLvl.ToString();
        }
    }

    private void FixedUpdate()
    {
        if (creature != null)
        {
            hp_bar.fillAmount = creature.HP_cur / creature.HP_max;
            mp_bar.fillAmount = creature.ST_cur / creature.ST_max;
        }
    }
  
    public void OnPressed() {
        if (CameraController.Instance && creature) {
            CameraController.Instance.customTarget = creature.transform;
        }
    }
  
    /// <summary>
    /// Clears the camera target no matter which panel set it.
    /// </summary>
    public void OnEndPressed() { 
        if (CameraController.Instance) {
            CameraController.Instance.customTarget = null;
        }
    }
}
