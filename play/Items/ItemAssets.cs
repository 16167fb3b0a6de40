// The item assets of the start: the drop prefabs, ItemsDB, a few items of each kind with their effects, and the effects loaded by name.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Creates the item, effect, buff and debuff objects in code, and registers them under the resource
/// paths the game loads by.
/// </summary>
public static class ItemAssets
{
    public static GameObject DropItem;
    public static GameObject GoldDrop;
    public static SO_ItemWeapon Sword;
    public static SO_ItemWeapon Longsword;
    public static SO_ItemWeapon Axe;
    public static SO_ItemShield Shield;
    public static SO_ItemHead Helmet;
    public static SO_ItemBody Body;
    public static SO_ItemRing Ring;
    public static SO_ItemUsable Potion;
    public static SO_ItemTrash Bones;
    public static SO_ItemTrash Idol;
    public static SO_ItemTrash OldKey;
    // the trash the daily "find" quests ask for (QuestManager.findItems, less the torch), titled by the tables (trash_NAME)
    public static SO_ItemTrash[] Finds;
    public static ItemsDataBase DB;

    /// <summary>
    /// The order matters: DropItem must exist before any Item call, because Item stores it in each
    /// item, and the effects must exist before the items that list them.
    /// </summary>
    public static void Register()
    {
        DropItem = Make.Prefab("_DropItem", go => FillDrop(go, ItemDrop.DropEffect.NONE, 0));
        // The gold drop carries value 10 and, unlike the item drop, gets the coin sprite and a
        // magnet child in FillDrop.
        GoldDrop = Make.Prefab("_DropGold", go => FillDrop(go, ItemDrop.DropEffect.ADD_GOLD, 10));
        Resources.Register("_DropItem", DropItem);
        Resources.Register("_DropGold", GoldDrop);

        ItemEffectWeapon fire = Effect<ItemEffectWeapon>("ef_fire", "Fire blade", "of Fire", "Burns the target");
        fire.effect = WeaponEffects.damageFire;
        ItemEffectArmor stone = Effect<ItemEffectArmor>("ef_stone", "Stone skin", "of Stone", "Less damage taken");
        stone.effect = ArmorEffect.stoneForce;
        ItemEffectArtifact luck = Effect<ItemEffectArtifact>("ef_luck", "Luck", "", "Luck +{0}");
        luck.effect = ArtifactEffects.AddHP;

        // All three weapons share fire as their only possible effect and differ in price and
        // damage range, for example 3 to 5 for the short sword.
        Sword = Weapon("sword_01", "Short sword", 250, 3f, 5f, fire);
        Longsword = Weapon("sword_02", "Long sword", 500, 6f, 8f, fire);
        Axe = Weapon("axe_01", "Axe", 150, 4f, 6f, fire);
        // Item only fills the fields common to all items, so shield, head, body and ring fields
        // are set here, with empty effect lists so none is null.
        Shield = Item<SO_ItemShield>("shield_01", "Wooden shield", 200, ItemsClasses.Shield);
        Shield.EquipSlot = EquipmentSlots.Shield;
        Shield.Armor = 2;
        Shield.DamageDefence = 0.3f;
        Shield.characterClass = CharacterClasses.WARRIOR;
        Shield.characterClasses = new List<CharacterClasses> { CharacterClasses.WARRIOR };
        Shield.defaultEffects = new List<ItemEffectArmor>();
        Shield.effects = new List<ItemEffectArmor>();
        Shield.effectsWeapon = new List<ItemEffectWeapon>();
        Shield.allEffects = new List<ItemEffectArmor> { stone };
        Helmet = Item<SO_ItemHead>("helmet_01", "Leather cap", 150, ItemsClasses.Helmet);
        Helmet.EquipSlot = EquipmentSlots.Head;
        Helmet.Armor = 1;
        Helmet.FOW_main = 1f;
        Helmet.defaultEffects = new List<ItemEffectArmor>();
        Helmet.effects = new List<ItemEffectArmor>();
        Helmet.allEffects = new List<ItemEffectArmor> { stone };
        Body = Item<SO_ItemBody>("body_01", "Leather armor", 200, ItemsClasses.Armor);
        Body.EquipSlot = EquipmentSlots.Body;
        Body.Armor = 2;
        Body.Speed = -5f;
        Body.defaultEffects = new List<ItemEffectArmor>();
        Body.effects = new List<ItemEffectArmor>();
        Body.allEffects = new List<ItemEffectArmor> { stone };
        Ring = Item<SO_ItemRing>("ring_01", "Copper ring", 300, ItemsClasses.Alternative);
        Ring.EquipSlot = EquipmentSlots.Ring1;

        // The buff's descriptions carry a {0} placeholder beside the value 30.
        Buff heal = ScriptableObject.CreateInstance<Buff>();
        heal.name = "HealPotionBuff";
        heal.buffType = BuffTypes.HP_add;
        heal.value = 30;
        heal.icon = Make.Sprite("HealPotionBuff");
        heal.Custom_TitleEN = "Healing";
        heal.Custom_DescrEN = "Restores {0} HP";
        heal.Custom_TitleRU = "Лечение";
        heal.Custom_DescrRU = "Восстанавливает {0} ОЗ";
        Potion = Item<SO_ItemUsable>("potion_hp", "Health potion", 40, ItemsClasses.Usable);
        Potion.effect = heal;
        // The tome and the scroll are kept only in locals and are reached later through DB and its
        // default items.
        SO_ItemUsable tome = Item<SO_ItemUsable>("tome_xp", "Tome of knowledge", 30, ItemsClasses._ADD_XP);
        tome.unique = true;
        tome.DescriptionEN_short = tome.DescriptionRU_short = "+1 skill point";
        SO_ItemUsable oblivion = Item<SO_ItemUsable>("scroll_oblivion", "Scroll of oblivion", 20, ItemsClasses._OBLIVIONGREAT);
        oblivion.unique = true;
        oblivion.DescriptionEN_short = oblivion.DescriptionRU_short = "Skills reset, points back";
        Bones = Trash("bones", "Old bones", 30, false);
        Idol = Trash("idol", "Lucky idol", 400, true);
        // Trash gives every trash item an empty ArtEffects array, which is replaced here for the
        // idol.
        Idol.ArtEffects = new[] { luck };
        OldKey = Trash("old_key", "Old key", 10, false);
        OldKey.unique = true;
        OldKey.CanBeRecipe = false;
        // These trash items have null titles, so TitleEN and TitleRU stay null.
        Finds = new[] { Trash("agate", null, 40, false), Trash("silverCoin", null, 20, false), Trash("opal", null, 60, false), Trash("meat", null, 10, false),
            Trash("bread", null, 8, false), Trash("mushroom", null, 6, false), Trash("cheese", null, 12, false), Trash("ruby", null, 120, false), Trash("sapphire", null, 150, false) };

        // The key drop reuses FillDrop as trash, then points the drop at OldKey; the callback
        // reads OldKey, which has already been set above.
        Resources.Register("_DropOldKey", Make.Prefab("_DropOldKey", go =>
        {
            FillDrop(go, ItemDrop.DropEffect.ITEM_TRASH, 0);
            go.GetComponent<ItemDrop>().item = OldKey;
            go.GetComponent<ItemDrop>().manualInstance = true;
            go.AddComponent<ItemDrop_IfPlayerHavent>();
        }));
        // Debuff only builds the object, so each one is registered here under its own name.
        Resources.Register("ZombieStenchDebuff", Debuff("ZombieStenchDebuff", DebuffTypes.Slowly, 0.3f, 2f));
        Resources.Register("TerrorDebuff", Debuff("TerrorDebuff", DebuffTypes.Stun, 0f, 1f));

        // The callback assigns DB, and the next lines read it, so they rely on the callback having
        // run before Make.Prefab returns.
        GameObject db = Make.Prefab("ItemsDB", go => DB = go.AddComponent<ItemsDataBase>());
        DB.usableItems = new[] { Potion, tome, oblivion, Combat.Elixir };
        // Empty arrays keep the class lists non-null for classes that have no equipment yet.
        DB.passiveItems = new SO_ItemUsable[0];
        DB.artifactItems = new[] { Idol };
        DB.equipmentHead = new[] { Helmet };
        DB.equipmentBody = new[] { Body };
        DB.equipmentWeapon_WARRIOR = new[] { Sword, Longsword };
        DB.equipmentSecondWeapon_WARRIOR = new[] { Shield };
        DB.equipmentWeapon_ARCHER = new SO_ItemWeapon[0];
        DB.equipmentSecondWeapon_ARCHER = new SO_ItemShield[0];
        DB.equipmentWeapon_WIZARD = new SO_ItemWeapon[0];
        DB.equipmentSecondWeapon_WIZARD = new SO_ItemShield[0];
        DB.equipmentWeapon_HUNTER = new SO_ItemWeapon[0];
        DB.equipmentSecondWeapon_HUNTER = new SO_ItemShield[0];
        DB.equipmentWeapon_BERSERKER = new SO_ItemWeapon[0];
        DB.equipmentWeapon_NECROMANCER = new SO_ItemWeapon[0];
        DB.equipmentSecondWeapon_NECROMANCER = new SO_ItemShield[0];
        // The default items mix equipment with the two unique usables.
        DB.defaultItems = new SO_Item[] { Sword, Helmet, Body, tome, oblivion };
        Resources.Register("ItemsDB", db);
    }

