// What a usable object does when a creature comes, stays, uses it and leaves (IUO is the base behaviour).
using UnityEngine;

public interface IUObject
{
    Creature target { get; set; }
    void Initialize();
    bool Condition(Creature t);
    void OnEnter(GameObject obj);
    void OnStay();
    void OnUse();
    void OnExit();
}
