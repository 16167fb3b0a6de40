/*
 * Decides whether a mercenary mob in the scene stays, and sets up the ones that stay. It runs only
 * offline, waits 0.1 seconds and handles only mobs at full HP. A mob that stays is reset to 0 on
 * its "mercenary_" counter, levelled by dungeon depth and given a price rounded to 250.
 * SetAsMercenary later turns a hired creature into the local player's pet.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class MercenaryController:MonoBehaviour
{
    public int minFloor = 5;
    [Range(0, 1)]
    public float chanceBeforeMinFloor = 0.05f;
    [Range(0, 1)]
    public float chanceAfterMinFloor = 0.3f;

    IEnumerator Start()
    {
        // Any mercenary is removed as soon as a Bolt session is connected.
        if(BoltNetwork.IsConnected)
        {
            Destroy(gameObject);
            yield break; 
        }

        yield return new WaitForSeconds(.1f);

        var M = GetComponent<Mob>();

        if (M.FullHP)
        {
            // Saving is turned off here and turned back on by SetAsMercenary.
            GetComponent<SavingObject>().active = false;

            bool destroy = false;
            // The mob is removed if the "waterDung" value is below 1 or the player already has a
            // pet with this creatureID. At or past minFloor, it stays with chance
            // chanceAfterMinFloor. Below minFloor, it stays with chance chanceBeforeMinFloor, or
            // for certain once its counter is above 3.
            if (FileBasedPrefs.GetInt("waterDung", 0) < 1)
                destroy = true;
            else
            if (((PlayerController)GameManager.Instance.Player_Mine().ctrl).HasPet(GetComponent<Creature>().creatureID))
                destroy = true;
            else
            if (PlayerPrefs.GetInt("curDeep", 1) >= minFloor || FileBasedPrefs.GetInt("realDeep", 1) >= minFloor)
            {
                if (Random.value > chanceAfterMinFloor)
                    destroy = true;
            }
            else
            if (Random.value > chanceBeforeMinFloor)
            {
                if(FileBasedPrefs.GetInt("mercenary_" + M.creatureID, 0) <= 3)
                    destroy = true;
            }

            // Any existing dungeon save also removes the mob. Each removal adds one to the
            // counter, so after four removals below minFloor the mob is kept.
            if (destroy || DungeonSaving.HaveSave() || DungeonSaving.HaveStaticSave()) //save at first in the dungeon!!!
            {
                FileBasedPrefs.SetInt("mercenary_" + M.creatureID, FileBasedPrefs.GetInt("mercenary_" + M.creatureID, 0) + 1);

                if (BoltNetwork.IsConnected)
                    BoltNetwork.Destroy(gameObject);
                else
                    Destroy(gameObject);

                yield break;
            }

            FileBasedPrefs.SetInt("mercenary_" + M.creatureID, 0);

            // For example, a depth of 6 gives 12, then 12/5 = 2.4, which rounds to 2, so the level
            // is 10.
            int level = (int)RoundToFraction(FileBasedPrefs.GetInt("curDeep", 1) * 2f, 5f);

            M.lvl = level;
            // The HP and armor bonuses are added before Init, and stamina is topped up after it.
            M.HP_max += M.lvl * 1.5f;
            M.Armor += M.lvl;

            M.Init();

            M.ST_cur += M.ST_max;

            // For example, a price of 1100 becomes 1650 and then rounds to 1750.
            if(M.upper != 0)
                M.mobPrice = (int)(M.mobPrice * 1.5f);
            M.mobPrice = (int)RoundToFraction(M.mobPrice, 250);

            transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Rounds to the nearest multiple of fraction. Math.Round rounds exact halves to the even
    /// number, so 625 with a fraction of 250 gives 500.
    /// </summary>
    public static float RoundToFraction(float value, float fraction) 
    {
        return((float)System.Math.Round(value / fraction)) * fraction;
    }

    public static void SetAsMercenary(Creature hiringPet)
    {
        // Falls back to the object tagged Player when the game manager or local player is missing.
        if(GameManager.Instance && GameManager.Instance.Player_Mine())
            ((PlayerController)GameManager.Instance.Player_Mine().ctrl).AddPet(hiringPet.gameObject, false);
        else
            GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().AddPet(hiringPet.gameObject, false);

        hiringPet.gameObject.layer = LayerMask.NameToLayer("Pets");
        hiringPet.GetComponent<Rigidbody2D>().useAutoMass = true;
        
        // Hides the creature's child usable object once it is hired.
        if (hiringPet.GetComponentInChildren<UsableObject>())
            hiringPet.GetComponentInChildren<UsableObject>().gameObject.SetActive(false);
        
        hiringPet.GetComponent<SavingObject>().active = true;
    }
}
