using UnityEngine;

/// <summary>
/// Взаимодействие со столом, на котором появляется подробная карта.
/// </summary>
public class UO_TableMap : IUO
{
    private UI_RightTopBar bar;
    public override void Initialize()
    {
        bar = GameObject.FindGameObjectWithTag("GameController").GetComponentInChildren<UI_RightTopBar>();
    }
    public override void OnUse()
    {
        // Clears the fog first, then opens the full map on the top-right bar.
        bar.ClearMapFog();
        bar.ShowFullMap();
    }
}
