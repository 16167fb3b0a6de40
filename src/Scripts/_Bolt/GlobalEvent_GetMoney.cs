// Bolt-generated global event (plain C#): gold, gems, heal or mana shared with the other players.
using Bolt;

public class GlobalEvent_GetMoney : Bolt.Event
{
    public int ValueGold;
    public int ValueGems;
    public int GetHeal;
    public int GetMana;

    GlobalEvent_GetMoney(GlobalTargets targets) : base(targets) { }

    public static GlobalEvent_GetMoney Create() { return new GlobalEvent_GetMoney(GlobalTargets.Everyone); }

    public static GlobalEvent_GetMoney Create(GlobalTargets targets) { return new GlobalEvent_GetMoney(targets); }
}
