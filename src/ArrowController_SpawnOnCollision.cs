/*
 * Extends the arrow so that its first contact with a Wall-tagged collider that has no Creature, or
 * with a Container, spawns SpawnedObject; a spawned Mob is registered with GameManager and aimed
 * at the nearest player, and every contact then goes on to the base handler.
 */
using UnityEngine;

public class ArrowController_SpawnOnCollision : ArrowController
{
	public GameObject SpawnedObject;

	[Header("ArrowController_SpawnOnCollision")]
	public bool spawnObjectOnEnterWall = true;

	public float rotationMod;

	private bool done;

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (!done && spawnObjectOnEnterWall && ((collision.CompareTag("Wall") && !collision.GetComponent<Creature>()) || collision.GetComponent<Container>()))
		{
			// transform.right is the travel direction set by the base rotation, so the object
			// appears half a unit back along the path, turned by rotationMod degrees.
			GameObject gameObject = Object.Instantiate(SpawnedObject, base.transform.position - base.transform.right * 0.5f, Quaternion.Euler(0f, 0f, base.transform.rotation.eulerAngles.z + rotationMod));
			if (gameObject.TryGetComponent<Mob>(out Mob component))
			{
				if (component.cachedBloodParticle)
				{
					component.cachedBloodParticle.transform.position = base.transform.position;
					component.cachedBloodParticle.SetActive(value: true);
				}
				GameManager.Instance.AddMob(component.GetComponent<AIController>());
				component.GetComponent<AIController>()._target = GameManager.Instance.Player_Nearest(gameObject.transform.position).transform;
			}
			done = true;
		}
		base.OnTriggerEnter2D(collision);
	}
}
