using UnityEngine;

public static class CustomPhotonNetwork
{
	public static GameObject Instantiate(string path, Vector3 position, Quaternion rotation)
	{
		GameObject gameObject = Resources.Load(path) as GameObject;
		if ((bool)gameObject)
		{
			if (BoltNetwork.IsConnected && (bool)gameObject.GetComponent<BoltEntity>())
			{
				return (GameObject)BoltNetwork.Instantiate(gameObject, position, rotation);
			}
			return Object.Instantiate(gameObject, position, rotation);
		}
		return null;
	}

	public static GameObject Instantiate(GameObject go, Vector3 position, Quaternion rotation)
	{
		if ((bool)go)
		{
			if (BoltNetwork.IsConnected && (bool)go.GetComponent<BoltEntity>())
			{
				return (GameObject)BoltNetwork.Instantiate(go, position, rotation);
			}
			return Object.Instantiate(go, position, rotation);
		}
		return null;
	}

	public static void DisableReaction(BoltEntity entity)
	{
		if ((bool)entity && BoltNetwork.IsConnected && entity.IsAttached && !entity.IsOwner)
		{
			SpriteRenderer[] componentsInChildren = entity.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer spriteRenderer in componentsInChildren)
			{
				spriteRenderer.color = Color.clear;
			}
		}
	}
}
