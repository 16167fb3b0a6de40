/*
 * Awake removes the object with probability 1 - chance; onlyIfOtherEffects limits this to when
 * other effects are on.
 */
using UnityEngine;

public class ObjectWithChance : MonoBehaviour
{
	[Range(0f, 1f)] public float chance = 1f;
	public bool onlyIfOtherEffects;
    private void Awake()
    {
		if (Random.value > chance)
		{
			if (!onlyIfOtherEffects || SettingsManager.Instance.vid_otherEffects.isOn)
				Destroy(gameObject);
		}
    }
}
