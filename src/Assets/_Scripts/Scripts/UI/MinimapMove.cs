/*
 * Lets the player pan and zoom the minimap while enabled, and pauses the minimap's
 * character-following until this component is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MinimapMove : MonoBehaviour, IDragHandler {

	 Vector2 minPosition;
 	 Vector2 maxPosition;

	Transform targetTransform;

	public float translateSpeed;

	void OnEnable () {
		targetTransform = MinimapController.Instance.transform;
		// The borders are read once per enable, so later changes to them take effect only after
		// re-enabling.
		minPosition = MinimapController.Instance.GetComponent<FollowForCharacter> ().minBorder;
		maxPosition = MinimapController.Instance.GetComponent<FollowForCharacter> ().maxBorder;
		MinimapController.Instance.GetComponent<FollowForCharacter> ().stop = true;
	}

	void OnDisable () {
		MinimapController.Instance.GetComponent<FollowForCharacter> ().stop = false;
	}

	void Update () {
		// Scroll zoom takes priority, and keys pan only in frames without scroll, by 0.3 units per
		// frame at full axis.
		if (Input.GetAxis ("Mouse ScrollWheel") > 0f) {
			MinimapController.Instance.ButtonZoomIn ();
		} else if (Input.GetAxis ("Mouse ScrollWheel") < 0f) {
			MinimapController.Instance.ButtonZoomOut ();
		} else if (Input.GetAxisRaw ("Horizontal") != 0 || Input.GetAxisRaw ("Vertical") != 0) {
			Move (new Vector2 (Input.GetAxisRaw ("Horizontal"), Input.GetAxisRaw ("Vertical")) * 0.3f);
		}
	}


	public void OnDrag (PointerEventData eventData){
		// Dragging moves the map opposite to the pointer; e.g. a delta of (10, 0) with
		// translateSpeed 0.05 moves it by (-0.5, 0).
		Move (eventData.delta * -translateSpeed);
	}

	void Move (Vector2 direction) {
		if (targetTransform) {
			targetTransform.Translate (direction);
			// Translate works in local space, and then the world x and y are clamped to the
			// borders.
			targetTransform.position = new Vector3 (Mathf.Clamp (targetTransform.position.x, minPosition.x, maxPosition.x), Mathf.Clamp(targetTransform.position.y, minPosition.y, maxPosition.y), targetTransform.position.z);
		}
	}

}
