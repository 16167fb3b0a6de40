/*
 * Deactivates its object on enable unless the current platform's flag is set; any platform other
 * than Android or iPhone checks Windows.
 */
using UnityEngine;

public class PlatformTool : MonoBehaviour
{
	public bool Windows;

	public bool Android;

	public bool iOS;

	private void OnEnable()
	{
		if (Application.platform == RuntimePlatform.Android ? !Android : (Application.platform == RuntimePlatform.IPhonePlayer ? !iOS : !Windows))
		{
			base.gameObject.SetActive(value: false);
		}
	}
}
