/*
 * Base item asset holding identity, localized texts, price, visuals and drop data. Price adds a
 * shop-level markup for every item except usable ones. Copy overloads fill a target from another
 * asset or from a scene Item. The CreateDrop family instantiates a drop prefab and attaches an
 * item to its ItemDrop. CanGenerateItem filters loot by living players, dungeon or boss level and
 * price. GetMobsWithThisItems lists the mobs and containers whose drop tables name this item.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SO_Item : ScriptableObject
{
    public int sortIndex = 0;
    [Space]
    public int id;

    public string TitleRU;
    public string TitleEN;

    public string Name;

    public Sprite Icon;

    public int PriceNormal = 0;
    /// <summary>
    /// The getter raises PriceNormal by 5% per level stored under "bld_shop" (default 0) and floors
    /// the result, so 100 at level 4 gives 120. SO_ItemUsable returns PriceNormal unchanged. The
    /// setter writes the base price, so a read right after a write returns the marked-up value.
    /// </summary>
    public int Price
    {
        get
        {

            return this is SO_ItemUsable ? PriceNormal : Mathf.FloorToInt(PriceNormal * (1f + (0.05f * FileBasedPrefs.GetInt("bld_shop", 0))));
        }
        set
        {
            PriceNormal = value;
        }
    }

    public ItemsClasses itemClass; 

    [SerializeField]
    private GameObject dropObj;
    public string savingObjectPath;
    public Color itemColor = new Color(0.9f, 0.9f, 0.9f, 1);
    public bool unique;
    public bool CanBeRecipe = true;
    public int CustomInvIconBorder = -1;

    [TextArea]
    public string DescriptionRU;
    [TextArea]
    public string DescriptionEN;

    public string DescriptionRU_short;
    public string DescriptionEN_short;

    public List<GameObject> mobsDropThis = new List<GameObject>();
    public List<GameObject> containersDropThis = new List<GameObject>();

    public string GetSavingName()
    {
        return savingObjectPath;
    }

    /// <summary>
    /// Copies the fields one by one, including the Unity object name. sortIndex and the mob and
    /// container lists are not copied. dropObj is not taken from the source but loaded from
    /// Resources as "_DropItem".
    /// </summary>
    public static SO_Item Copy(SO_Item item, SO_Item itemOut)
    {
        if (itemOut == null) itemOut = ScriptableObject.CreateInstance<SO_Item>();
        itemOut.id = item.id;
        itemOut.TitleRU = item.TitleRU;
        itemOut.TitleEN = item.TitleEN;
        itemOut.Name = item.Name;
        itemOut.Icon = item.Icon;
        itemOut.PriceNormal = item.PriceNormal;
        itemOut.itemClass = item.itemClass;
        itemOut.unique = item.unique;
        itemOut.DescriptionRU = item.DescriptionRU;
        itemOut.DescriptionEN = item.DescriptionEN;
        itemOut.DescriptionRU_short = item.DescriptionRU_short;
        itemOut.DescriptionEN_short = item.DescriptionEN_short;
        itemOut.savingObjectPath = item.savingObjectPath;
        itemOut.name = item.name;
        itemOut.itemColor = item.itemColor;
        itemOut.CustomInvIconBorder = item.CustomInvIconBorder;
        itemOut.CanBeRecipe = item.CanBeRecipe;
        itemOut.dropObj = Resources.Load("_DropItem") as GameObject;
        return itemOut;
    }

    /// <summary>
    /// Same as the asset overload but reads from a scene Item. It does not copy savingObjectPath,
    /// the object name, the color, the icon border or the recipe flag.
    /// </summary>
    public static SO_Item Copy(Item item, SO_Item itemOut)
    {
        if (itemOut == null) itemOut = ScriptableObject.CreateInstance<SO_Item>();
        itemOut.id = item.id; 
        itemOut.TitleRU = item.TitleRU;
        itemOut.TitleEN = item.TitleEN;
        itemOut.Name = item.Name;
        itemOut.Icon = item.Icon;
        itemOut.PriceNormal = item.PriceNormal;
        itemOut.itemClass = item.itemClass;
        itemOut.unique = item.unique;
        itemOut.DescriptionRU = item.DescriptionRU;
        itemOut.DescriptionEN = item.DescriptionEN;
        itemOut.DescriptionRU_short = item.DescriptionRU_short;
        itemOut.DescriptionEN_short = item.DescriptionEN_short;
        itemOut.dropObj = Resources.Load("_DropItem") as GameObject;
        return itemOut;
    }

    /// <summary>
    /// Spawns dropObj through CustomPhotonNetwork at the origin with no fallback prefab, names it
    /// after Name, and gives its ItemDrop a copy made by ItemDrop.ItemCopy. Equipment falls from
    /// the top, usable items fade with random movement, and anything else just moves.
    /// </summary>
    public GameObject CreateNetworkDrop()
    {
        GameObject item = CustomPhotonNetwork.Instantiate(dropObj, Vector2.zero, Quaternion.identity);
        item.name = Name + "_drop";
        ItemDrop itemDrop = item.GetComponent<ItemDrop>();
        itemDrop.item = ItemDrop.ItemCopy(this);
        itemDrop.effect = this is SO_ItemEquip ? ItemDrop.DropEffect.fallingFromTop : this is SO_ItemUsable ? ItemDrop.DropEffect.fadingRandomMovment : ItemDrop.DropEffect.nothingJustInMove;
        return item;
    }

    /// <summary>
    /// Instantiates locally, then removes the BoltEntity and DropPhotonController components if
    /// present. Unity's Destroy on a component takes effect at the end of the frame, not
    /// immediately.
    /// </summary>
    public GameObject CreateDrop() // створюємо новий дроп предмет
    {
        GameObject item;
        item = Instantiate(dropObj, Vector2.zero, Quaternion.identity);

        if (item.GetComponent<BoltEntity>())
        {
            Destroy(item.GetComponent<BoltEntity>());
        }
        if(item.GetComponent<DropPhotonController>())
        {
            Destroy(item.GetComponent<DropPhotonController>());
        }

        item.name = Name + "_drop";
        ItemDrop itemDrop = item.GetComponent<ItemDrop>();
        itemDrop.item = ItemDrop.ItemCopy(this);
        itemDrop.effect = this is SO_ItemEquip ? ItemDrop.DropEffect.fallingFromTop : this is SO_ItemUsable ? ItemDrop.DropEffect.fadingRandomMovment : ItemDrop.DropEffect.nothingJustInMove;
        return item;
    }

    /// <summary>
    /// Spawns through CustomPhotonNetwork, strips the same two components and uses the caller's
    /// drop effect instead of picking one by type.
    /// </summary>
    public GameObject CreateDrop(ItemDrop.DropEffect dropEffect) // створюємо новий дроп предмет
    {
        GameObject item;
        item = CustomPhotonNetwork.Instantiate(dropObj, Vector2.zero, Quaternion.identity);
        if (item.GetComponent<BoltEntity>())
        {
            Destroy(item.GetComponent<BoltEntity>());
        }
        if (item.GetComponent<DropPhotonController>())
        {
            Destroy(item.GetComponent<DropPhotonController>());
        }
        item.name = Name + "_drop";
        ItemDrop itemDrop = item.GetComponent<ItemDrop>();
        itemDrop.item = ItemDrop.ItemCopy(this);
        itemDrop.effect = dropEffect;
        return item;
    }

    /// <summary>
    /// Uses the "_DropItem" prefab when dropObj is null. Unlike the other overloads, it attaches
    /// this asset itself to the ItemDrop rather than a copy.
    /// </summary>
    public GameObject CreateDrop(Vector2 position, bool randomOffset) // створюємо новий дроп предмет
    {
        GameObject item;
        GameObject itemDropObj;
        if (dropObj != null)
        {
            itemDropObj = dropObj;
        }
        else
        {
            itemDropObj = Resources.Load("_DropItem") as GameObject;
        }
        Vector2 targetPos = position;
        Vector2 offset;
        if(randomOffset == true)
        {
            int coutOffsetSelect = 0;
            do
            {
                position = targetPos;
                // After 51 rejected offsets, the loop resets to the requested position and breaks,
                // so the drop lands there with no offset.
                if(coutOffsetSelect > 50)
                {
                    break;
                }
                // The circle radius of 0.5 plus the outward push of 0.2 keeps each axis between
                // 0.2 and 0.7 from the centre. An offset is rejected if a circle of radius 0.2
                // overlaps layer mask 2097408, or if a ray from the centre to the spot hits that
                // mask.
                offset = Random.insideUnitCircle * 0.5f;
                // якщо близько до середини радіуса зміщення предкетів відкидаємо його від цетра
                offset.x += 0.2f*Mathf.Sign(offset.x);
                offset.y += 0.2f * Mathf.Sign(offset.y);
                position = position + offset;
                coutOffsetSelect++;
            } while (Physics2D.OverlapCircle(position, 0.2f, 2097408) || Physics2D.Raycast(targetPos, position - targetPos, Vector2.Distance(targetPos, position), 2097408));

        }
        item = CustomPhotonNetwork.Instantiate(itemDropObj, position, Quaternion.identity);
        if (item.GetComponent<BoltEntity>())
        {
            Destroy(item.GetComponent<BoltEntity>());
        }
        if (item.GetComponent<DropPhotonController>())
        {
            Destroy(item.GetComponent<DropPhotonController>());
        }
        item.name = Name + "_drop";
        ItemDrop itemDrop = item.GetComponent<ItemDrop>();
        itemDrop.item = this;
        itemDrop.effect = this is SO_ItemEquip ? ItemDrop.DropEffect.fallingFromTop : this is SO_ItemUsable ? ItemDrop.DropEffect.fadingRandomMovment : ItemDrop.DropEffect.nothingJustInMove;
        return item;
    }

    /// <summary>
    /// Returns false when this item should not be generated now. Weapons matching no living
    /// player's weaponType, with PriceNormal below 850, are rejected 95% of the time. Shields
    /// matching no living player's class are always rejected.
    /// </summary>
    public bool CanGenerateItem()
    {
        bool needWeaponCat = false;
        bool needShield = false;
        foreach (Character chr in GameManager.Instance.Players_Alived())
        {
            if (this is SO_ItemWeapon && ((SO_ItemWeapon)this).weaponType == chr.weaponType)
            {
                needWeaponCat = true;
            }
            else if(this is SO_ItemShield && ((SO_ItemShield)this).characterClass == chr.charClass)
            {
                needShield = true;
            }
        }
        if((this is SO_ItemWeapon && !needWeaponCat && ((SO_ItemWeapon)this).PriceNormal < 850 && UnityEngine.Random.value > 0.05f) || (this is SO_ItemShield && !needShield))
        {
            return false;
        }
        // 98.5% of the time outside a boss arena, dungeon levels below 3, 5 and 10 reject items
        // priced over 700, 1150 and 1400. For example, a 1200 item is refused below level 5.
        if (Random.value < 0.985f)
        {
            if (!GameManager.Instance.BossArena)
            {
                if ((GameManager.Instance.curDungLvl < 3 && PriceNormal > 700) || (GameManager.Instance.curDungLvl < 5 && PriceNormal > 1150) || (GameManager.Instance.curDungLvl < 10 && PriceNormal > 1400))
                {
                    return false;
                }
            }
        }
        // This cap has no random bypass and also applies in a boss arena.
        if (GameManager.Instance.curDungLvl < 16 && PriceNormal > 2000)
        {
            return false;
        }
        // 95% of the time inside a boss arena, boss levels below 3, 5 and 10 reject items priced
        // over 950, 1400 and 2000.
        if (Random.value < 0.95f)
        {
            if (GameManager.Instance.BossArena)
            {
                if ((GameManager.Instance.curBossLvl < 3 && PriceNormal > 950) || (GameManager.Instance.curBossLvl < 5 && PriceNormal > 1400) || (GameManager.Instance.curBossLvl < 10 && PriceNormal > 2000))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public override string ToString()
    {
        return GetType().ToString() + " : " + Name;
    }

    /// <summary>
    /// Loads every Mob and Container under the Resources root. It records each one whose drop table
    /// has an entry with the same Name, matched by name rather than by reference, and logs null
    /// slots.
    /// </summary>
    public void GetMobsWithThisItems()
    {
        mobsDropThis.Clear();
        containersDropThis.Clear();

        Mob[] mobs = Resources.LoadAll<Mob>("");
        Container[] containers = Resources.LoadAll<Container>("");
        foreach (Mob mob in mobs)
        {
            if (!mobsDropThis.Contains(mob.gameObject))
            { 
                List<SO_Item> dropItemsTemp = new List<SO_Item>(mob.dropItems);
                int i = 0;
                foreach (SO_Item itemInTable in dropItemsTemp)
                {
                    if (itemInTable == null)
                    {
                        Debug.Log("Mob "+mob.name+ " has empty slot");
                    }
                    else if(Name == itemInTable.Name)
                    {
                        mobsDropThis.Add(mob.gameObject);
                        continue;
                    }
                    i++;
                }
            }
        }
        // A mob listing this item twice is added twice above. Grouping by GameObject name keeps
        // the first of each name.
        mobsDropThis = mobsDropThis.GroupBy(p => p.name).Select(g => g.First()).ToList();

        foreach (Container container in containers)
        {
            if (!containersDropThis.Contains(container.gameObject))
            {
                List<SO_Item> dropItemsTemp = new List<SO_Item>(container.itemsList);
                int i = 0;
                foreach (SO_Item itemInTable in dropItemsTemp)
                {
                    if (itemInTable == null)
                    {
                        Debug.Log("Container " + container.name + " has empty slot");
                    }
                    else if (Name == itemInTable.Name)
                    {
                        containersDropThis.Add(container.gameObject);
                        continue;
                    }
                    i++;
                }
            }
        }
        containersDropThis = containersDropThis.GroupBy(p => p.name).Select(g => g.First()).ToList();
    }
}
