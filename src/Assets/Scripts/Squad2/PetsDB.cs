/*
 * Holds pet prefabs and one spawned instance of each pet per character, and scales a pet's stats
 * from points saved in FileBasedPrefs. InstantiatePet spawns a pet over the network on the first
 * request for the current "curChar" and records its base stats. LoadPet caps the pet's level at 50
 * by refunding points and then sets health, damage and armor from those base stats. Awake sizes
 * the arrays, so it must run before either call. Point keys join the pet's enum name, the
 * character index and a stat suffix, for example "dog0_hp".
 */
using UnityEngine;

public class PetsDB : MonoBehaviour
{
    /// <summary>
    /// Values index AllPets, the columns of pets and the rows of _defs; _MAX equals the count of
    /// real pets.
    /// </summary>
    public enum Pets
    {
        dog = 0,
        lynx = 1,
        golem = 2,
        _MAX = 3,
    }
    public GameObject[] AllPets;
    public PetSkills AllSkills;
    [SerializeField]
    public GameObject[][] pets;
    /// <summary>
    /// Per pet: base max HP, attack damage and armor, read from the spawned instance before any
    /// scaling.
    /// </summary>
    public float[][] _defs;

    static PetsDB _instance;
    public static PetsDB Instance { get { return _instance; } }


    /// <summary>
    /// Instance returns the last PetsDB to wake.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        _defs = new float[AllPets.Length][];
        for (int i = 0; i < AllPets.Length; i++)
        {
            _defs[i] = new float[3];
        }
        pets = new GameObject[6][];
        for (int i = 0; i < pets.Length; i++)
        {
            pets[i] = new GameObject[AllPets.Length];
        }
    }


    public GameObject GetPet(Pets pet)
    {
        return AllPets[(int)pet];
    }


    public GameObject InstantiatePet(Pets pet, bool instantiate)
    {
        // "curChar" is read on every call, so changing character switches cache rows. Only the
        // first request per character and pet spawns an object, and later calls return the cached
        // one. Base stats are captured at spawn, before LoadPet scales them, so repeated LoadPet
        // calls scale from the unmodified values instead of compounding.
        if (pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet] == null)
        {
            pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet] = CustomPhotonNetwork.Instantiate(GetPet(pet).name, transform.position, transform.rotation);
            _defs[(int)pet][0] = pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet].GetComponent<Mob>().HP_max;
            _defs[(int)pet][1] = pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet].GetComponent<Mob>().attackDamage;
            _defs[(int)pet][2] = pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet].GetComponent<Mob>().Armor;
        }
        return pets[FileBasedPrefs.GetInt("curChar", 0)][(int)pet];
    }

    // пересчет статов в зависимости от вложенных очков
    public GameObject LoadPet(Pets pet, bool instance = true)
    {
        GameObject o = InstantiatePet(pet, instance);
        Mob mob = o.GetComponent<Mob>();
        // Level is 1 plus all points spent on hp, dmg and def.
        mob.lvl = 1 + FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") +
            FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") +
            FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def");
        // Above level 50, points go back to "curPoints" plus the character index, one per step,
        // from the largest stat (ties favor hp, then dmg), until the level would reach 50 or that
        // stat hits zero. The level is then recomputed. Example: hp 30, dmg 15, def 10 give level
        // 56, so hp drops to 24, six points are refunded and the level becomes 50.
        while (mob.lvl > 50)
        {
            if (FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") >= FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg"))
            {
                if (FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") >= FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def"))
                {
                    for (int ii = mob.lvl; ii > 50 && FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") > 0; ii--)
                    {
                        FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString())
                                           + 1);
                        FileBasedPrefs.SetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") - 1);
                    }
                }
                else
                {
                    for (int ii = mob.lvl; ii > 50 && FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") > 0; ii--)
                    {
                        FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString())
                                           + 1);
                        FileBasedPrefs.SetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") - 1);
                    }
                }
            }
            else
            {
                if (FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") >= FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp"))
                {
                    if (FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") >= FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def"))
                    {
                        for (int ii = mob.lvl; ii > 50 && FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") > 0; ii--)
                        {
                            FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString())
                                            + 1);
                            FileBasedPrefs.SetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") - 1);
                        }
                    }
                    else
                    {
                        for (int ii = mob.lvl; ii > 50 && FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") > 0; ii--)
                        {
                            FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString())
                                            + 1);
                            FileBasedPrefs.SetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") - 1);
                        }
                    }
                }
                else
                {
                    for (int ii = mob.lvl; ii > 50 && FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") > 0; ii--)
                    {
                        FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString(), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0).ToString())
                                         + 1);
                        FileBasedPrefs.SetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") - 1);
                    }
                }
            }
            mob.lvl = 1 + FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") +
            FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") +
            FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def");
        }
        // Each hp point adds 7% of base HP: base 100 with 10 points gives 170.
        mob.HP_max = _defs[(int)pet][0] + _defs[(int)pet][0] * 0.07f * FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp");
        // Each dmg point adds 12% of base damage: base 20 with 5 points gives 32.
        mob.attackDamage = _defs[(int)pet][1] + _defs[(int)pet][1] * 0.12f * FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg");
        // Armor is the truncated base plus 5 per def point: base 3 with 4 points gives 23.
        mob.Armor = (int)_defs[(int)pet][2] + 5 * FileBasedPrefs.GetInt(pet + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def");
        return o;
    }
}
/// <summary>
/// Plain data pairing an AI behavior with a price.
/// </summary>
public class PetSkills
{
    public AIController.BEHAVIORS skill;
    public int price;
}
