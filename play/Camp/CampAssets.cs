// The camp's assets: `Save`, the SavingData the local save and the cloud save write and read (prefs key lists).
using System;
using UnityEngine;

public static partial class GameAssets
{
    static partial void RegisterCamp()
    {
        // One SavingData instance named Save. Its arrays are the key lists the saves write and
        // read, and it is registered under "Save" so that Resources.Load can find it.
        SavingData save = ScriptableObject.CreateInstance<SavingData>();
        save.name = "Save";
        // Seventeen building ids, each prefixed with "bld_"; for example, "war" becomes "bld_war".
        save.buildings = Array.ConvertAll(new[] { "base", "war", "arch", "wzrd", "hunt", "bers", "necr", "trader", "shop", "blacksmith", "hsptl", "map", "boat", "animals", "arts", "attributes", "bestiary" }, b => "bld_" + b);
        // Fifty-four skill keys, nine per class in the order warrior, archer, wizard, hunter,
        // berserker, necromancer. CharactersScene reads entry c*9+i and strips the six-character
        // "skill_" prefix, so this order and this count must stay as they are.
        save.heroes = Array.ConvertAll(new[] { "spdAtck", "spdAtckStun", "spdAtckDmg", "strAtck", "strAtck360", "strAtckRange", "block", "getPain", "hollowBlock",
            "spdArch", "spdArchSpeed", "spdArchMulti", "strArch", "strAtckSniper", "strArchThrough", "spcArchHide", "spcArchRoll", "spcArchExpl",
            "wizFireball", "wizLightball", "wizLightblade", "wizShield", "wizControl", "wizPoison", "wizBlackFire", "wizHeal", "wizInferno",
            "huntAtckSpd", "huntAtckBlood", "huntAtckRange", "huntArchMain", "huntArchMulti", "huntArchStun", "huntSpecStep", "huntSpecThrow", "huntSpecSign",
            "bersAtckStun", "bersAtckDefence", "bersAtckBloodMP", "bersStrRotate", "bersStrRandom", "bersStrRangeOnce", "bersSpecAngry", "bersSpecMad", "bersSpecBloodHP",
            "necrSpd_DarkSphere", "necrSpd_Flame", "necrSpd_Soul", "necrStr_Spawner", "necrStr_Blood", "necrStr_Ress", "necrSpec_Skeletons", "necrSpec_Archers", "necrSpec_Zombies" }, s => "skill_" + s);
        // Every Locations enum name, in declaration order. The score keys below follow the same
        // order.
        save.locations = Enum.GetNames(typeof(Locations));
        // the loadout's prefs keys: the names of the ItemsDB items that Character.LoadItems reads
        ItemsDataBase db = ItemAssets.DB;
        // Five fixed items. Each index requires that ItemsDB array to be long enough; otherwise an
        // IndexOutOfRangeException is thrown here.
        save.itemsEquipment = Array.ConvertAll(new SO_Item[] { db.equipmentHead[0], db.equipmentBody[0], db.equipmentWeapon_WARRIOR[0], db.equipmentWeapon_WARRIOR[1], db.equipmentSecondWeapon_WARRIOR[0] }, i => i.Name);
        save.itemsUsed = Array.ConvertAll(db.usableItems, i => i.Name);
        save.itemsArtifacts = Array.ConvertAll(db.artifactItems, i => i.Name);
        // For example, "catacombs" gives "catacombsEndless".
        save.score = Array.ConvertAll(save.locations, l => l + "Endless");
        save.achievements = new string[0];
        save.mobs = new[] { "rat", "skeleton", "zombie" };
        Resources.Register("Save", save);
        SavesKit.Register();
        // Registered only when Load finds nothing under PetsDB, so a second run keeps the PetsDB
        // registered first.
        if (Resources.Load("PetsDB") == null)
            Resources.Register("PetsDB", Make.Prefab("PetsDB", g => g.AddComponent<PetsDB>().AllPets = StatsKit.Pets));
    }
}
