/*
 * Drives a minimap camera. It keeps a zoom value saved in FileBasedPrefs, applies it as the
 * camera's orthographic size, and bounds FollowForCharacter so the view stays within the generated
 * map. Start registers the static Instance, then waits for the generator to report a nonzero width
 * before computing the bounds again.
 */
using System.Collections;
using UnityEngine;

public class MinimapController : MonoBehaviour
{
	public FollowForCharacter _ffc;

	public bool fullscreen;

	public float minFov = 8f;

	public float maxFov = 17f;

	private float currentFov = 11f;

	private Camera cam;

	public static MinimapController Instance;

	private bool updated;

	private GenerationManager GenM => GenerationManager.Instance;

	private IEnumerator Start()
	{
		Instance = this;
		cam = GetComponentInChildren<Camera>();
		currentFov = FileBasedPrefs.GetFloat("currentFov", 10f);
		_ffc = GetComponent<FollowForCharacter>();
		UpdateMapBorder();
		if (GenM.GEN && GenM.GEN.sizeX != 0)
		{
			yield break;
		}
		while (!GenM.GEN || GenM.GEN.sizeX == 0)
		{
			yield return new WaitForSeconds(0.05f);
		}
		UpdateMapBorder();
	}

	public void UpdateMapBorder(bool useClamp = true)
	{
		if (!cam)
		{
			cam = GetComponentInChildren<Camera>();
		}
		if (useClamp)
		{
			// Fullscreen widens the allowed range; with defaults 8 to 17, fullscreen allows 11 to
			// 23.
			currentFov = Mathf.Clamp(currentFov, minFov + (fullscreen ? 3 : 0), maxFov + (fullscreen ? 6 : 0));
		}
		cam.orthographicSize = currentFov;
		FileBasedPrefs.SetFloat("currentFov", currentFov);
		if (_ffc)
		{
			_ffc.useBorder = true;
			// With size 11 on a map 60 wide, the centre may move from x 9 to x 49.
			_ffc.minBorder.x = cam.orthographicSize - 2f;
			_ffc.minBorder.y = cam.orthographicSize - 2f;
			if (GenM && GenM.GEN)
			{
				_ffc.maxBorder.x = (float)GenM.GEN.sizeX - cam.orthographicSize;
				_ffc.maxBorder.y = (float)GenM.GEN.sizeY - cam.orthographicSize;
				if (_ffc.maxBorder.x > 0f)
				{
					// Set once the map is wide enough to give a positive upper border.
					updated = true;
				}
			}
		}
	}

	public void EnableFollow(bool b)
	{
		if (_ffc)
		{
			_ffc.stop = !b;
		}
	}

	public void ButtonZoomIn()
	{
		currentFov--;
		UpdateMapBorder();
	}

	public void ButtonZoomOut()
	{
		currentFov++;
		UpdateMapBorder();
	}

	public void SetFov(int i)
	{
		currentFov = i;
		UpdateMapBorder();
	}

	public void SetFov()
	{
		if (GenM && GenM.GEN)
		{
			// Integer division: a map 45 wide gives size 22 with the camera at x 22. Clamping is
			// skipped so the value can exceed the zoom limits.
			currentFov = GenM.GEN.sizeX / 2;
			base.transform.root.position = new Vector3((float)(GenM.GEN.sizeX / 2), (float)(GenM.GEN.sizeY / 2), -10f);
		}
		UpdateMapBorder(false);
	}

	public float GetFOV()
	{
		return currentFov;
	}
}
