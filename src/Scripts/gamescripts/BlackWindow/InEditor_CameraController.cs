/*
 * Editor camera control for an orthographic camera. Holding the right mouse button or dragging
 * with two fingers pans it. Pinching or the scroll wheel zooms it, with the size clamped between
 * zoomMin and zoomMax. lastDragPosition is the shared pan anchor, reset at each drag start and
 * after every move.
 */
using UnityEngine;

public class InEditor_CameraController : MonoBehaviour
{
	public float drag_speed = 3.0f;
	public float zoom_speed = 3.0f;
	public float zoomMin = 1;
	public float zoomMax = 20;

	Vector3 lastDragPosition;
	
	Camera cam;

	void Awake()
	{
		cam = GetComponent<Camera>();
	}

	void Update()
	{
		Drag();
		Zoom();
	}

	void Drag()
	{
		if (Input.GetMouseButtonDown(1))
			lastDragPosition = Input.mousePosition;
		else
			if (Input.GetMouseButton(1))
		{
			// The pan grows with zoom: a 20-pixel move at size 5 gives a delta of 10 before the
			// speed factors, and LeftShift doubles it.
			Vector2 delta = (lastDragPosition - Input.mousePosition) * cam.orthographicSize / 10;
			transform.Translate(delta * Time.deltaTime * 0.25f * drag_speed * (Input.GetKey(KeyCode.LeftShift) ? 2f : 1f));

			lastDragPosition = Input.mousePosition;
		}

		// The anchor is the midpoint of both fingers, reset when the second finger lands so the
		// pan doesn't jump.
		if (Input.touchCount == 2 && Input.touches[1].phase == TouchPhase.Began)
			lastDragPosition = (Input.touches[0].position + Input.touches[1].position) / 2;
		else
			if (Input.touchCount == 2 && Input.touches[0].phase == TouchPhase.Moved && Input.touches[1].phase == TouchPhase.Moved)
		{
			Vector2 delta = ((Vector2)lastDragPosition - (Input.touches[0].position + Input.touches[1].position) / 2) * cam.orthographicSize / 10;
			transform.Translate(delta * Time.deltaTime * 0.125f * drag_speed);

			lastDragPosition = (Input.touches[0].position + Input.touches[1].position) / 2;
		}
	}

	void Zoom()
	{
		if (Input.touchCount == 2)
		{
			// Store both touches.
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
				
			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
				
			// Find the magnitude of the vector (the distance) between the touches in each frame.
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
				
			// Find the difference in the distances between each frame.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
				
			PR_Editor.Log("deltaMagnitudeDiff: " + deltaMagnitudeDiff);

			// Changes under 8 pixels are ignored. Fingers moving closer give a positive
			// difference, which enlarges the size and zooms out.
			if (Mathf.Abs(deltaMagnitudeDiff) > 8f)
				cam.orthographicSize = Mathf.Clamp(cam.orthographicSize + deltaMagnitudeDiff * Time.fixedDeltaTime * 0.1f * zoom_speed, zoomMin, zoomMax);
		}

		// Scrolling forward shrinks the size; it's skipped while LeftShift or LeftControl is held.
		if (Input.GetAxis("Mouse ScrollWheel") != 0f && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.LeftControl))
			cam.orthographicSize = Mathf.Clamp(cam.orthographicSize - Input.GetAxis("Mouse ScrollWheel") * zoom_speed, zoomMin, zoomMax);
	}
}
