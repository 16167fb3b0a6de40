/*
 * Passes a hit to a usable object: with IUO_parent set and a parent UsableObject, the parent IUO
 * is used when its Condition accepts the source; otherwise a child IUO is tried.
 */
using UnityEngine;

public class ActivateOnAttack : MonoBehaviour
{
	public bool IUO_parent = true;
	public void SetDamage(Creature source)
	{
		if (IUO_parent && GetComponentInParent<UsableObject>())
		{
			if (GetComponentInParent<IUO>().Condition(source))
			{
				GetComponentInParent<IUO>().UO?.OnUse();
			}
			return;
		}
		if (GetComponentInChildren<IUO>())
		{
			if (GetComponentInChildren<IUO>().Condition(source))
			{
				GetComponentInChildren<IUO>().UO?.OnUse();
			}
		}
	}
}