    // the drop: body and pick-up trigger, the icon (child 0) with the recipe frame under it, the jump clips
    static void FillDrop(GameObject go, ItemDrop.DropEffect effect, int value)
    {
        // The obstacle mask sets one bit per layer index, bit Layers.Walls and bit
        // Layers.Obstacles.
        go.layer = 0;
        ItemDrop drop = go.AddComponent<ItemDrop>();
        drop.effect = effect;
        drop.Value = value;
        drop.obstacels = (1 << Layers.Walls) | (1 << Layers.Obstacles);
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        // Zero gravity keeps the drop where it lands instead of falling.
        body.gravityScale = 0;
        go.AddComponent<CircleCollider2D>().radius = 0.15f;
        Animation anim = go.AddComponent<Animation>();
        // Both clips are empty: the jump lasts 0.3 seconds and the idle loops.
        anim.AddClip(new AnimationClip { length = 0.3f }, "drop_jump");
        anim.AddClip(new AnimationClip { wrapMode = WrapMode.Loop }, "drop_idle");
        GameObject icon = Make.Go("Icon", go.transform);
        icon.AddComponent<SpriteRenderer>().sprite = Make.Sprite(effect == ItemDrop.DropEffect.ADD_GOLD ? "coins_1" : "drop");
        drop.outline = icon.AddComponent<SpriteOutline>();
        Transform frame = Make.Go("RecipeFrame", Make.Go("Recipe", icon.transform).transform).transform;
        Make.Go<SpriteRenderer>("RecipeIcon", frame);
        CircleCollider2D trigger = Make.Go<CircleCollider2D>("Trigger", go.transform);
        trigger.isTrigger = true;
        // The trigger radius of 0.3 is twice the body's 0.15, so pick-up registers before the
        // bodies touch.
        trigger.radius = 0.3f;
        trigger.gameObject.AddComponent<ItemDrop_Trigger>();
        if (effect == ItemDrop.DropEffect.ADD_GOLD) Make.Go<MoveToPlayer>("Magnet", go.transform);
        drop.coinsSprites = new[] { Make.Sprite("coins_1"), Make.Sprite("coins_2"), Make.Sprite("coins_3"), Make.Sprite("coins_4") };
        // Each FillDrop call makes its own _RecipeBackground prefab.
        drop.RecipeBackground = Make.Prefab("_RecipeBackground", r => r.AddComponent<SpriteRenderer>().sprite = Make.Sprite("recipe"));
        // Empty sound arrays rather than null.
        drop.SFX_OnGet = new AudioClip[0];
        drop.SFX_OnDrop = new AudioClip[0];
        drop.SFX_OnDestroy = new AudioClip[0];
        go.AddComponent<BoltEntity>().gameObject.AddComponent<DropPhotonController>();
    }

