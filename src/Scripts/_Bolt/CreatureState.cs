// Bolt-generated state class (plain C#) behind ICreatureState: setting a property to a new value runs the callbacks added for it.
using Bolt;

public class CreatureState : NetworkState, ICreatureState
{
    public CreatureState()
    {
        CreatureTransform = new NetworkTransform();
        Attributes = Object(new CreatureAttributes(), "Attributes");
        MobStats = Object(new CreatureMobStats(), "MobStats");
    }

    public NetworkTransform CreatureTransform { get; private set; }

    public CreatureAttributes Attributes { get; private set; }

    int _Faction;
    public int Faction
    {
        get { return _Faction; }
        set
        {
            if (_Faction == value) return;
            _Faction = value;
            Changed("Faction");
        }
    }

    public CreatureMobStats MobStats { get; private set; }
}
