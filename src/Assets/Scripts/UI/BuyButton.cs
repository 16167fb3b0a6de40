/*
 * Only holds a buy entry's texts, images and effect transforms, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyButton : MonoBehaviour
{
    public Text Title;
    public Text Description;
    public Text Price;
    public Text EquipState;
    public Image Icon;
    public Image GemsIcon;
    public Transform[] effects = new Transform[0];
}