    /// <summary>
    /// The name is used as asset name, Name, icon sprite key and save path: "sword_01" gives
    /// "Items/sword_01" and, for equipment, the sprite "sword_01_equip".
    /// </summary>
    public static T Item<T>(string name, string title, int price, ItemsClasses itemClass) where T : SO_Item
    {
        T item = ScriptableObject.CreateInstance<T>();
        item.name = name;
        item.Name = name;
        item.TitleEN = title;
        item.TitleRU = title;
        item.Icon = Make.Sprite(name);
        item.PriceNormal = price;
        item.itemClass = itemClass;
        item.savingObjectPath = "Items/" + name;
        if (item is SO_ItemEquip)
        {
            ((SO_ItemEquip)(object)item).EquipSprite = Make.Sprite(name + "_equip");
            ((SO_ItemEquip)(object)item).maxDurability = 50;
        }
        // The drop field is non-public on SO_Item and is set by reflection; if that field were
        // renamed, GetField would return null and SetValue would throw.
        typeof(SO_Item).GetField("dropObj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, DropItem);
        Resources.Register(item.savingObjectPath, item);
        return item;
    }

    static SO_ItemWeapon Weapon(string name, string title, int price, float min, float max, ItemEffectWeapon effect)
    {
        // Every weapon made here is a melee warrior sword with critical chance 2 and fresh, empty
        // effect lists.
        SO_ItemWeapon w = Item<SO_ItemWeapon>(name, title, price, ItemsClasses.Melee);
        w.EquipSlot = EquipmentSlots.Weapon;
        w.characterClass = CharacterClasses.WARRIOR;
        w.weaponType = WeaponTypes.swords;
        w._damageMin = min;
        w._damageMax = max;
        w.CriticalChance = 2;
        w.defaultEffects = new List<ItemEffectWeapon>();
        w.effects = new List<ItemEffectWeapon>();
        w.allPossibleEffects = new List<ItemEffectWeapon> { effect };
        return w;
    }

    public static SO_ItemTrash Trash(string name, string title, int price, bool artifact)
    {
        SO_ItemTrash t = Item<SO_ItemTrash>(name, title, price, ItemsClasses.Trash);
        t.Artifact = artifact;
        // The quality follows the artifact flag: the idol becomes ARTIFACT and the bones COMMON1.
        t.Quality = artifact ? Qualities.ARTIFACT : Qualities.COMMON1;
        t.ArtEffects = new ItemEffectArtifact[0];
        return t;
    }

    static T Effect<T>(string name, string title, string mod, string descr) where T : ItemEffect
    {
        T e = ScriptableObject.CreateInstance<T>();
        e.name = name;
        // The English and Russian texts are the same string, and the path is "ItemEffects/" plus
        // the name, for example "ItemEffects/ef_fire".
        e.Title_EN = e.Title_RU = title;
        e.TitleMod_EN = e.TitleMod_RU = mod;
        e.Descr_EN = e.Descr_RU = descr;
        e.Icon = Make.Sprite(name);
        e.path = "ItemEffects/" + name;
        Resources.Register(e.path, e);
        return e;
    }

    static Debuff Debuff(string name, DebuffTypes type, float value, float time)
    {
        Debuff d = ScriptableObject.CreateInstance<Debuff>();
        d.name = name;
        d.debuffType = type;
        d.value = value;
        d.time = time;
        d.icon = Make.Sprite(name);
        // Both titles use the asset name and both descriptions are empty.
        d.Custom_TitleEN = d.Custom_TitleRU = name;
        d.Custom_DescrEN = d.Custom_DescrRU = "";
        return d;
    }
}

public static partial class GameAssets
{
    /// <summary>
    /// Implements the partial method, so the item assets are built when GameAssets calls it.
    /// </summary>
    static partial void RegisterItems()
    {
        ItemAssets.Register();
    }
}
