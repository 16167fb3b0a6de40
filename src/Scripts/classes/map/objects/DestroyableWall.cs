/*
 * A breakable wall tile that ignores hits from sources too far away, changes its sprite as HP
 * drops, and at zero HP frees its map cell, plays effects and may spawn mobs and loot. Awake first
 * uses the distance to the map border to decide whether the wall stays breakable, then sorts the
 * damage sprites that SetDamage later scans from the top. SpawnOnDestroy runs inside SetDamage
 * just before the object is destroyed, so it still reads this wall's position.
 */
using System.Linq;
using UnityEngine;

public class DestroyableWall : MonoBehaviour
{
    /// <summary>
    /// Current health; scaled once in Awake for walls near the map border and lowered by SetDamage.
    /// </summary>
    [SerializeField] private float HP;
    /// <summary>
    /// Sprite thresholds; Awake sorts them ascending by hpValue, and the lookup in SetDamage
    /// depends on that order.
    /// </summary>
    [SerializeField] private CustomHealthSprite[] destrStates;

    [SerializeField] private GameObject damageParticles;
    [SerializeField] private GameObject destroyParticles;

    [SerializeField] private SpriteRenderer SR;

    [Header("Sounds")]
    [SerializeField] AudioClip[] SFX_OnHit;
    [SerializeField] AudioClip[] SFX_OnDestroy;

    [Header("On Destroy")]
    [SerializeField] private int maxMobs;
    [SerializeField, Range(0f, 1f)] private float spawnChance_mob;
    [SerializeField] private GameObject[] spawnOnDestroy_mobs;
    [SerializeField] private int maxLoot;
    [SerializeField, Range(0f, 1f)] private float spawnChance_loot;
    [SerializeField] private GameObject[] spawnOnDestroy_loot;

    [System.Serializable]
    public class CustomHealthSprite
    {
        //спрайт  привязан к значению здоровья
        public float hpValue;
        public Sprite sprite;
    }

    private void Awake()
    {
        // Walls within 7 columns or 8 rows of the map edge get 50% more HP; e.g. with sizeX 50, a
        // wall at x 44 counts (44 >= 43) and one at x 42 does not.
        if (Mathf.RoundToInt(transform.position.x) <= 7 || Mathf.RoundToInt(transform.position.x) >= GenerationManager.Instance.GEN.sizeX - 7 || Mathf.RoundToInt(transform.position.y) <= 8 || Mathf.RoundToInt(transform.position.y) >= GenerationManager.Instance.GEN.sizeY - 8)
        {
            HP *= 1.5f;
            // Closer still, within 4 columns or 5 rows, the wall loses all child colliders and
            // this component, so it neither blocks nor takes damage; the return skips the sprite
            // setup below.
            if (Mathf.RoundToInt(transform.position.x) <= 4 || Mathf.RoundToInt(transform.position.x) >= GenerationManager.Instance.GEN.sizeX - 4 || Mathf.RoundToInt(transform.position.y) <= 5 || Mathf.RoundToInt(transform.position.y) >= GenerationManager.Instance.GEN.sizeY - 5)
            {
                foreach (var item in GetComponentsInChildren<Collider2D>())
                {
                    Destroy(item);
                }
                Destroy(this);
                return;
            }
        }

        if (SR == null)
        {
            SR = GetComponentInChildren<SpriteRenderer>();
        }
        destrStates = destrStates.OrderBy(s => s.hpValue).ToArray();
    }

    /// <summary>
    /// Спавн при уничтожении
    /// </summary>
    public void SpawnOnDestroy()
    {
        // Each of the maxMobs slots is an independent roll, so 4 slots at chance 0.25 give one mob
        // on average and at most four.
        if (spawnOnDestroy_mobs.Length != 0 && maxMobs > 0)
            for (int i = 0; i < maxMobs; i++)
            {
                if (Random.value < spawnChance_mob)
                {
                    // Spawns are spread up to 0.3 units on each axis so several do not stack on
                    // one point.
                    Vector3 randPos = new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));
                    // The integer Random.Range excludes its upper bound, so every index of the
                    // array can be picked.
                    int cstmID = spawnOnDestroy_mobs.Length == 1 ? 0 : Random.Range(0, spawnOnDestroy_mobs.Length);

                    GameObject mob = CustomPhotonNetwork.Instantiate(spawnOnDestroy_mobs[cstmID], transform.position + randPos, Quaternion.identity);
                    Mob proto = mob.GetComponent<Mob>();
                    // Spawned mobs are put into the demon faction whatever the prefab holds.
                    proto.faction = c.Factions.Demons;
                    if (proto.cachedBloodParticle)
                    {
                        proto.cachedBloodParticle.transform.position = mob.transform.position;
                        proto.cachedBloodParticle.SetActive(true);
                    }
                    // The mob is registered with the game manager before it is asked to look for
                    // targets.
                    GameManager.Instance.AddMob(mob.GetComponent<AIController>(), true);
                    mob.GetComponent<AIController>().OverlapTargets(false);
                }
            }

        if (spawnOnDestroy_loot.Length != 0 && maxLoot > 0)
            for (int i = 0; i < maxLoot; i++)
            {
                if (Random.value < spawnChance_loot)
                {
                    Vector3 randPos = new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));
                    int cstmID = spawnOnDestroy_loot.Length == 1 ? 0 : Random.Range(0, spawnOnDestroy_loot.Length);

                    var item = CustomPhotonNetwork.Instantiate(spawnOnDestroy_loot[cstmID], transform.position + randPos, Quaternion.identity);
                    var proto = item.GetComponent<ItemDrop>();
                    proto.DefInit(false);
                    proto.Init(0.3f);
                }
            }
    }
    //получение урона
    public void SetDamage(float damage, Vector3 sourcePosition)
    {
        // Hits from 1.22 units or farther away (squared distance 1.5) are ignored entirely, with
        // no sound or effect.
        if ((sourcePosition - transform.position).sqrMagnitude < 1.5f)
        {

            HP -= damage;

            if (HP <= 0f)
            {
                // Frees the map cell at the rounded position before this object is destroyed.
                GenerationManager.Instance.GEN.DestroyTile(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y));
                SFXController.Instance.PlaySFX(SFX_OnDestroy, transform.position);
                // Destroy particles are removed after 10 seconds and hit particles after 1 second.
                Destroy(Instantiate(destroyParticles, transform.position, Quaternion.identity), 10f);
                SpawnOnDestroy();
                Destroy(gameObject);
            }
            else
            {
                SFXController.Instance.PlaySFX(SFX_OnHit, transform.position);
                // Hit particles appear 0.4 units from the centre, toward the damage source.
                Destroy(Instantiate(damageParticles, transform.position + (sourcePosition - transform.position).normalized * 0.4f, Quaternion.identity), 1f);

                for (int i = destrStates.Length - 1; i >= 0; i--)
                {
                    // On the ascending list, walking down picks the highest threshold not above
                    // HP; e.g. thresholds 0, 30, 60 with HP 45 select the 30 sprite. If HP is
                    // below every threshold, the sprite stays as it was.
                    if(destrStates[i].hpValue <= HP)
                    {
                        SR.sprite = destrStates[i].sprite;
                        break;
                    }
                }
            }
        }
    }
}
