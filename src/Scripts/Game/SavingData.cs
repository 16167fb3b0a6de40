/*
 * Turns game progress kept in FileBasedPrefs into a SavingDataClass and back again, for a local
 * save file and for cloud saving. The asset's string arrays hold the prefs keys. GameDataToString
 * reads every key into _DATA and returns it as JSON, and both CreateSave (written as UTF-8 under
 * Application.dataPath) and SaveDataCloud (handed to PlayFabLogin) rely on it. Loading goes the
 * other way: LoadData reads the file, and StringToGameData parses a cloud string. Each then passes
 * the result to LoadConfirm, which writes every value back into the prefs. Cloud loading is
 * tracked through the isCloudDataLoaded and loadMe flags, which LoadDataCloud resets before
 * StringToGameData runs.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

[CreateAssetMenu(menuName = "DATA/SavingFile")]
public class SavingData : ScriptableObject
{
    /// <summary>
    /// Every entry is a prefs key, and its index matches the same index in the int array that
    /// SetValuesArray and GetValuesArray pair with it. Reordering entries moves saved values to
    /// other keys.
    /// </summary>
    [SerializeField] public string[] buildings;
    [SerializeField] public string[] heroes;
    [SerializeField] public string[] locations;
    [SerializeField] public string[] itemsEquipment;
    [SerializeField] public string[] itemsUsed;
    [SerializeField] public string[] itemsArtifacts;
    [SerializeField] public string[] score;
    [SerializeField] public string[] achievements;
    [SerializeField] public string[] mobs;

    private SavingDataClass _DATA;
    public SavingDataClass DATA => _DATA;
    /// <summary>
    /// Starts with a slash because it is appended straight to Application.dataPath.
    /// </summary>
    public const string path = "/PocketRogues Saves/PRogues.prs";

    public void CreateSave()
    {
        // The save folder is created if needed, so WriteAllBytes does not fail on a fresh install.
        if (Directory.Exists(Application.dataPath + "/PocketRogues Saves/") == false)
        {
            Directory.CreateDirectory(Application.dataPath + "/PocketRogues Saves/");
        }

        Debug.Log(Application.dataPath + path);
        // GameDataToString also rebuilds _DATA from the current prefs, so after a save DATA
        // matches what was written.
        byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(GameDataToString());
        File.WriteAllBytes(Application.dataPath + path, textBytes);
    }

    #region GetSetValues

    /// <summary>
    /// Despite its name, this reads prefs into the values array. Nothing happens when either array
    /// is null or empty. With step 0, the count is clipped to the shorter array. Entry i goes to
    /// values[length*step+i], so step picks one block of names.Length values. Example: 10 names
    /// with step 3 fill indices 30 to 39.
    /// </summary>
    private void SetValuesArray(string[] names, int[] values, int step = 0, string prefix = "")
    {
        if (names != null && names.Length > 0 && values != null && values.Length > 0)
        {
            int length = names.Length;

            if (step == 0 && names.Length > values.Length)
            {
                length = values.Length;
            }

            for (int i = 0; i < length; i++)
            {
                // These skill keys default to 1 when missing, and every other key defaults to 0.
                if (names[i] == "skill_block" || names[i] == "skill_spdAtck" || names[i] == "skill_strAtck" || names[i] == "skill_spdArch" || names[i] == "skill_strArch" || names[i] == "skill_spcArchHide" || names[i] == "skill_wizBlackFire" || names[i] == "skill_wizFireball" || names[i] == "skill_wizShield" || names[i] == "skill_huntArchMain" || names[i] == "skill_huntAtckSpd" || names[i] == "skill_huntSpecStep" || names[i] == "skill_bersAtckStun" || names[i] == "skill_bersStrRotate" || names[i] == "skill_bersSpecAngry" || names[i] == "skill_necrSpd_DarkSphere" || names[i] == "skill_necrStr_Spawner" || names[i] == "skill_necrSpec_Skeletons")
                {
                    values[length * step + i] = FileBasedPrefs.GetInt(prefix + names[i], 1);
                }
                else
                {
                    values[length * step + i] = FileBasedPrefs.GetInt(prefix + names[i], 0);
                }
            }
        }
    }

    /// <summary>
    /// Only loads the file into _DATA and does not write it into the prefs.
    /// </summary>
    public void LoadSavingDataClas()
    {
        _DATA = SavingDataClass.Load(Application.dataPath + path);
    }

    /// <summary>
    /// Loads the save file and applies it to the prefs at once.
    /// </summary>
    public void LoadData()
    {
        _DATA = SavingDataClass.Load(Application.dataPath + path);
        LoadConfirm(_DATA);
    }

    /// <summary>
    /// Calls SavingDataClass.Load on the save file at every access, without touching _DATA.
    /// </summary>
    public static SavingDataClass GetDATA => SavingDataClass.Load(Application.dataPath + path);

    /// <summary>
    /// Writes the values array into the prefs under the matching names, which is the reverse of
    /// SetValuesArray. The bounds check below skips any index that would fall outside either array,
    /// so shorter saved arrays leave the remaining keys as they are.
    /// </summary>
    private void GetValuesArray(string[] names, int[] values, int step = 0, string prefix = "")
    {
        if (names != null && names.Length > 0 && values != null && values.Length > 0)
        {
            int length = names.Length;
            if (names.Length > values.Length)
            {
                if (step == 0)
                {
                    length = values.Length;
                }
                else
                {
                    length = (int) MercenaryController.RoundToFraction(values.Length, step);
                }
            }

            for (int i = 0; i < length; i++)
            {
                if (i < names.Length && length * step + i < values.Length)
                {
                    FileBasedPrefs.SetInt(prefix + names[i], values[length * step + i]);
                }
            }
        }
    }

    #endregion

    #region Cloud

    /// <summary>
    /// Resets the flags through LoadDataCloud(false), so cloud data arriving later is stored but
    /// not applied. It returns whatever _DATA already holds, without waiting.
    /// </summary>
    public SavingDataClass GetDATA_Cloud()
    {
        isSaving = false;
        Debug.Log("GetData_cloud");
        LoadDataCloud(false);

        return _DATA;
    }
    #endregion

    #region Converters

    /// <summary>
    /// Every array is created again on each call, so the JSON reflects only the current prefs and
    /// the current lengths of the key arrays.
    /// </summary>
    public string GameDataToString()
    {
        if (_DATA == null)
        {
            _DATA = new SavingDataClass();
        }
        _DATA.freeSkillPoints = new int[6];

        _DATA.buildingsLvls = new int[buildings.Length];
        _DATA.heroSkillsLvls = new int[heroes.Length];
        _DATA.locationsLvls = new int[locations.Length];
        _DATA.itemsEquipmentValues = new int[itemsEquipment.Length];
        _DATA.itemsUsedValues = new int[itemsUsed.Length];
        _DATA.itemsArtifactsValues = new int[itemsArtifacts.Length];
        _DATA.allPets = new AllPets[6];
        _DATA.curPet = new string[6];

        SetValuesArray(buildings, _DATA.buildingsLvls);
        SetValuesArray(heroes, _DATA.heroSkillsLvls);
        SetValuesArray(locations, _DATA.locationsLvls);
        SetValuesArray(itemsEquipment, _DATA.itemsEquipmentValues);
        SetValuesArray(itemsUsed, _DATA.itemsUsedValues);
        SetValuesArray(itemsArtifacts, _DATA.itemsArtifactsValues);

        for (int i = 0; i < _DATA.freeSkillPoints.Length; i++)
        {
            _DATA.freeSkillPoints[i] = FileBasedPrefs.GetInt("curPoints" + i);
        }
        // Six pet slots, each with three pets. An exception inside one slot is swallowed, which
        // leaves that slot only partly filled while the later slots still run.
        for(int i=0; i<6; i++)
        {
            try
            {
                _DATA.allPets[i] = new AllPets();
            _DATA.allPets[i].pets = new PetData[3];
            _DATA.curPet[i] = FileBasedPrefs.GetString("pet" + i);
            for (int j = 0; j < 3; j++)
            {
                // Keys are the pet enum name plus the slot number, for example name+2+_hp. The spd
                // field is read from and written to the _def key.
                _DATA.allPets[i].pets[j] = new PetData
                {
                    opened = FileBasedPrefs.GetInt(((PetsDB.Pets)j).ToString() + i),
                    hp = FileBasedPrefs.GetInt(((PetsDB.Pets)j).ToString() + i+"_hp"),
                    dmg = FileBasedPrefs.GetInt(((PetsDB.Pets)j).ToString() + i+"_dmg"),
                    spd = FileBasedPrefs.GetInt(((PetsDB.Pets)j).ToString() + i+"_def")
                };
            }
            }
            catch
            {

            }
        }

        _DATA.gold = FileBasedPrefs.GetInt("money");
        _DATA.gems = FileBasedPrefs.GetInt("gems");
        _DATA.ads = FileBasedPrefs.GetInt("ads");
        _DATA.join = FileBasedPrefs.GetInt("invite");
        _DATA.rate = FileBasedPrefs.GetInt("rate");
        _DATA.maxRaids = FileBasedPrefs.GetInt("maxRaids");
        _DATA.tutorial = FileBasedPrefs.GetInt("tutorial");
        _DATA.CheckUltimateBonus = FileBasedPrefs.GetInt("CheckUltimateBonus");
        _DATA.chekcTutorial = FileBasedPrefs.GetInt("tutorialCheck");

        _DATA.questsDaily = FileBasedPrefs.GetString("radiantToday");
        _DATA.questDate = FileBasedPrefs.GetInt("radiantQuest_DAY");

        _DATA.defaultSkill_warrior1 = FileBasedPrefs.GetInt("curSkill0_spd");
        _DATA.defaultSkill_warrior2 = FileBasedPrefs.GetInt("curSkill0_str");
        _DATA.defaultSkill_warrior3 = FileBasedPrefs.GetInt("curSkill0_spc");

        _DATA.defaultSkill_archer1 = FileBasedPrefs.GetInt("curSkill1_spd");
        _DATA.defaultSkill_archer2 = FileBasedPrefs.GetInt("curSkill1_str");
        _DATA.defaultSkill_archer3 = FileBasedPrefs.GetInt("curSkill1_spc");

        _DATA.defaultSkill_wizard1 = FileBasedPrefs.GetInt("curSkill2_spd");
        _DATA.defaultSkill_wizard2 = FileBasedPrefs.GetInt("curSkill2_str");
        _DATA.defaultSkill_wizard3 = FileBasedPrefs.GetInt("curSkill2_spc");

        _DATA.defaultSkill_hunter1 = FileBasedPrefs.GetInt("curSkill3_spd");
        _DATA.defaultSkill_hunter2 = FileBasedPrefs.GetInt("curSkill3_str");
        _DATA.defaultSkill_hunter3 = FileBasedPrefs.GetInt("curSkill3_spc");

        _DATA.defaultSkill_hunter1 = FileBasedPrefs.GetInt("curSkill3_spd");
        _DATA.defaultSkill_hunter2 = FileBasedPrefs.GetInt("curSkill3_str");
        _DATA.defaultSkill_hunter3 = FileBasedPrefs.GetInt("curSkill3_spc");

        _DATA.defaultSkill_berserk1 = FileBasedPrefs.GetInt("curSkill4_spd");
        _DATA.defaultSkill_berserk2 = FileBasedPrefs.GetInt("curSkill4_str");
        _DATA.defaultSkill_berserk3 = FileBasedPrefs.GetInt("curSkill4_spc");

        _DATA.defaultSkill_necr1 = FileBasedPrefs.GetInt("curSkill5_spd");
        _DATA.defaultSkill_necr2 = FileBasedPrefs.GetInt("curSkill5_str");
        _DATA.defaultSkill_necr3 = FileBasedPrefs.GetInt("curSkill5_spc");

        _DATA.date_year = System.DateTime.Now.Year;
        _DATA.date_month = System.DateTime.Now.Month;
        _DATA.date_day = System.DateTime.Now.Day;
        _DATA.date_hour = System.DateTime.Now.Hour;
        _DATA.date_minute = System.DateTime.Now.Minute;

        _DATA.attributes_End = new int[6];
        _DATA.attributes_Str = new int[6];
        _DATA.attributes_Agl = new int[6];
        _DATA.attributes_Int = new int[6];

        for (int i = 0; i < 6; i++)
        {
            _DATA.attributes_End[i] = FileBasedPrefs.GetInt(((CharacterClasses)i).ToString() + "_endurance");
            _DATA.attributes_Str[i] = FileBasedPrefs.GetInt(((CharacterClasses)i).ToString() + "_strength");
            _DATA.attributes_Agl[i] = FileBasedPrefs.GetInt(((CharacterClasses)i).ToString() + "_agility");
            _DATA.attributes_Int[i] = FileBasedPrefs.GetInt(((CharacterClasses)i).ToString() + "_intelegence");
        }

        // The chest size defaults to 5 slots. chestContent always has room for 15 entries, and
        // only the first chestSize of them are filled.
        _DATA.chestSize = FileBasedPrefs.GetInt("chestSlots", 5);
        _DATA.chestContent = new string[15];
        for (int i = 0; i < _DATA.chestSize; i++)
        {
            _DATA.chestContent[i] = FileBasedPrefs.GetString("chest" + i);
        }

        _DATA.locationsScore = new int[score.Length];
        SetValuesArray(score, _DATA.locationsScore);

        _DATA.achievements = new int[achievements.Length];
        SetValuesArray(achievements, _DATA.achievements);

        _DATA.mobs = new int[mobs.Length];
        _DATA.mobsMax = new int[mobs.Length];
        // Holds eight blocks of mobs.Length values, one per upper type 1 to 8. Block i-1 starts at
        // (i-1)*mobs.Length. Example: with 10 mobs, the blocks fill indices 0 to 79 of 89.
        _DATA.mobsUppers = new int[mobs.Length * 9 - 1];
        SetValuesArray(mobs, _DATA.mobs, 0, "besty_count_");
        SetValuesArray(mobs, _DATA.mobsMax, 0, "besty_max_");
        for(int i = 1; i<9; i++)
        {
            SetValuesArray(mobs, _DATA.mobsUppers, i-1, "besty_upper_"+((Mob.MobUppers)i).ToString()+"_");
        }

        // JsonUtility serializes only serializable fields, which is why AllPets and PetData below
        // are marked [Serializable].
        return JsonUtility.ToJson(_DATA);
    }

    /// <summary>
    /// _DATA is replaced even when loadMe is false. isCloudDataLoaded is set at the end, whether or
    /// not parsing produced data.
    /// </summary>
    public void StringToGameData(string cloudData)
    {
        Debug.Log("cloudData: \n" + cloudData);
        _DATA = SavingDataClass.LoadFromCloud(cloudData);
        Debug.Log("StringToGameData");

        if (_DATA != null && loadMe)
        {
            LoadConfirm(_DATA);
        }

        isCloudDataLoaded = true;
    }


    /// <summary>
    /// Most keys are written without checks. The optional blocks below are applied only when their
    /// arrays are present and non-empty, so a save without them keeps the current prefs values.
    /// </summary>
    private void LoadConfirm(SavingDataClass DATA)
    {
        GetValuesArray(buildings, DATA.buildingsLvls);
        GetValuesArray(heroes, DATA.heroSkillsLvls);
        GetValuesArray(locations, DATA.locationsLvls);
        GetValuesArray(itemsEquipment, DATA.itemsEquipmentValues);
        GetValuesArray(itemsUsed, DATA.itemsUsedValues);
        GetValuesArray(itemsArtifacts, DATA.itemsArtifactsValues);

        FileBasedPrefs.SetInt("money", DATA.gold);
        FileBasedPrefs.SetInt("gems", DATA.gems);
        FileBasedPrefs.SetInt("ads", DATA.ads);
        FileBasedPrefs.SetInt("invite", DATA.join);
        FileBasedPrefs.SetInt("rate", DATA.rate);
        FileBasedPrefs.SetInt("maxRaids", DATA.maxRaids);
        FileBasedPrefs.SetInt("tutorial", DATA.tutorial);
        FileBasedPrefs.SetInt("CheckUltimateBonus", DATA.CheckUltimateBonus);
        
        FileBasedPrefs.SetInt("tutorialCheck", DATA.chekcTutorial);
        for (int i = 0; i < DATA.freeSkillPoints.Length; i++)
        {
            FileBasedPrefs.SetInt("curPoints" + i, DATA.freeSkillPoints[i]);
        }
        // Each of the six slots is read through allPets[i].pets[j], so a save that has curPet is
        // expected to have six allPets entries of three pets each.
        if (DATA.curPet != null && DATA.curPet.Length > 0)
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    FileBasedPrefs.SetInt(((PetsDB.Pets)j).ToString() + i, DATA.allPets[i].pets[j].opened);
                    FileBasedPrefs.SetInt(((PetsDB.Pets)j).ToString() + i + "_hp", DATA.allPets[i].pets[j].hp);
                    FileBasedPrefs.SetInt(((PetsDB.Pets)j).ToString() + i + "_dmg", DATA.allPets[i].pets[j].dmg);
                    FileBasedPrefs.SetInt(((PetsDB.Pets)j).ToString() + i + "_def", DATA.allPets[i].pets[j].spd);
                }
                FileBasedPrefs.SetString("pet"+i, DATA.curPet[i]);
            }
        }

        FileBasedPrefs.SetInt("curSkill0_spd", DATA.defaultSkill_warrior1);
        FileBasedPrefs.SetInt("curSkill0_str", DATA.defaultSkill_warrior2);
        FileBasedPrefs.SetInt("curSkill0_spc", DATA.defaultSkill_warrior3);

        FileBasedPrefs.SetInt("curSkill1_spd", DATA.defaultSkill_archer1);
        FileBasedPrefs.SetInt("curSkill1_str", DATA.defaultSkill_archer2);
        FileBasedPrefs.SetInt("curSkill1_spc", DATA.defaultSkill_archer3);

        FileBasedPrefs.SetInt("curSkill2_spd", DATA.defaultSkill_wizard1);
        FileBasedPrefs.SetInt("curSkill2_str", DATA.defaultSkill_wizard2);
        FileBasedPrefs.SetInt("curSkill2_spc", DATA.defaultSkill_wizard3);

        FileBasedPrefs.SetInt("curSkill3_spd", DATA.defaultSkill_hunter1);
        FileBasedPrefs.SetInt("curSkill3_str", DATA.defaultSkill_hunter2);
        FileBasedPrefs.SetInt("curSkill3_spc", DATA.defaultSkill_hunter3);

        FileBasedPrefs.SetInt("curSkill4_spd", DATA.defaultSkill_berserk1);
        FileBasedPrefs.SetInt("curSkill4_str", DATA.defaultSkill_berserk2);
        FileBasedPrefs.SetInt("curSkill4_spc", DATA.defaultSkill_berserk3);

        FileBasedPrefs.SetInt("curSkill5_spd", DATA.defaultSkill_necr1);
        FileBasedPrefs.SetInt("curSkill5_str", DATA.defaultSkill_necr2);
        FileBasedPrefs.SetInt("curSkill5_spc", DATA.defaultSkill_necr3);

        // The save time goes to PlayerPrefs, not FileBasedPrefs, and the minute is not written
        // back.
        PlayerPrefs.SetInt("hour", DATA.date_hour);
        PlayerPrefs.SetInt("day", DATA.date_day);
        PlayerPrefs.SetInt("month", DATA.date_month);
        PlayerPrefs.SetInt("year", DATA.date_year);

        Debug.Log("DATA.attributes_End not null: " + (DATA.attributes_End != null));
        if(DATA.attributes_End != null)
        {
            Debug.Log("DATA.attributes_End.Length: " + DATA.attributes_End.Length);
        }
        // The attribute arrays are applied only when the endurance array has exactly six entries,
        // one per character class index.
        if (DATA.attributes_End != null && DATA.attributes_End.Length == 6)
        {
            for (int i = 0; i < 6; i++)
            {
                FileBasedPrefs.SetInt(((CharacterClasses)i).ToString() + "_endurance", DATA.attributes_End[i]);
                FileBasedPrefs.SetInt(((CharacterClasses)i).ToString() + "_strength", DATA.attributes_Str[i]);
                FileBasedPrefs.SetInt(((CharacterClasses)i).ToString() + "_agility", DATA.attributes_Agl[i]);
                FileBasedPrefs.SetInt(((CharacterClasses)i).ToString() + "_intelegence", DATA.attributes_Int[i]);
            }
        }

        // A stored chest size below 5 is ignored, so the slot count never drops below the default.
        if (DATA.chestSize >= 5)
        {
            FileBasedPrefs.SetInt("chestSlots", DATA.chestSize);
        }
        if (DATA.chestContent != null && DATA.chestContent.Length > 0)
        {
            // Loops over chestSize, not over chestContent's length, so the array must hold at
            // least chestSize entries.
            for (int i = 0; i < DATA.chestSize; i++)
            {
                FileBasedPrefs.SetString("chest" + i, DATA.chestContent[i]);
            }
        }

        if (DATA.locationsScore != null && DATA.locationsScore.Length>0)
        {
            GetValuesArray(score, DATA.locationsScore);
        }
        if(DATA.achievements != null && DATA.achievements.Length > 0)
        {
            GetValuesArray(achievements, DATA.achievements);
        }
        if(DATA.mobs != null && DATA.mobs.Length > 0)
        {
            GetValuesArray(mobs, _DATA.mobs, 0, "besty_count_");
            GetValuesArray(mobs, _DATA.mobsMax, 0, "besty_max_");
            for (int i = 1; i < 9; i++)
            {
                GetValuesArray(mobs, _DATA.mobsUppers, i-1, "besty_upper_"+((Mob.MobUppers)i).ToString()+"_");
            }
        }
    }
    #endregion

    #region SendAndReceive
    /// <summary>
    /// isSaving is cleared by GetDATA_Cloud, while isCloudDataLoaded and loadMe are managed by
    /// LoadDataCloud and StringToGameData.
    /// </summary>
    public bool isSaving = false;

    public bool isCloudDataLoaded = false;
    public bool loadMe = false;

    /// <summary>
    /// Only resets the loaded flag and records whether the next StringToGameData call should apply
    /// its data to the prefs.
    /// </summary>
    public void LoadDataCloud(bool loadMe)
    {
        isCloudDataLoaded = false;
        Debug.Log("LoadDataCloud...");
        this.loadMe = loadMe;
    }

    /// <summary>
    /// Nothing is sent when PlayFabLogin.Instance is missing. Otherwise the current prefs are
    /// serialized and passed to it.
    /// </summary>
    public void SaveDataCloud()
    {
        if (PlayFabLogin.Instance)
        {
            PlayFabLogin.Instance.SetSavingData(GameDataToString());
        }
    }

    public bool saveComplete = false;

    #endregion
}

/// <summary>
/// AllPets holds one pet slot, which is three PetData entries in GameDataToString.
/// </summary>
[Serializable]
public class AllPets
{
    public PetData[] pets;
}

[Serializable]
public class PetData
{
    public int opened;
    public int hp;
    public int dmg;
    public int spd;
}
