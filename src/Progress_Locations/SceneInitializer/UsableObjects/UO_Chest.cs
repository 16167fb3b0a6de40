/*
 * A chest that only a Character can use; using it shows the gold and gems display and opens the
 * chest screen.
 */
using System.Xml.Serialization;
using UnityEngine;

public class UO_Chest : IUO
{
    public override bool Condition(Creature t)
    {
        return t is Character;
    }

    public override void OnUse()
    {
        GameManager.Instance.ShowGoldAndGems(true);
        GameManager.Instance.ShowChestScreen();
    }
}
