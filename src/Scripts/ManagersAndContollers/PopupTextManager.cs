/*
 * Shows short floating text labels by recycling a fixed pool of prefab instances that are built
 * once in Awake under a "POPUPS" object on the canvas. All three public entry points write into
 * the slot at poolIndex, start a two-second hide coroutine for it, and then advance the index
 * round-robin. The world-position variant defers this work to a coroutine, so the slot is chosen
 * when the popup actually appears rather than when it is requested. Each entry point does nothing
 * while showPopup is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupTextManager : MonoBehaviour {

	public GameObject popupPrefab;
	public Transform canvas;
	/// <summary>
	/// Fixed-size ring of popup objects; nothing is added after CreatePool, so every popup reuses
	/// one of these.
	/// </summary>
	private List<GameObject> popupPool;
	/// <summary>
	/// Next slot to use, wrapping from Count - 1 back to 0 (with 85 slots, 84 is followed by 0).
	/// </summary>
	private int poolIndex;
	public bool showPopup = true;
	public bool firstInH = true;
	
	public static PopupTextManager Instance;
	
	private void Awake()
	{
		Instance = this;
		// Deactivating and then reactivating the canvas object re-runs OnDisable/OnEnable on it
		// and its children before the pool is built.
		canvas.gameObject.SetActive(false);
		canvas.gameObject.SetActive(true);
		CreatePool(85);
	}

	private void CreatePool(int size)
	{
		popupPool = new List<GameObject>();
		
		// When no prefab is assigned, the prefab is loaded from Resources and the canvas field is
		// replaced by the first Canvas found in the scene, even if one was assigned.
		if (!popupPrefab){
			popupPrefab = Resources.Load<GameObject>("Prefabs/UIs/_PopupDamage");
			canvas = FindObjectOfType<Canvas>().transform;
		}
		
		
		Transform g = new GameObject("POPUPS").transform;
		g.parent = canvas;
		
		// Sibling index 0 makes the container the first child of the canvas, so UI siblings drawn
		// after it render on top of the popups.
		if (firstInH) {
			g.transform.SetSiblingIndex(0);
		}

		for (int i=0; i<size; i++){

			GameObject newMember = Instantiate(popupPrefab) as GameObject;
			newMember.transform.SetParent(g);
			newMember.SetActive(false);
			popupPool.Add(newMember);
		}
	}

	/// <summary>
	/// Converts world (x, y) at z = -1 to screen space through CameraController's camera, jitters
	/// it by up to ±0.65 pixels on each axis, and uses a fixed font size of 25. Any exception, such
	/// as a missing camera instance, is swallowed, so that popup simply does not appear.
	/// </summary>
	public void CreatePopupRPC(float x, float y, string text, float r, float g, float b)
	{
		try{
			if (showPopup){
				Vector2 pos = CameraController.Instance.cam.WorldToScreenPoint(new Vector3(x, y, -1));
				pos += new Vector2(Random.Range(-0.65f, 0.65f), Random.Range(-0.65f, 0.65f));
				popupPool[poolIndex].transform.position = pos;
				popupPool[poolIndex].GetComponentInChildren<Text>().text = text;
				popupPool[poolIndex].GetComponentInChildren<Text>().color = new Color(r, g, b, 1f);
				popupPool[poolIndex].GetComponentInChildren<Text>().fontSize = 25;
	
				StartCoroutine(DeactevePopup(poolIndex));
	
				// If more than the pool size of popups are shown within two seconds, a slot is
				// reused while its earlier hide coroutine is still pending, and that coroutine
				// hides the new text at the old deadline.
				if (poolIndex < popupPool.Count - 1){
					poolIndex++;
				}else{
					poolIndex = 0;
				}
			}
		}catch{
			
		}

	}
	
	//Использовать для ui popups
	public void CreatePopupText(Vector2 screenPosition, string text, Color color, float size=1)
	{
		try{
			if (showPopup){
				screenPosition += new Vector2(Random.Range(-0.65f, 0.65f), Random.Range(-0.65f, 0.65f));
				popupPool[poolIndex].transform.position = screenPosition;
				popupPool[poolIndex].GetComponentInChildren<Text>().text = text;
				popupPool[poolIndex].GetComponentInChildren<Text>().color = color;
				popupPool[poolIndex].GetComponentInChildren<Text>().fontSize = (int)(25 * size);
	
				StartCoroutine(DeactevePopup(poolIndex));
	
				if (poolIndex < popupPool.Count - 1){
					poolIndex++;
				}else{
					poolIndex = 0;
				}
			}
		}catch{
			
		}
	}
	
	//Использовать для world popups - чтобы корректно брать позицию камеры в момент вызова попапа
	public void CreatePopupText_WorldPosition(Vector2 worldPosition, string text, Color color, float size=1)
	{
		try{
			if (showPopup){
				StartCoroutine(ShowPopup_WorldPosition(worldPosition, text, color, size));
			}
		}catch{
			
		}
	}

	private IEnumerator ShowPopup_WorldPosition(Vector2 worldPosition, string text, Color color, float size=1)
	{
		// Polls until the time scale is non-zero, so no popup is placed while the game is paused.
		while (Time.timeScale == 0){
			yield return new WaitForFixedUpdate();
		}

		// WaitForSeconds uses scaled time, so this 0.2-second delay stretches under slow motion.
		yield return new WaitForSeconds(0.2f);

		// Uses Camera.main at this moment, after the delay, so camera movement during the wait is
		// reflected.
		Vector2 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
		screenPosition += new Vector2(Random.Range(-0.65f, 0.65f), Random.Range(-0.65f, 0.65f));
		popupPool[poolIndex].transform.position = screenPosition;
		popupPool[poolIndex].GetComponentInChildren<Text>().text = text;
		popupPool[poolIndex].GetComponentInChildren<Text>().color = color;
		popupPool[poolIndex].GetComponentInChildren<Text>().fontSize = (int)(25 * size);

		StartCoroutine(DeactevePopup(poolIndex));

		if (poolIndex < popupPool.Count - 1){
			poolIndex++;
		}else{
			poolIndex = 0;
		}
	}
	
	
	/// <summary>
	/// Shows the slot and hides it after two scaled seconds; while the time scale is 0 the popup
	/// stays visible.
	/// </summary>
	IEnumerator DeactevePopup(int index)
	{
		popupPool[index].SetActive(true);
		yield return new WaitForSeconds(2f);
		popupPool[index].SetActive(false);
	}


}
