/*
 * A placeholder that, when Init is called, either vanishes by chance or spawns a random networked
 * mob for the location named by next. It sets that mob's level, behaviours, speeds and ranges,
 * registers it with the game manager and destroys itself. Start can then point the mob at the
 * local player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomMob : MonoBehaviour
{
    /// <summary>
    /// Keeps its default value when next names no listed floor.
    /// </summary>
    c.MapTypes location;
    [Range(0f, 1f)] public float chance = 1f;

    public List<GameObject> catacombsMobs;
    public List<GameObject> cryptMobs;
    public List<GameObject> prisonMobs;
    public List<GameObject> tombMobs;
    public List<GameObject> waterDungMobs;
    public List<GameObject> ruinsMobs;
    /// <summary>
    /// Used for the dirt dungeon floor type.
    /// </summary>
    public List<GameObject> grottoMobs;
    public float speedMovement_mod = 1f,speedAttack_mod = 1f,range_mod = 1f;

    [Space]
    public bool disableWalking, disableMeleeCombat, autoFindPlayer;

    [HideInInspector]
    public string next;

    AIController ai;

    public void Init()
    {
        // With chance 0.7, about three in ten placeholders are destroyed without spawning.
        if (Random.value > chance)
        {
            Destroy(gameObject);
            return;
        }

        switch (next)
        {
            case "floor_catacombs":
            case "floor_catacombsBoss":
                location = c.MapTypes.CATACOMBS;
                break;
            case "floor_crypt":
                location = c.MapTypes.CRYPT;
                break;
            case "floor_prison":
            case "floor_prisonBoss":
                location = c.MapTypes.PRISON;
                break;
            case "floor_tomb":
                location = c.MapTypes.TOMB;
                break;
            case "floor_waterDung":
                location = c.MapTypes.WATERDUNG;
                break;
            case "floor_ruins":
                location = c.MapTypes.RUINs;
                break;
            case "floor_dirtDung":
                location = c.MapTypes.DIRT_DUNG;
                break;
            default:
                break;
        }
        Replace();
    }
    void Replace()
    {
        switch (location)
        {
            case c.MapTypes.CATACOMBS:
                // Each case picks a uniformly random prefab from that location's list.
                ai = CustomPhotonNetwork.Instantiate(catacombsMobs[Random.Range(0, catacombsMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.PRISON:
                ai = CustomPhotonNetwork.Instantiate(prisonMobs[Random.Range(0, prisonMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.CRYPT:
                ai = CustomPhotonNetwork.Instantiate(cryptMobs[Random.Range(0, cryptMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.TOMB:
                ai = CustomPhotonNetwork.Instantiate(tombMobs[Random.Range(0, tombMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.WATERDUNG:
                ai = CustomPhotonNetwork.Instantiate(waterDungMobs[Random.Range(0, waterDungMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.RUINs:
                ai = CustomPhotonNetwork.Instantiate(ruinsMobs[Random.Range(0, ruinsMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.DIRT_DUNG:
                ai = CustomPhotonNetwork.Instantiate(grottoMobs[Random.Range(0, grottoMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.BOSS:
                break;
            case c.MapTypes._SHOP:
                break;
            case c.MapTypes._AMBUSH:
                break;
            case c.MapTypes.TOWN:
                break;
            case c.MapTypes.TUTORIAL:
                break;
            default:
                break;
        }

        // Prefabs that carry no rotation get a random whole-degree facing.
        if(ai.transform.rotation == Quaternion.identity)
        {
            ai.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
        }
        ai.GetComponent<Creature>().lvl = Generation.GetRandomMobLvl();
        GameManager.Instance.AddMob(ai, true);

        if (disableWalking)
        {
            ai.behaviorsList.Remove(AIController.BEHAVIORS.WALKABLE);
        }
        if (disableMeleeCombat)
        {
            ai.behaviorsList.Remove(AIController.BEHAVIORS.COMBAT_MELEE);
        }

        // Modifiers multiply movement speed and the ranges but divide attack cooldown, so a
        // speedAttack_mod of 2 halves the cooldown and doubles the attack rate.
        ai.speed_move *= speedMovement_mod;
        ai._creature.attackCD /= speedAttack_mod;
        ai.agrRange *= range_mod;
        ai.pursuitDistance *= range_mod;
        ai.trigger.GetComponent<CircleCollider2D>().radius *= range_mod;

        // The placeholder is removed once the mob exists.
        Destroy(gameObject);
    }

    IEnumerator Start()
    {
        if (autoFindPlayer)
        {
            // Waits frame by frame until the local player exists, then makes it the mob's target;
            // this reads ai, so Replace must already have run.
            yield return new WaitWhile(() => GameManager.Instance.Player_Mine() == null);
            ai._target = (GameManager.Instance.Player_Mine() ?? GameObject.FindGameObjectWithTag("Player").GetComponent<Character>()).transform;
        }
    }
}
