// Bolt-generated state interface (plain C#): a creature entity (CreaturePhotonController): transform, attributes, faction, mob stats.
using Bolt;

public interface ICreatureState : IState
{
    NetworkTransform CreatureTransform { get; }
    CreatureAttributes Attributes { get; }
    int Faction { get; set; }
    CreatureMobStats MobStats { get; }
}
