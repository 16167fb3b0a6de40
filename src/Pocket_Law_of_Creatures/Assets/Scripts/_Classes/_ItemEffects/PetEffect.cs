/*
 * Pet effect asset holding a localized title and description, an icon and a path string.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Pet Effect", menuName = "Effects/Pet Effect", order = 5)]
public class PetEffect : ScriptableObject
{
    #region Vars

    public string Title_RU;
    public string Title_EN;
    public string Descr_RU;
    public string Descr_EN;

    public Sprite Icon;


    public string path;

    #endregion
}
