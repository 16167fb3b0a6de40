/*
 * Picks one entry via GetRandomItem and keeps only the child that is that entry's item; every
 * other child, listed or not, is destroyed.
 */
using UnityEngine;

public class RandomChild : MonoBehaviour
{
    public WeightedRandom_GameObject[] objects;
	private void Awake()
	{
		var obj = WeightedRandom_GameObject.GetRandomItem(objects);

		for(int i = transform.childCount - 1; i >= 0; i--)
		{
			if(transform.GetChild(i).gameObject != obj.item)
				Destroy(transform.GetChild(i).gameObject);
		}
	}
}
