using System;
using System.IO;
using System.Text;
using UnityEngine;

// The save record that SavingData writes as JSON into the local ".prs" backup and the cloud save.
[Serializable]
public class SavingDataClass
{
    public int[] buildingsLvls;
    public int[] heroSkillsLvls;
    public int[] locationsLvls;
    public int[] itemsEquipmentValues;
    public int[] itemsUsedValues;
    public int[] itemsArtifactsValues;
    public int[] freeSkillPoints;

    public AllPets[] allPets;
    public string[] curPet;

    public int gold;
    public int gems;
    public int ads;
    public int join;
    public int rate;
    public int maxRaids;
    public int tutorial;
    public int CheckUltimateBonus;
    public int chekcTutorial;

    public string questsDaily;
    public int questDate;

    public int defaultSkill_warrior1;
    public int defaultSkill_warrior2;
    public int defaultSkill_warrior3;
    public int defaultSkill_archer1;
    public int defaultSkill_archer2;
    public int defaultSkill_archer3;
    public int defaultSkill_wizard1;
    public int defaultSkill_wizard2;
    public int defaultSkill_wizard3;
    public int defaultSkill_hunter1;
    public int defaultSkill_hunter2;
    public int defaultSkill_hunter3;
    public int defaultSkill_berserk1;
    public int defaultSkill_berserk2;
    public int defaultSkill_berserk3;
    public int defaultSkill_necr1;
    public int defaultSkill_necr2;
    public int defaultSkill_necr3;

    public int date_year;
    public int date_month;
    public int date_day;
    public int date_hour;
    public int date_minute;

    public int[] attributes_End;
    public int[] attributes_Str;
    public int[] attributes_Agl;
    public int[] attributes_Int;

    public int chestSize;
    public string[] chestContent;

    public int[] locationsScore;
    public int[] achievements;
    public int[] mobs;
    public int[] mobsMax;
    public int[] mobsUppers;

    // set by hand-edited saves (the developer save editor); such a save is never replaced by an automatic upload
    public bool manualEdited;

    // the fortress level: the sum of the building levels held in the save
    public int guildLvl
    {
        get
        {
            int lvl = 0;
            if (buildingsLvls != null)
            {
                foreach (int b in buildingsLvls)
                {
                    lvl += b;
                }
            }
            return lvl;
        }
    }

    // a missing save fails as reading it does (an IOException): the callers' catch tells "not found"
    public static SavingDataClass Load(string path)
    {
        return LoadFromCloud(Encoding.UTF8.GetString(File.ReadAllBytes(path)));
    }

    public static SavingDataClass LoadFromCloud(string json)
    {
        if (string.IsNullOrWhiteSpace(json) || json == "null")
        {
            return null;
        }
        return JsonUtility.FromJson<SavingDataClass>(json);
    }
}
