/*
 * Binds a beam to the breakable wall cell one unit behind it and disables that wall's colliders
 * once generation has cached it. DestroyVoid pushes and damages nearby creatures and containers,
 * removes the tile and wall, and scatters particles and debris.
 */
using UnityEngine;

public class DestroyWall_Beam : MonoBehaviour
{
	Vector2Int positionInt;
	public GameObject particlesOnDestroy;
	public GameObject[] spawnOnDestroy;
	public int spawnObjectsCount = 4;
	public float range = 1;
	public float pushPower = 0.6F;
	[Range(0, 100)]
	public float damagePercentFromMaxHP = 10;
	public float damageDefault = 30;
	public LayerMask targetsLayer;

	/// <summary>
	/// Waits each frame until the generator and its wall cache exist. For example, a beam at (5.0,
	/// 3.0) facing +x maps to cell (4, 3).
	/// </summary>
	System.Collections.IEnumerator Start() {
		while(GenerationManager.Instance == null || GenerationManager.Instance.GEN == null || !GenerationManager.Instance.GEN.HasObjectsOnWallCache)
			yield return new WaitForEndOfFrame();
		Vector2 v = transform.position - transform.right;
		positionInt = new Vector2Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
		Collider2D[] cols = GenerationManager.Instance.GEN.GetDestroyableWallsCache(positionInt).GetComponents<Collider2D>();
		foreach (Collider2D col in cols) {
			col.enabled = false;
		}
	}
	/// <summary>
	/// Container calls this when a DestroyParent container breaks. It uses the cell computed in
	/// Start, so Start must have finished first.
	/// </summary>
	public void DestroyVoid() {
		Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, range, targetsLayer);
		if (cols.Length > 0) {
			for (int c = cols.Length - 1; c >= 0; c--) {
				if (cols[c].TryGetComponent<Creature>(out Creature cr)) {
					cr.ctrl.PushMeFromPoint(transform.position, pushPower);
					// Characters take 1 plus the percentage of max HP, and other creatures take
					// damageDefault plus it: with max HP 200 at 10%, that is 21 or 50.
					cr.SetDamage((cr is Character ? 1 : damageDefault) + cr.HP_max * (damagePercentFromMaxHP * 0.01F), 10, true, this, true, true);
				}
				else if (cols[c].TryGetComponent<Container>(out Container con) && con.canBeDestroyedByTrap) {
					// Flagged as non-player damage, so the container skips haptics and camera
					// shake.
					con.SetDamage(10, true);
				}
			}
		}

		GenerationManager.Instance.GEN.DestroyTile(positionInt.x, positionInt.y);
		Destroy(GenerationManager.Instance.GEN.GetDestroyableWallsCache(positionInt));
		GenerationManager.Instance.GEN.RemoveDestroyableWallsCache(positionInt);
		Instantiate(particlesOnDestroy, transform.position, Quaternion.identity);
		Instantiate(particlesOnDestroy, transform.position - transform.right, Quaternion.identity);
		if (spawnOnDestroy.Length > 0) {
			// Each pass makes up to two pieces, each with a 75% chance: one near the beam and one
			// near the wall cell. The count field runs down to zero, so a second call spawns
			// nothing.
			while (spawnObjectsCount > 0) {
				if (Random.value < 0.75F)
					Instantiate(spawnOnDestroy[spawnOnDestroy.Length == 1 ? 0 : Random.Range(0, spawnOnDestroy.Length)],
					            (Vector3) ((Vector2) transform.position + Random.insideUnitCircle * 1.5F),
					            Quaternion.Euler(0, 0, Random.Range(0, 360)));
				if (Random.value < 0.75F)
					Instantiate(spawnOnDestroy[spawnOnDestroy.Length == 1 ? 0 : Random.Range(0, spawnOnDestroy.Length)],
					            (Vector3) ((Vector2) (transform.position - transform.right) + Random.insideUnitCircle * 1.25F),
					            Quaternion.Euler(0, 0, Random.Range(0, 360)));
				spawnObjectsCount--;
			}
		}
		CameraController.Instance.Shake(0.12F, 0.2F);
	}
}
