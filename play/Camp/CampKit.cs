// Builder pieces of the camp scenes: windows, coins, quest rows, the popup layer, mob data prefabs.
using UnityEngine;
using UnityEngine.UI;

public static class CampKit
{
    /// <summary>
    /// The floating gem prefab. The first QuestRow call builds it and every later row reuses it,
    /// since a static field lasts as long as the class.
    /// </summary>
    static GameObject gem;

    /// <summary>A window the scripts show and hide (PRUI_Controller with its Animator, whose Hide state turns it off).</summary>
    public static GameObject Panel(string name, Transform parent, bool active = true)
    {
        // ShopKit.Window builds the window. Passing false for active leaves it switched off until
        // a script shows it.
        GameObject go = ShopKit.Window(name, parent);
        go.SetActive(active);
        return go;
    }

    public static GameObject Coin(string name, MoneyType type)
    {
        return Make.Prefab(name, g =>
        {
            g.AddComponent<RectTransform>();
            g.AddComponent<Image>().sprite = Make.Sprite(name);
            BaseCoinsUpper c = g.AddComponent<BaseCoinsUpper>();
            c.type = type;
            // Coins fly to (-400, 300); any other money type, such as Crystals, flies to (-200,
            // 300).
            c.targetPosition = type == MoneyType.Coins ? new Vector2(-400, 300) : new Vector2(-200, 300);
            c.goldSpawn = new AudioClip[0];
        });
    }

    public static Mob Mob(string id, int lvl)
    {
        // m is set only inside the callback. It holds the Mob only if Make.Prefab has run the
        // callback by the time it returns; otherwise this method returns null.
        Mob m = null;
        Make.Prefab("Mob_" + id, g =>
        {
            m = g.AddComponent<Mob>();
            m.creatureID = id;
            m.normalLvl = lvl;
        });
        return m;
    }

    /// <summary>A daily quest row as QuestBaseMenuButton reads it.</summary>
    public static QuestBaseMenuButton QuestRow(GameObject go)
    {
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        QuestBaseMenuButton row = go.AddComponent<QuestBaseMenuButton>();
        // Clicking anywhere on the row calls ShowBesty. The separate GetReward button calls
        // GetReward with true.
        go.GetComponent<Button>().onClick.AddListener(row.ShowBesty);
        row.checkmark = Make.Go("Checkmark", go.transform);
        row.questDescription = Make.Text("QuestText", go.transform);
        row.questDescription.gameObject.AddComponent<RectTransform>();
        Button reward = Make.Button("GetReward", go.transform, () => row.GetReward(true), "REWARD");
        reward.gameObject.AddComponent<RectTransform>();
        row.getRewardButton = reward.gameObject;
        row.rewardValue = Make.Text("RewardValue", go.transform);
        row.rewardIcon = Make.Image("RewardIcon", go.transform);
        // The gem prefab is built only the first time a row needs it.
        if (gem == null)
            gem = Coin("FloatGem", MoneyType.Crystals);
        row.FloatGemPREFAB = gem;
        return row;
    }

    public static PopupTextManager Popups()
    {
        // Popups get their own canvas, and their prefab is a single Text child named Text.
        GameObject layer = Make.Go("PopupCanvas");
        layer.AddComponent<Canvas>();
        PopupTextManager p = layer.AddComponent<PopupTextManager>();
        p.canvas = layer.transform;
        p.popupPrefab = Make.Prefab("PopupText", g => Make.Text("Text", g.transform));
        return p;
    }
}
