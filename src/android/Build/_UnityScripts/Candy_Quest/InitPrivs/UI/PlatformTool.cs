using UnityEngine;

public class PlatformTool : MonoBehaviour
{
	public bool Windows;

	public bool Android;

	public bool iOS;

	private void OnEnable()
	{
		if (!Windows)
		{
			base.gameObject.SetActive(value: false);
		}
	}
}
