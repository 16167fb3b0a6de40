/*
 * Serializable table mapping Mob.MobUppers keys to MobUpperData. Each entry holds stat modifiers,
 * behavior lists and display settings, and rates each stat change as red, grn or def.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UpgradeDictionary : UnitySerializedDictionary<Mob.MobUppers, MobUpperData> { }

[Serializable]
public class MobUpperData {
    public enum Types{
        def,
        grn,
        red
    }

    /// <summary>
    /// Starts with ESCAPE_APPROACHING; serialized values replace this initial list.
    /// </summary>
    public List<AIController.BEHAVIORS> EXCEPT_BEHAVIORS = new List<AIController.BEHAVIORS>() {
        AIController.BEHAVIORS.ESCAPE_APPROACHING
    },
    REQUIRED_BEHAVIORS = new List<AIController.BEHAVIORS>();
    
    public Sprite icon;
    public Color color = Color.white;
    public Mob.MobClassess customClass = Mob.MobClassess.OTHER;
    public float sizeMod = 1;
    public int HP_value_mod;
    public float HP_multiplier_mod = 1;
    public int MP_value_mod = 0;
    public float MP_multiplier_mod = 1;
    public float Damage_value_mod = 5;
    public float Damage_multiplier_mod = 1;
    public float SpeedMove_multiplier_mod = 1;
    public float SpeedFight_multiplier_mod = 1;
    public float XP_multiplier_mod = 1.5f;
    public int Armor_value_mod;
    public List<AIController.BEHAVIORS> additionalBehaviors = new List<AIController.BEHAVIORS>(),
    removeBehaviors = new List<AIController.BEHAVIORS>();

    /// <summary>
    /// red when the flat value or the multiplier raises HP, grn when either lowers it, def
    /// otherwise. red is tested first, so HP_value_mod 10 with HP_multiplier_mod 0.8 gives red.
    /// </summary>
    public Types defaultHP{
        get{
            if (HP_value_mod > 0 || HP_multiplier_mod > 1f) return Types.red;
            if (HP_value_mod < 0 || HP_multiplier_mod < 1f) return Types.grn;
            return Types.def;
        }
    }

    public Types defaultMP{
        get{
            if (MP_value_mod > 0 || MP_multiplier_mod > 1f) return Types.red;
            if (MP_value_mod < 0 || MP_multiplier_mod < 1f) return Types.grn;
            return Types.def;
        }
    }

    /// <summary>
    /// Damage_value_mod starts at 5, so an entry left at its defaults reports red here.
    /// </summary>
    public Types defaultDamage{
        get{
            if (Damage_value_mod > 0 || Damage_multiplier_mod > 1f) return Types.red;
            if (Damage_value_mod < 0 || Damage_multiplier_mod < 1f) return Types.grn;
            return Types.def;
        }
    }

    /// <summary>
    /// Movement speed is judged on the multiplier alone: 1.2 gives red and 0.9 gives grn.
    /// </summary>
    public Types defaultSpeedMove{
        get{
            if (SpeedMove_multiplier_mod > 1f) return Types.red;
            if (SpeedMove_multiplier_mod < 1f) return Types.grn;
            return Types.def;
        }
    }

    public Types defaultSpeedFight{
        get{
            if (SpeedFight_multiplier_mod > 1f) return Types.red;
            if (SpeedFight_multiplier_mod < 1f) return Types.grn;
            return Types.def;
        }
    }
    /// <summary>
    /// XP_multiplier_mod defaults to 1.5, so an entry left at its defaults reports red.
    /// </summary>
    public Types defaultXp{
        get{
            if (XP_multiplier_mod > 1f) return Types.red;
            if (XP_multiplier_mod < 1f) return Types.grn;
            return Types.def;
        }
    }
    /// <summary>
    /// Armor is judged on the flat value only.
    /// </summary>
    public Types defaultArmor{
        get{
            if (Armor_value_mod > 0) return Types.red;
            if (Armor_value_mod < 0) return Types.grn;
            return Types.def;
        }
    }
}
