/*
 * Keeps a pool of 100 blood splat objects and reuses them round-robin in SpawnBlood. At Awake they
 * are created through CustomPhotonNetwork, parked at (-100,-100) and made inactive. Each spawn
 * styles a splat as normal, poison or plasma and adds or removes collider, poison and mana-regen
 * behaviour to match. It also schedules the splat to turn off after 12 to 25 seconds. Normal
 * splats are tracked in activeBloodList, which CheckStaingOnBlood prunes and searches for
 * proximity tests.
 */
using System.Collections.Generic;
using UnityEngine;

public class BloodManager : MonoBehaviour
{
    public static BloodManager Instance;

    [Header("Blood Pool")]
    public GameObject bloodPrefab;
    private int bloodSize = 100;
    public List<GameObject> bloodsPool = new List<GameObject>();
    public List<Transform> activeBloodList = new List<Transform>();
    private int bloodsIndex;  

    private void Awake()
    {
        Instance = this;
        CreateBloodPool(bloodSize);
    }
    
    private void CreateBloodPool(int size)
    {
        for (int i = 0; i < size; i++)
        {
            var blood = CustomPhotonNetwork.Instantiate(bloodPrefab, new Vector3(-100f, -100f), Quaternion.identity);
            bloodsPool.Add(blood);
            var sr = blood.GetComponent<BloodPhotonController>().SR;
            var rs = blood.GetComponent<BloodPhotonController>().RS;
            blood.SetActive(false);
        }
    }

    /// <summary>
    /// randomRange scales the jitter: each axis moves by up to half of it, so randomRange 2
    /// scatters within ±1 unit. A destroyed pool slot is skipped, but the index still advances.
    /// </summary>
    public void SpawnBlood(BloodType type, Vector2 position, float randomRange)
    {
        if (bloodsPool[bloodsIndex])
        {
            GameObject blood = bloodsPool[bloodsIndex];
            var bloodController = blood.GetComponent<BloodPhotonController>();
            bloodController.RS.Randomize();

            blood.SetActive(true);
            blood.transform.position = position + new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)) * randomRange;
            blood.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));

            float poisonY = Random.Range(0f, 0.5f);
            float poisonBrownLike = Random.Range(0f, 0.2f);
            Color color = Color.red;

            CircleCollider2D col;
            blood.TryGetComponent<CircleCollider2D>(out col);

            // Poison and plasma splats need a small trigger collider. Normal splats lose any
            // collider left from an earlier use and join activeBloodList. A reused poison or
            // plasma splat keeps the collider it already has.
            if (type != BloodType.normal && col == null)
            {
                col = blood.AddComponent(typeof(CircleCollider2D)) as CircleCollider2D;
                col.radius = 0.2f;
                col.isTrigger = true;
            }
            else if (type == BloodType.normal)
            {
                activeBloodList.Add(blood.transform);
                Destroy(col);
            }

            // Reset first, because pooled objects keep components and values from their previous
            // spawn.
            blood.GetComponent<PoisonTrigger>().UsePoisoning = false;
            if (type == BloodType.poison)
            {
                // Green tint: red and blue share a value from 0 to 0.2, and green falls between
                // 0.5 and 1.
                bloodController.SR.color = new Color(poisonBrownLike, 1 - poisonY, poisonBrownLike, Random.Range(.75f, 1f));
                blood.GetComponent<PoisonTrigger>().UsePoisoning = true;
                ManaRegen manaRegen;
               
                if (blood.TryGetComponent(out manaRegen))
                {
                    // Zeroes a ManaRegen left on the object from an earlier plasma spawn.
                    manaRegen.speed = 0;
                }
                if (BoltNetwork.IsConnected)
                {
                    blood.GetComponent<BloodPhotonController>().SendChangeBloodEvent(true);
                }
            }
            else if (type == BloodType.plasma)
            {
                bloodController.SR.color = new Color(poisonBrownLike, 1 - poisonBrownLike, 1f, Random.Range(.75f, 1f));
                if (!blood.TryGetComponent(out ManaRegen manaRegen)) manaRegen = blood.AddComponent<ManaRegen>();
                manaRegen.speed = 2;
            }
            else
            {
                // Red darkened by up to 0.2, with alpha between 0.7 and 1.
                bloodController.SR.color = new Color(color.r - poisonBrownLike, color.g - poisonBrownLike, color.b - poisonBrownLike, Random.Range(.7f, 1f));
                if (BoltNetwork.IsConnected)
                {
                    bloodController.SendChangeBloodEvent(false);
                }
            }

            

            bloodController.DisableAfter(Random.Range(12f, 25f));
        }
        

        // Wraps to 0 after the last slot, so the 101st call reuses the first splat even if it has
        // not been disabled yet.
        bloodsIndex++;
        if (bloodsIndex >= bloodsPool.Count)
        {
            bloodsIndex = 0;
        }
    }

    public enum BloodType
    {
        _none,
        /// <summary>
        /// Both names share the value 0.
        /// </summary>
        NONE = _none,
        normal,
        poison,
        plasma,
    }


    public bool CheckStaingOnBlood(Vector2 position, float range = 1)
    {
        RefreshActiveBloodList();
        // Compares squared distances to avoid a square root. With range 1, a splat offset by (0.6,
        // 0.8) from the position gives 1.0 and counts as a hit.
        float powRange = range * range;
        foreach (var blood in activeBloodList)
        {
            if(((Vector2)blood.position - position).sqrMagnitude <= powRange)
            {
                return true;
            }
        }

        return false;
    }

    public void RefreshActiveBloodList()
    {
        if (activeBloodList.Count > 0)
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited. Destroyed or
            // deactivated splats are dropped.
            for (int i = activeBloodList.Count - 1; i >= 0; i--)
            {
                if (activeBloodList[i] == null || !activeBloodList[i].gameObject.activeInHierarchy)
                {
                    activeBloodList.RemoveAt(i);
                }
            }
        }
    }
    public void UpdateBloodList()
    {
        if (bloodsPool.Count > 0)
        {
            // Drops pool entries whose objects were destroyed, which shrinks the pool that the
            // round-robin index cycles over.
            for (int j = bloodsPool.Count - 1; j >= 0; j--)
            {
                if (bloodsPool[j] == null)
                {
                    bloodsPool.RemoveAt(j);
                }
            }
        }
    }
    public void BloodListClear()
    {
        
    }

    private void OnDestroy()
    {
        if (bloodsPool.Count > 0)
        {
            for (int j = bloodsPool.Count - 1; j >= 0; j--)
            {
                if (bloodsPool != null)
                {
                    Destroy(bloodsPool[j]);
                }
            }
        }
    }
}
