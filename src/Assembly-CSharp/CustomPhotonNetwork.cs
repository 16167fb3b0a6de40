/*
 * Spawns prefabs through BoltNetwork when a session is connected and the prefab has a BoltEntity,
 * and with a local Object.Instantiate otherwise; it can also hide entities owned by another peer.
 */
using UnityEngine;

public static class CustomPhotonNetwork
{
	public static GameObject Instantiate(string path, Vector3 position, Quaternion rotation)
	{
		GameObject gameObject = Resources.Load(path) as GameObject;
		if (gameObject)
		{
			if (BoltNetwork.IsConnected && gameObject.GetComponent<BoltEntity>())
			{
				return (GameObject)BoltNetwork.Instantiate(gameObject, position, rotation);
			}
			return Object.Instantiate(gameObject, position, rotation);
		}
		// Returns null when nothing at path loads as a GameObject, so callers must check the
		// result.
		return null;
	}

	public static GameObject Instantiate(GameObject go, Vector3 position, Quaternion rotation)
	{
		if (go)
		{
			if (BoltNetwork.IsConnected && go.GetComponent<BoltEntity>())
			{
				return (GameObject)BoltNetwork.Instantiate(go, position, rotation);
			}
			return Object.Instantiate(go, position, rotation);
		}
		return null;
	}

	public static void DisableReaction(BoltEntity entity)
	{
		// Acts only on attached entities this peer doesn't own; each child sprite becomes fully
		// transparent while staying enabled.
		if (entity && BoltNetwork.IsConnected && entity.IsAttached && !entity.IsOwner)
		{
			SpriteRenderer[] componentsInChildren = entity.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer spriteRenderer in componentsInChildren)
			{
				spriteRenderer.color = Color.clear;
			}
		}
	}
}
