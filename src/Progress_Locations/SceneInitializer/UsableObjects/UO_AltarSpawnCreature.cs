/*
 * Runs an altar that spawns a group of creatures around whoever uses it and then gives that user a
 * buff. On use it swaps two object sets and keeps only the creature groups allowed on the current
 * floor. It then picks one group and spawns each of its mobs near the target, away from obstacles.
 * Each spawned mob is made stronger and immortal, drops nothing and joins the configured faction.
 * After use the altar waits timeUseOffset seconds; the next Condition check then swaps the objects
 * back and lets it be used again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class UO_AltarSpawnCreature : IUO
{
    /// <summary>
    /// Candidate groups; a group is eligible only when its minFloor is below the current floor.
    /// </summary>
    public RandomCreature[] creatures;
    public bool randomCreature = false;
    public c.Factions creatureFaction;
    public float rangeAroundTarget = 1;
    public Buff buff;

    public GameObject[] disableOnUse;
    public GameObject[] enableOnUse;

    /// <summary>
    /// Cooldown in seconds; _time holds the moment the altar becomes usable again.
    /// </summary>
    public float timeUseOffset;

    float _time;
    public bool used = false;

    public override bool Condition(Creature t)
    {
        // Reverses the object swap made by OnUse, once, the first time the altar is checked after
        // its cooldown ends.
        if (used && Time.time > _time)
        {
            if (disableOnUse != null && disableOnUse.Length > 0)
            {
                foreach (var i in disableOnUse)
                {
                    if (i != null)
                        i.SetActive(true);
                }
            }

            if (enableOnUse != null && enableOnUse.Length > 0)
            {
                foreach (var i in enableOnUse)
                {
                    if (i != null)
                        i.SetActive(false);
                }
            }

            used = false;
        }

        // Online, only a living user who owns their networked character can use the altar, and
        // never during the cooldown.
        return NetworkCondition(t) && Time.time > _time;
    }

    public override void OnUse()
    {
        if (disableOnUse != null && disableOnUse.Length > 0)
        {
            foreach (var i in disableOnUse)
            {
                if (i != null)
                    i.SetActive(false);
            }
        }

        if (enableOnUse != null && enableOnUse.Length > 0)
        {
            foreach (var i in enableOnUse)
            {
                if (i != null)
                    i.SetActive(true);
            }
        }

        int index = 0;
        List<RandomCreature> cs = new List<RandomCreature>();
        int curFloor = PlayerPrefs.GetInt("curDeep", 1);

        for (int i = 0; i <creatures.Length; i++)
        {
            // The test is strict, so a group with minFloor 3 is eligible only from floor 4 onward.
            // If no group qualifies, nothing spawns and no buff is given, but the cooldown still
            // starts.
            if(creatures[i].minFloor < curFloor)
                cs.Add(creatures[i]);
        }

        if (cs.Count > 0)
        {
            // Either picks a random eligible group or the last one; with 3 eligible groups, the
            // non-random choice is index 2.
            if (randomCreature)
                index = cs.Count > 1 ? Random.Range(0, cs.Count) : 0;
            else
                index = cs.Count > 1 ? cs.Count - 1 : 0;

            foreach (var creature in cs[index].creatures)
            {
                Vector2 spawnPosition = target.transform.position;

                int index_2 = 0;
                // Up to 12 random points within rangeAroundTarget are tested for an obstacle;
                // after that the mob spawns on the target's own position.
                do
                {
                    spawnPosition = (Vector2)target.transform.position + Random.insideUnitCircle * rangeAroundTarget;
                    index_2++;

                    if (index_2 > 12)
                    {
                        spawnPosition = target.transform.position;
                        break;
                    }
                }
                while (target.ctrl.ObstacleToTarget(spawnPosition));

                // The mob is created from its prefab name through the network wrapper and given a
                // random rotation.
                GameObject mob = CustomPhotonNetwork.Instantiate(creature.gameObject.name, spawnPosition, Quaternion.Euler(0, 0, Random.Range(0, 360)));

                if (mob.GetComponent<SavingObject>())
                    Destroy(mob.GetComponent<SavingObject>());

                mob.GetComponent<Mob>().InitializeSpawnedMob(cs[index].time);
                // Adds a quarter of the target's level to the mob's level, and the lines after it
                // zero the reward and add 80 armor.
                mob.GetComponent<Mob>().lvl += target.lvl / 4;
                mob.GetComponent<Mob>().mobPrice = 0;
                mob.GetComponent<Mob>().XP_price = 0;
                mob.GetComponent<Mob>().Armor += 80;

                // The check keeps IMMORTAL from being listed twice.
                if (!mob.GetComponent<AIController>().additional_behaviorsList.Contains(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL))
                    mob.GetComponent<AIController>().additional_behaviorsList.Add(AIController.ADDITIONAL_BEHAVIORS.IMMORTAL);

                mob.GetComponent<Mob>().faction = creatureFaction;

                // Replacing the drop lists with empty ones means the spawned mob drops nothing.
                mob.GetComponent<Mob>().dropItems = new List<SO_Item>();
                mob.GetComponent<Mob>().dropHeals = new List<ItemDrop>();
                mob.GetComponent<Mob>().dropTrash = new List<SO_Item>();
                mob.GetComponent<Mob>().dropedGo = new List<GameObject>();

                // Only a Character target summoning Human-faction mobs gets them as pets on the
                // Pets layer; other combinations spawn free mobs.
                if (target is Character && creatureFaction == c.Factions.Human)
                {
                    ((PlayerController)target.ctrl).AddPet(mob, false);

                    mob.layer = LayerMask.NameToLayer("Pets");
                }
            }

            Buff b = ScriptableObject.CreateInstance<Buff>();

            b = new Buff(buff);

            // The buff lasts as long as the group's time, the same value given to
            // InitializeSpawnedMob.
            b.time = cs[index].time;
            b.timeReal = cs[index].time;

            target.AddEffect(b, true);
        }

        _time = Time.time + timeUseOffset;
        used = true;
    }

    /// <summary>
    /// Puts the altar into its used state without spawning anything. Enabled objects that contain a
    /// ParticleSystem are skipped, so no use effect plays.
    /// </summary>
    public override void DisableIUO()
    {
        if (disableOnUse != null && disableOnUse.Length > 0)
        {
            foreach (var i in disableOnUse)
            {
                if (i != null)
                    i.SetActive(false);
            }
        }

        if (enableOnUse != null && enableOnUse.Length > 0)
        {
            foreach (var i in enableOnUse)
            {
                if (i != null && !i.GetComponentInChildren<ParticleSystem>())
                    i.SetActive(true);
            }
        }

        _time = Time.time + timeUseOffset;
        used = true;
    }
}

/// <summary>
/// One spawn option: the mobs spawned together, the floor they need to be below, and the duration
/// used for the mobs and the buff.
/// </summary>
[System.Serializable]
public class RandomCreature
{
    public Mob[] creatures;
    public int minFloor;
    public float time;
}
