/*
 * Each frame, sends this object's 2D position to the fog material as the x and z of a numbered
 * player vector.
 */
using UnityEngine;

public class FogOfWarPlayer : MonoBehaviour
{
	public Renderer FogOfWarRenderer;

	public int number;

	private Vector3 pos;

	private void LateUpdate()
	{
		pos.x = base.transform.position.x;
		pos.z = base.transform.position.y;
		FogOfWarRenderer.sharedMaterial.SetVector("_Player" + number + "_Pos", pos);
	}
}
