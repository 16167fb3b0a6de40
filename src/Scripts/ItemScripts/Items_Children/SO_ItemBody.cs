/*
 * Body armor asset with armor, speed and three effect lists: defaults copied in first, the rolled
 * effects, and the pool that rolls draw from. ChangeQuality resets the effects to the defaults,
 * scales Armor by tier and draws extra distinct effects from the pool. NormalizeEffects then drops
 * duplicates. The two Copy overloads build an asset from another asset or from an ItemBody.
 */
using System.Collections.Generic;
using UnityEngine;

public class SO_ItemBody : SO_ItemEquip {

    public int Armor;
    [Range(-30, 30)]
    public float Speed;


    public List<ItemEffectArmor> defaultEffects;
    public List<ItemEffectArmor> effects;
    public List<ItemEffectArmor> allEffects;

    /// <summary>
    /// The three lists are assigned as references, so the source and the copy share the same List
    /// objects. NormalizeEffects on the copy therefore also removes entries from the source's
    /// effects list.
    /// </summary>
    public static SO_ItemBody Copy(SO_ItemBody item, SO_ItemBody itemOut = null)
    {
        if (itemOut == null) itemOut = ScriptableObject.CreateInstance<SO_ItemBody>();
        itemOut = (SO_ItemBody)SO_ItemEquip.Copy(item, itemOut);
        itemOut.Armor = item.Armor;
        itemOut.Speed = item.Speed;
        
        itemOut.defaultEffects = item.defaultEffects;
        itemOut.effects = item.effects;
        itemOut.allEffects = item.allEffects;
        itemOut.NormalizeEffects();
        return itemOut;
    }

    /// <summary>
    /// Copies only what SO_ItemEquip.Copy handles, plus Armor and Speed. None of the three effect
    /// lists are touched.
    /// </summary>
    public static SO_ItemBody Copy(ItemBody item, SO_ItemBody itemOut)
    {
        if (itemOut == null) itemOut = ScriptableObject.CreateInstance<SO_ItemBody>();
        itemOut = (SO_ItemBody)SO_ItemEquip.Copy(item, itemOut);
        itemOut.Armor = item.Armor;
        itemOut.Speed = item.Speed;
        return itemOut;
    }
    /// <summary>
    /// Returns at once if initialized is already set. Otherwise it rebuilds effects starting from
    /// defaultEffects, so repeated calls do not pile up rolled effects. Armor is multiplied by
    /// 1.25, 1.4, 1.75 or 2.25 and truncated, so Armor 10 at EPIC4 becomes 17. One to four random
    /// effects are added when AddEffects is true. COMMON1 changes neither Armor nor the effects
    /// beyond the defaults.
    /// </summary>
    public override void ChangeQuality(Qualities quality, bool AddEffects = true)
    {
        if (initialized)
        {
            return;
        }
        // Assigning a new list, rather than clearing the old one, leaves any list shared with a
        // copied asset untouched.
        effects = new List<ItemEffectArmor>();
        effects.Clear();
        if(defaultEffects != null && defaultEffects.Count > 0)
        {
            effects.AddRange(defaultEffects);
        }
        switch (quality)
        {
            case Qualities.UNCOMMON2:
                Armor = (int)(Armor * (1.25f));

                if (AddEffects)
                { 
                    AddRandomEffect(this, 1);
                }
                break;
            case Qualities.RARE3:
                Armor = (int)(Armor * (1.4f));
                if (AddEffects)
                {
                    AddRandomEffect(this, 2);
                }
                break;
            case Qualities.EPIC4:
                Armor = (int)(Armor * (1.75f));
                if (AddEffects)
                {
                    AddRandomEffect(this, 3);
                }
                break;
            case Qualities.LEGENDARY5:
                Armor = (int)(Armor * (2.25f));
                if (AddEffects)
                {
                    AddRandomEffect(this, 4);
                }
                break;
        }
        // The base receives true for its AddEffects argument whatever this call was given.
        base.ChangeQuality(quality, true);
        if (AddEffects)
        { 
            NormalizeEffects();
        }
    }

    /// <summary>
    /// For each requested effect, it draws from allEffects until it finds one ItemContainsEffect
    /// does not report as present. After 31 failed draws, or at once when the pool is null or
    /// empty, it adds no further effects. Instead it raises Armor by count/5 and returns, so count
    /// 2 turns Armor 10 into 14. Effects added earlier in the same call are kept.
    /// </summary>
    public static void AddRandomEffect(SO_ItemBody item, int count)
    {
        for (int i = 0; i < count; i++)
        {
            ItemEffectArmor newEffect;
            int watchDog = 0;
            if (item.allEffects == null || item.allEffects.Count == 0)
            {
                watchDog = 31;
            }
            do
            {
                if(watchDog > 30f)
                {
                    item.Armor = (int)(System.Math.Round(item.Armor * (1 + (float)count / 5f), 1));
                    return;
                }
                newEffect = item.allEffects[Random.Range(0, item.allEffects.Count)];
                watchDog++;
            } while (item.ItemContainsEffect(newEffect));
            item.effects.Add(newEffect);
        }
    }

    /// <summary>
    /// Two _addEffect entries match only when their buffs share a buffType. Any other effect
    /// matches an entry with the same effect value.
    /// </summary>
    public bool ItemContainsEffect(ItemEffectArmor effect)
    {
        foreach (ItemEffectArmor e in effects)
        {
            if (effect.effect == ArmorEffect._addEffect && e.effect == ArmorEffect._addEffect)
            {
                if (effect.effectBuff.buffType != e.effectBuff.buffType)
                {
                    continue;
                }
                return true;
            }
            else if (effect.effect == e.effect)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For every pair with the same effect, the later entry is removed unless both are _addEffect
    /// with different buff types. Scanning j downward keeps the remaining indices valid after
    /// RemoveAt. For example, [A, B, A] becomes [A, B].
    /// </summary>
    public override void NormalizeEffects()
    {
        if (effects.Count > 1)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                for (int j = effects.Count - 1; j > i; j--)
                {
                    if (effects[j].effect == effects[i].effect)
                    {
                        if (effects[j].effect != ArmorEffect._addEffect || effects[i].effect != ArmorEffect._addEffect || effects[j].effectBuff.buffType == effects[i].effectBuff.buffType)
                        { 
                            effects.RemoveAt(j);
                        }
                    }
                }
            }
        }
        base.NormalizeEffects();
    }
}
