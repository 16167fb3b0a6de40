/*
 * Runs one dropped pickup (coins, crystals, health, stamina, experience, items or event items)
 * from spawn to collection. Start or InitRPC leads into DefInit, which caches components, copies
 * equipment and, for manual instances, calls Init. Init decides whether the drop becomes a recipe
 * or rolls a random quality, gives it a small push and schedules Stop. Stop freezes the body,
 * counts idle-animated loot in GameManager.activeLoot and registers coins in
 * GameManager.dropCoins. The trigger handlers then apply the effect to the local owning Character,
 * record recipe unlocks in FileBasedPrefs and remove the drop through DisableMe.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

/// <summary>
/// Attached to every drop object. The effect field chooses which branch of
/// OnTriggerEnter2D_Function runs on pickup.
/// </summary>
public class ItemDrop : MonoBehaviour {
    public DropEffect effect;
    public bool manualInstance;
    /// <summary>
    /// Gold amount for coins, and the base amount for the health and stamina effects. InitRPC takes
    /// it from the network.
    /// </summary>
    public int Value;
    /// <summary>
    /// Replaced through ItemCopy for equipment in DefInit and for networked items in InitRPC.
    /// Quality rolls and recipe checks then act on the replaced reference.
    /// </summary>
    public SO_Item item;
    public GameObject RecipeBackground;
    /// <summary>
    /// Created once by SetAsRecipe and parented under the drop's sprite.
    /// </summary>
    GameObject recipeBgInstance;
    public SpriteOutline outline;
    public Sprite[] coinsSprites;
    /// <summary>
    /// Set only by SetAsRecipe. On pickup it turns the drop into a store unlock instead of an
    /// inventory item.
    /// </summary>
    public bool recipe;
    public int PricePerUnit = 1;

    public bool isPlayerDrop; // бросок игрока
    /// <summary>
    /// Recomputed by Init from dungeon or boss level and price. It is then cleared for plain trash.
    /// </summary>
    public bool CanBeRecipe = true;
    /// <summary>
    /// Set by InitRPC. It stops DefInit from copying the item a second time and stops NotActive
    /// from destroying a drop that was set up from the network.
    /// </summary>
    public bool wasLoaded;

    public AudioClip[] SFX_OnDestroy;
    public AudioClip[] SFX_OnDrop;
    public AudioClip[] SFX_OnGet;

    /// <summary>
    /// Looked up in DefInit when the object carries a DropPhotonController. Network checks go
    /// through its entity.
    /// </summary>
    public DropPhotonController BoltEntity;


    Rigidbody2D rigid;
    GameManager GM;
    PopupTextManager Popup { get { return PopupTextManager.Instance; } }
    Animation anim;
    /// <summary>
    /// True while this drop counts toward GameManager.activeLoot. Every collection path that sees
    /// it decrements that counter once.
    /// </summary>
    bool isActiveLoot;
    /// <summary>
    /// False during Init and true once it finishes. NotActive destroys drops that never got this
    /// far.
    /// </summary>
    bool inited;
    bool recipeWasCreated;
    /// <summary>
    /// Gate for pickup. DisableMe and NotActive clear it. OnEnable, NotActive, Stop and the
    /// trigger-exit handler set it again.
    /// </summary>
    bool canGet = true;

    /// <summary>
    /// Layers that block both the spawn offset and the impulse in Init and RigidUp. The raycasts
    /// for both have length 1.
    /// </summary>
    public LayerMask obstacels;
    /// <summary>
    /// When set, coins skip the auto-collect path and the dropCoins registration in Stop.
    /// </summary>
    public bool CoinsIgnoreDeepStone;

    /// <summary>
    /// fallingFromTop, fadingRandomMovment and nothingJustInMove are aliases sharing the values of
    /// ITEM_EQUIP, ITEM_USABLE and ITEM_TRASH. Switches treat them identically. InitRPC relies on
    /// the declared order: values between ADD_GOLD and EXPLOSION are exactly the three item
    /// effects.
    /// </summary>
    public enum DropEffect
    {
         NONE,
         ADD_HP,
         ADD_ST,
         ADD_GOLD,
         ITEM_EQUIP,
         ITEM_USABLE,
         ITEM_TRASH,
         EXPLOSION,
         EVENT,
         ADD_CRYSTALL,
         ADD_XP,
         fallingFromTop = ITEM_EQUIP,
         fadingRandomMovment = ITEM_USABLE,
         nothingJustInMove = ITEM_TRASH
    }
    /// <summary>
    /// DefInit may run again later from InitRPC or Init. Only the component lookups are guarded, so
    /// the rest repeats on each call.
    /// </summary>
    void Start () {
        DefInit();
	}

    /// <summary>
    /// Re-enabled objects become collectable again. Offline, NotActive briefly blocks pickup and
    /// removes drops that nobody initialised.
    /// </summary>
    void OnEnable() {
        canGet = true;

        if (!BoltNetwork.IsConnected)
        {
            StartCoroutine(NotActive());
        }
    }

    /// <summary>
    /// The GM reference doubles as the "components cached" flag. useRandomVelocity only matters for
    /// manual instances, where it picks an Init strength of 0.25 instead of 0.
    /// </summary>
    public void DefInit(bool useRandomVelocity = false) {
        if (!GM)
        {
            rigid = GetComponent<Rigidbody2D>();
            GM = GameManager.Instance;
            anim = GetComponent<Animation>();

            if (GetComponent<DropPhotonController>()) {
                this.BoltEntity = GetComponent<DropPhotonController>();
            }
        }

        // The outline starts invisible. DrawOutline colours it later, only for qualities it
        // recognises.
        if (outline != null) {
            outline.color = Color.clear;
        }

        // The copy happens before DrawOutline is started, so the coroutine reads the quality of
        // the replaced item. The coroutine is stopped and restarted so that repeated DefInit calls
        // do not queue several outline passes.
        if (!wasLoaded && item != null && item is SO_ItemEquip)
        {
            item = ItemCopy(item);

            base.StopCoroutine(DrawOutline());
            base.StartCoroutine(DrawOutline());
        }

        


        // Manual instances go through the full Init (recipe roll, quality roll, push). Other drops
        // only play the jump animation here.
        if (manualInstance)
        {
            if (item != null)
                Debug.Log("DROP [" + item.name + "] IS PLAYER DROP: " + isPlayerDrop);
            Init(useRandomVelocity ? 0.25f : 0.0f);
        }
        else
        {
            anim.clip = anim.GetClip("drop_jump");
            anim.wrapMode = WrapMode.Once;
            anim.Play();
        }


    }

    /// <summary>
    /// Chooses the coin sprite from Value, splitting the range 0..100 into equal bands, one per
    /// sprite above index 0. With five sprites: index 4, weight 25. A Value of 80 fails q=0 (80
    /// &gt; 100) and passes q=1 (80 &gt; 75), giving coinsSprites[3]. A Value of 10 passes no band
    /// and leaves the sprite unchanged. coinsSprites needs at least two entries for the weight
    /// division.
    /// </summary>
    public void UpgradeCoinsState(int newPrice)
    {
        Value = newPrice;

        SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();

        int index    = coinsSprites.Length - 1;
        int maxPrice = 100;
        int weight   = maxPrice / index;


        // Walks from the highest band downward. The first band whose lower bound Value exceeds
        // wins and returns.
        for (int q = 0; q < index; q++)
        {
            if (Value > maxPrice - weight * q)
            {
                spriteRenderer.sprite    = coinsSprites[index - q];
                return;
            }
        }

    }

    /// <summary>
    /// Waits 0.1 s, then colours the outline by equipment quality. RARE1 items and qualities
    /// without a case keep the clear colour set in DefInit.
    /// </summary>
    public IEnumerator DrawOutline()
    {
        yield return new WaitForSeconds(0.1f);

        if(outline != null && item is SO_ItemEquip && ((SO_ItemEquip)item).Quality != Qualities.RARE1)
        {
            
            int fails = 0;

            // Polls every 0.1 s while the game is paused or the outline has no SpriteRenderer yet.
            // It gives up after 61 retries, roughly six seconds.
            while(Time.timeScale == 0 || outline.GetComponent<SpriteRenderer>() == null)
            {
                if (fails > 60) {
                    yield break;
                }

                yield return new WaitForSeconds(0.1f);
                fails++;
            }

            switch (((SO_ItemEquip)item).Quality) {
                case Qualities.UNCOMMON2:
                    outline.color = new Color(1, 0.5f, 0, 0.55f);
                    break;

                case Qualities.RARE3:
                    outline.color = new Color(0.75f, 0.12f, 0, 0.55f);
                    break;

                case Qualities.EPIC4:
                    outline.color = new Color(0.6f, 0, 0.7f, 0.55f);
                    break;

                case Qualities.LEGENDARY5:
                    outline.color = new Color(0.15f, 0.75f, 1, 0.55f);
                    break;
            }

            // Called after the colour change so that the outline is rebuilt with the new colour.
            outline.Regenerate();
        }
    }

    /// <summary>
    /// Network entry point. It applies the item path, value and effect sent for this drop, then
    /// runs the normal DefInit with random velocity.
    /// </summary>
    public void InitRPC(string itemPath, int value, DropEffect effect) {
        this.effect = effect;

        // Only ITEM_EQUIP, ITEM_USABLE and ITEM_TRASH with a path load an item. Load or cast
        // errors are logged and the drop keeps its previous item and sprite.
        if (effect > DropEffect.ADD_GOLD && effect < DropEffect.EXPLOSION && !string.IsNullOrEmpty(itemPath)) {
            try {
                item = ItemCopy((SO_Item)Resources.Load(itemPath));
                GetComponentInChildren<SpriteRenderer>().sprite = item.Icon;

                // A networked equipment item keeps the quality it already carries rather than
                // rolling a new one.
                if (item is SO_ItemEquip)
                    ((SO_ItemEquip)item).useRandomQuality = false;
            } catch (System.Exception e) {
                Debug.LogError(e);
            }
        }

        Value = value;
        // Must be set before DefInit so the freshly loaded item is not copied again there.
        wasLoaded = true;
        DefInit(true);
    }

    /// <summary>
    /// str is the impulse strength passed to RigidUp. With 0, the drop is instead shifted by a
    /// small random offset and gets no real impulse.
    /// </summary>
    public void Init(float str = 0f)
    {
        inited = false;
        if (!GM)
            DefInit();

        if(item)
        {

            // Pricey items cannot become recipes on shallow dungeon levels. For example, level 2
            // outside a boss arena with PriceNormal 700 fails the first test, and CanBeRecipe
            // becomes false. The level-5 and level-10 tests apply in boss arenas too.
            if ((!GM.BossArena && GM.curDungLvl < 3 && item.PriceNormal > 600) ||
               (GM.curDungLvl < 5 && item.PriceNormal > 1000 ) ||
               (GM.curDungLvl < 10 && item.PriceNormal > 1400))
            {
                CanBeRecipe = false;
            }
            else if (Random.value < 0.95f && GM.BossArena &&
                     ((GM.curBossLvl < 3 && item.PriceNormal > 1000) ||
                      (GM.curBossLvl < 5 && item.PriceNormal > 1400) ||
                      (GM.curBossLvl < 10 && item.PriceNormal > 2000)))
            {
                CanBeRecipe = false;
            }
            else
            {
                CanBeRecipe = item.CanBeRecipe;
            }
            
        }


        if (effect == DropEffect.ITEM_EQUIP || effect == DropEffect.ITEM_TRASH)
        {
            // The base recipe chance is 8.5 %. PriceNormal below 450 lowers the roll by 0.025,
            // giving about 11 %. Above 800 it raises the roll by 0.02, giving about 6.5 %.
            float chance = Random.value;

            if(item.PriceNormal < 450)
                chance -= 0.025f;
            else if (item.PriceNormal > 800)
                chance += 0.02f;

            // Trash that is not an artifact is never offered as a recipe.
            if (item is SO_ItemTrash && !((SO_ItemTrash)item).Artifact) {
                 CanBeRecipe = false;
            }

            // A recipe also needs the following: a drop that is not the player's own, no unlock
            // flag stored under the item name yet, more than 380 s of Time.time since the last
            // recipe, and the matching building. That means bld_arts above 2 for trash, or
            // bld_blacksmith above 0 for equipment.
            if (chance < 0.085f && !isPlayerDrop && CanBeRecipe && item.CanBeRecipe 
                && FileBasedPrefs.GetInt(item.Name, 0) == 0
                && Time.time - FileBasedPrefs.GetFloat("lastRecipeTime", 0)  > 380
                && ((effect == DropEffect.ITEM_TRASH && FileBasedPrefs.GetInt("bld_arts", 0) > 2)
                    || (effect == DropEffect.ITEM_EQUIP && FileBasedPrefs.GetInt("bld_blacksmith", 0) > 0)))
            {
                SetAsRecipe();
            }
            else
            {
                // Without a recipe, monster-dropped equipment that allows it rolls a random
                // quality. The call is dispatched per concrete type.
                if (!isPlayerDrop && item is SO_ItemEquip && ((SO_ItemEquip)item).canBeRare)
                {
                    if( item is SO_ItemWeapon)
                        SO_ItemEquip.RandomQuality((SO_ItemWeapon)item);
                    else  if( item is SO_ItemHead)
                        SO_ItemEquip.RandomQuality((SO_ItemHead)item);
                    else  if( item is SO_ItemBody)
                        SO_ItemEquip.RandomQuality((SO_ItemBody)item);
                    else  if( item is SO_ItemShield)
                        SO_ItemEquip.RandomQuality((SO_ItemShield) item);
                }

                GetComponentInChildren<SpriteRenderer>().sprite = item.Icon;
            }

        }

        else if(effect == DropEffect.ITEM_USABLE)
        {
            // Usable items use a flat 8 % chance and a 330 s cooldown, with no building
            // requirement.
            if (Random.value < 0.08f && !isPlayerDrop && CanBeRecipe && item.CanBeRecipe
                && FileBasedPrefs.GetInt(item.Name, 0) == 0
                && Time.time - FileBasedPrefs.GetFloat("lastRecipeTime", 0)  > 330)
            {
                SetAsRecipe();
            }
            else
                GetComponentInChildren<SpriteRenderer>().sprite = item.Icon;
        }

        
        

        // The random offset is at most 0.5 on each axis. It is applied only when no obstacle lies
        // within 1 unit in that direction, so drops are not pushed into walls.
        Vector3 pushDir = new Vector3( Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));
        if (str == 0.0f && Physics2D.Raycast(transform.position, pushDir, 1.0f, obstacels) == false) {
            transform.position += pushDir;
        }

        Vector2 rotateDir = new Vector2(Random.Range(-0.8f, 0.8f), Random.Range(-0.8f, 0.8f));
        // With str 0 the scaled direction is zero, so the impulse adds nothing.
        RigidUp(rotateDir, str);


        anim.clip = anim.GetClip("drop_jump");
        anim.wrapMode = WrapMode.Once;
        anim.Play();
        inited = true;
        // Stop runs 0.3 s later to freeze the drop once the jump has played.
        Invoke("Stop", 0.3f);

        if (SFXController.Instance)
            SFXController.Instance.PlaySFX(SFX_OnDrop, transform.position, 0.3f, 0.5f);
    }

    /// <summary>
    /// Guarded by recipeWasCreated, so repeated calls do nothing. The drop's child 0 is used as the
    /// icon, and its first child's great-grandchild shows the item icon over the recipe background.
    /// </summary>
    public void SetAsRecipe()
    {
        if(!recipeWasCreated)
        {
            Transform icon = transform.GetChild(0);

            icon.localPosition = Vector2.zero;
            // The normal item icon is hidden by clearing both the sprite and the colour.
            icon.GetComponent<SpriteRenderer>().sprite = null;
            icon.GetComponent<SpriteRenderer>().color = Color.clear;

            if(recipeBgInstance == null)
            {
                recipeBgInstance = Instantiate(RecipeBackground, transform.position, transform.rotation);
                recipeBgInstance.transform.SetParent(GetComponentInChildren<SpriteRenderer>().transform);
            }
            

            

            icon.GetChild(0).localPosition = Vector2.zero;
            icon.GetChild(0).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = item.Icon;

            recipe = true;

            // Only the owner of an attached network entity writes isRecipe into the replicated
            // state.
            if (BoltNetwork.IsConnected && this.BoltEntity.entity.IsAttached && GetComponent<DropPhotonController>().entity.IsOwner) {
                GetComponent<DropPhotonController>().state.isRecipe = true;
            }

            // This timestamp feeds the 380 s and 330 s cooldowns checked in Init.
            FileBasedPrefs.SetFloat("lastRecipeTime", Time.time);
            recipeWasCreated = true;
        }
    }

    /// <summary>
    /// dir is not normalised, so the impulse strength is its length times str. The blocking raycast
    /// still has length 1 regardless of dir's length.
    /// </summary>
    public void RigidUp(Vector2 dir, float str)
    {
        if(rigid && !Physics2D.Raycast(transform.position, dir, 1, obstacels))
        {
            dir *= str;
            rigid.AddForce(dir, ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// Pickup is blocked immediately. Online, removal goes through the network controller. Offline,
    /// the object is only deactivated, and OnEnable makes it collectable again when reused.
    /// </summary>
    public void DisableMe()
    {
        canGet = false;

        if (BoltNetwork.IsConnected && this.BoltEntity?.entity)
        {
            CustomPhotonNetwork.DisableReaction(this.BoltEntity.entity);
            GetComponent<DropPhotonController>().OnGetItem();
        }
        else
            gameObject.SetActive(false);
    }

    /// <summary>
    /// The gold popup is shown locally in screen space and also sent as a network event at the
    /// world position.
    /// </summary>
    public void GetGoldEvent(int value) {
        GM.AddMoney(value);
        Popup.CreatePopupText((Vector2)Camera.main.WorldToScreenPoint(transform.position), "+" + value, Color.white, 1f);
        GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, "+" + value, "", Color.white);
    }

    /// <summary>
    /// Each crystal also increments the persistent crystallsCounter in FileBasedPrefs.
    /// </summary>
    public void GetGemEvenet() {
        GM.AddCrystall();
        GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, LanguageManager.Instance.GetTextValue("crystal"), "", new Color(0.1f, 1, 0.2f, 1));
        FileBasedPrefs.SetInt("crystallsCounter", FileBasedPrefs.GetInt("crystallsCounter", 0) + 1);
        Popup.CreatePopupText((Vector2)Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("crystal"), new Color(0.1f, 1, 0.2f, 1), 1f);
    }

    /// <summary>
    /// ADD_HP and ADD_ST texts are shown as given, in green and cyan. Any other effect treats text
    /// as a LanguageManager key and shows its translation in white.
    /// </summary>
    public void ShowPopup(string text, DropEffect effect) {
        Color color;

        switch (effect)
        {
            case DropEffect.ADD_HP:
                color = Color.green;
                GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, text, "", color);
                break;

            case DropEffect.ADD_ST:
                color = Color.cyan;
                GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, text, "", color);
                break;

            default:
                color = Color.white;
                text = LanguageManager.Instance.GetTextValue(text);
                GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position, text, "", color);
                break;
        }

        Popup.CreatePopupText((Vector2)Camera.main.WorldToScreenPoint(transform.position), text, color, 1f);
    }

    /// <summary>
    /// Unlocks an equipment recipe once: the stored flag under itemName turns 0 into 1. The message
    /// uses titleEn when the "lang" pref is 0, and titleRu otherwise. Without titles it falls back
    /// to the "item_" localisation key. she picks between the two Russian wordings.
    /// </summary>
    public void GetRecipe(string itemName, string titleEn, string titleRu, int characterClass, EquipmentSlots slot, bool she)
    {
        if (FileBasedPrefs.GetInt(itemName, 0) == 0)
        {
            if (!string.IsNullOrEmpty(titleEn)) {
                GM.ShowMessage((FileBasedPrefs.GetInt("lang", 0) == 0 ? titleEn : titleRu) + "\n" + (FileBasedPrefs.GetInt("lang", 0) == 0 ? "is available in store" : (she ? "доступна в магазине" : "доступен в магазине")));
            }
            else
                GM.ShowMessage(LanguageManager.Instance.GetTextValue("item_" + itemName) + "\n" + (FileBasedPrefs.GetInt("lang", 0) == 0 ? "is available in store" : (she ? "доступна в магазине" : "доступен в магазине")));
            // Sets the store's "new" marker for the slot. Weapon and shield markers are keyed by
            // character class, and any slot other than head, body or weapon sets the shield
            // marker.
            if (slot == EquipmentSlots.Head)
            {
                FileBasedPrefs.SetInt("NewHead", 1);
            }
            else if (slot == EquipmentSlots.Body)
            {
                FileBasedPrefs.SetInt("NewBody", 1);
            }
            else if (slot == EquipmentSlots.Weapon)
            {
                FileBasedPrefs.SetInt("NewWeapon" + characterClass, 1);
            }
            else
            {
                FileBasedPrefs.SetInt("NewShield" + characterClass, 1);
            }
            FileBasedPrefs.SetInt(itemName, 1);
        }
    }

    /// <summary>
    /// The trash variant quotes the title and falls back to the "trash_" localisation key. It sets
    /// no "new" marker.
    /// </summary>
    public void GetRecipe(string itemName, string titleEn, string titleRu)
    {
        if (FileBasedPrefs.GetInt(itemName, 0) == 0)
        {
            if (!string.IsNullOrEmpty(titleEn)) {
                GM.ShowMessage("\"" + (FileBasedPrefs.GetInt("lang", 0) == 0 ? titleEn : titleRu) + "\"\n" + (FileBasedPrefs.GetInt("lang", 0) == 0 ? "is available in store" : "доступно в магазине"));
            }
            else
                GM.ShowMessage("\"" + LanguageManager.Instance.GetTextValue("trash_" + itemName) + "\"\n" + (FileBasedPrefs.GetInt("lang", 0) == 0 ? "is available in store" : "доступно в магазине"));
            FileBasedPrefs.SetInt(itemName, 1);
        }
    }

    /// <summary>
    /// The usable variant also marks NewUsable so that the store can flag new usable items.
    /// </summary>
    public void GetRecipeUsable(string itemName, string titleEn, string titleRu)
    {
        if (FileBasedPrefs.GetInt(itemName, 0) == 0)
        {
            if (!string.IsNullOrEmpty(titleEn)) {
                GM.ShowMessage((FileBasedPrefs.GetInt("lang", 0) == 0 ? titleEn : titleRu) + "\n" + (FileBasedPrefs.GetInt("lang", 0) == 0 ? "available in store" : "доступно в магазине"));
            }
            else
                GM.ShowMessage(LanguageManager.Instance.GetTextValue("trash_" + itemName) + "\n" + (FileBasedPrefs.GetInt("lang", 0) == 0 ? "available in store" : "доступно в магазине"));
            FileBasedPrefs.SetInt("NewUsable", 1);
            FileBasedPrefs.SetInt(itemName, 1);
        }
    }
    #region Datachanging

    /// <summary>
    /// Blocks pickup for 0.5 s online or 0.05 s offline. Afterwards, an active drop that was
    /// neither initialised nor loaded from the network is destroyed.
    /// </summary>
    public IEnumerator NotActive()
    {
        canGet = false;

        if (BoltNetwork.IsConnected)
            yield return new WaitForSeconds(0.5f);
        else
            yield return new WaitForSeconds(0.05f);

        canGet = true;

        if (gameObject.activeInHierarchy && !inited && !wasLoaded)
            Destroy(gameObject);
    }

    /// <summary>
    /// Makes Stop run its body only once. The coin auto-collect path returns before setting it.
    /// </summary>
    bool stoped;
    public void Stop()
    {
        if (stoped) {
            return;
        }

        if (rigid)
            rigid.constraints = RigidbodyConstraints2D.None;

        // When the local player's GetGoldNow is set, coins are collected the moment they land
        // instead of resting on the ground.
        if (effect == DropEffect.ADD_GOLD && !CoinsIgnoreDeepStone && GM.Player_Mine().GetGoldNow)
        {
            if (SFXController.Instance)
                SFXController.Instance.PlaySFX(SFX_OnGet, transform.position);

            if (isActiveLoot)
                GM.activeLoot--;

            GetGoldEvent(Value + GM.Player_Mine().coinsPrice);
            DisableMe();
            return;
        }
        else if (rigid && rigid.constraints != RigidbodyConstraints2D.FreezeAll) {
            rigid.constraints = RigidbodyConstraints2D.FreezeAll;
            rigid.mass = Random.Range(30, 100);

            canGet = true;
            // At most about 36 drops play the looping idle animation. Beyond 35 active loot, or on
            // a 40 % roll, the animation is simply stopped.
            if (GM.activeLoot > 35 || Random.value < 0.4f)
                anim.Stop();
            else {
                GM.activeLoot++;
                isActiveLoot = true;
                anim.clip = anim.GetClip("drop_idle");
                anim.wrapMode = WrapMode.Loop;
                anim.Play();
            }

            // Destroy takes effect after the current frame, so the coin branch below can still
            // disable the body's simulation.
            Destroy(rigid);
        }

        if(effect == DropEffect.ADD_GOLD && !CoinsIgnoreDeepStone) {
            rigid.simulated = false;
            GetComponent<CircleCollider2D>().enabled = false;

            // Landed coins are registered with GameManager. Every coin pickup in
            // OnTriggerEnter2D_Function removes them again.
            GameManager.Instance.dropCoins.Add(transform);
        }

        stoped = true;
    }
    #endregion

    /// <summary>
    /// When auto-pickup is on and the player walks off a collectable drop, it is handed to
    /// GM.UO_DisableObject. If pickup was blocked, it is re-armed for the next contact.
    /// </summary>
    public void OnTriggerExit2D_Function(Collider2D coll)
    {
        if (coll.CompareTag("Player") && SettingsManager.Instance.main_autoGetDrop && GM)
        {
            if (canGet)
                GM.UO_DisableObject(this);
            else
                canGet = true;
        }
    }

    /// <summary>
    /// Handles contact with the player or an ItemsColllect object. A drop with an unattached
    /// network entity is ignored.
    /// </summary>
    public void OnTriggerEnter2D_Function(Collider2D coll) {

        if (BoltNetwork.IsConnected && this.BoltEntity && !this.BoltEntity.entity.IsAttached)
            return;

        if (coll.CompareTag("Player") && canGet && GM && GM.Player_Mine()) {
            // Online, dead players cannot pick up items, and cannot pick up anything at all in a
            // static location.
            if (BoltNetwork.IsConnected && !coll.GetComponent<Creature>().alive) {
                if (item != null || LobbyManager.CheckStaticLocation())
                    return;
            }
            Character character = coll.GetComponent<Character>();
            if (BoltNetwork.IsConnected) {
                // Only the client that owns an attached character with GameState 0 applies the
                // pickup. This keeps one application per drop.
                if (!character.GetComponent<CharacterPhotonController>().entity.IsAttached || character.GetComponent<CharacterPhotonController>().state.GameState != 0 || !character.GetComponent<CharacterPhotonController>().entity.IsOwner)
                        return;
            }

            // Set by each effect that consumes the drop. Removal and the activeLoot decrement
            // happen once at the end.
            bool dieNow = false;

            switch (effect) {
                case DropEffect.ADD_GOLD:
                    {
                        dieNow = true;

                        if (SFXController.Instance)
                            SFXController.Instance.PlaySFX(SFX_OnGet, transform.position);

                        GetGoldEvent(Value + GM.Player_Mine().coinsPrice);

                        GM.dropCoins.Remove(this.transform);
                    }
                    break;
                case DropEffect.ADD_CRYSTALL:
                    {

                        dieNow = true;

                        if (SFXController.Instance)
                            SFXController.Instance.PlaySFX(SFX_OnGet, transform.position);

                        GetGemEvenet();
                    }

                    break;
                case DropEffect.ADD_HP:
                    {
                        dieNow = true;

                        if (SFXController.Instance)
                            SFXController.Instance.PlaySFX(SFX_OnGet, transform.position);

                        // Heals half of Value plus the character's sphere modifier. For example,
                        // Value 6 heals 3 plus the modifier. The network event sends 3, clamped to
                        // 1..7.
                        character.HP_cur += Value * 0.5f + character.art_spheresMod_hp;

                        ShowPopup("+" + ((Value * 0.5f) + character.art_spheresMod_hp).ToString() + "HP", effect);

                        if (BoltNetwork.IsConnected)
                            GlobalEventListener_Dungeon.SendEvent_GetHP(Mathf.Clamp((int)(Value * 0.5f), 1, 7));


                        break;
                    }

                case DropEffect.ADD_ST:
                    {
                        dieNow = true;

                        if (SFXController.Instance)
                            SFXController.Instance.PlaySFX(SFX_OnGet, transform.position);

                        // Stamina adds the full Value plus the modifier. The network event sends
                        // Value clamped to 1..7.
                        character.ST_cur += Value + character.art_spheresMod_mp;

                        ShowPopup("+" + ((Value * 0.5f) + character.art_spheresMod_mp).ToString() + "MP", effect);

                        if (BoltNetwork.IsConnected)
                            GlobalEventListener_Dungeon.SendEvent_GetMP(Mathf.Clamp(Value, 1, 7));

                        break;
                    }
                case DropEffect.ADD_XP:
                    {

                        dieNow = true;

                        if (SFXController.Instance)
                            SFXController.Instance.PlaySFX(SFX_OnGet, transform.position);

                        // Grants 1 % of xp_max, clamped to 1..50. For example, xp_max 3000 gives
                        // 30 XP.
                        character.AddXP( Mathf.Clamp((int)(character.xp_max*0.01f), 1, 50) );


                        break;
                    }

                case DropEffect.ITEM_EQUIP: case DropEffect.ITEM_USABLE: case DropEffect.ITEM_TRASH:
                    {
                        // A recipe drop unlocks the store entry through the matching GetRecipe
                        // variant and is always consumed. Items that are neither shield nor weapon
                        // pass the WARRIOR class.
                        if (recipe)
                        {
                            if (effect == DropEffect.ITEM_EQUIP)
                                GetRecipe(
                                    item.Name, 
                                    item.TitleEN, 
                                    item.TitleRU, 
                                    (int)(item is SO_ItemShield ? ((SO_ItemShield)item).characterClass : (item is SO_ItemWeapon ? ((SO_ItemWeapon)item).characterClass : CharacterClasses.WARRIOR)), 
                                    ((SO_ItemEquip)item).EquipSlot, 
                                    SO_ItemEquip.Genders.She.Equals(((SO_ItemEquip)item).gender));

                            else if (effect == DropEffect.ITEM_TRASH)
                                GetRecipe(item.Name, item.TitleEN, item.TitleRU);


                            else if (effect == DropEffect.ITEM_USABLE)
                                GetRecipeUsable(item.Name, item.TitleEN, item.TitleRU);

                            dieNow = true;
                            break;
                        }

                        

                        // Items matching the player's auto-destroy filters still count for
                        // FIND_ITEM quests, then are turned into gold. Equipment gives 10–30 % of
                        // a fifth of Price, using integer division first: Price 500 gives 10..30
                        // gold. Other items give 10–30 % of Price.
                        if (CheckIfAutodestroy(item, character)) {
                            if (!isPlayerDrop)
                                GM.QM.SendCondition(QuestTypes.FIND_ITEM, item.Name, 0);

                            int gold = 0;

                            if (item is SO_ItemEquip)
                                gold = (int)Random.Range(item.Price / 5 * 0.1f, item.Price / 5 * 0.3f);
                            else
                                gold = (int)Random.Range(item.Price * 0.1f, item.Price * 0.3f);

                            GetGoldEvent(gold);

                            dieNow = true;

                            if (isActiveLoot)
                                GM.activeLoot -= 1;

                            SFXController.Instance.PlaySFX(SFX_OnDestroy, this.gameObject.transform.position);
                        }



                        else if (character.inventory.Count < ((int)character.invSize + character.inv_mod))
                        {


                            if (item != null)
                            {
                                bool wasUsed = false;

                                // With auto-pickup on, the item is taken at once. A usable item
                                // first tries to stack onto an existing copy, and otherwise it is
                                // added as a new entry. With auto-pickup off, GM.UO_GetItem gets
                                // the drop unless it was stacked.
                                if (SettingsManager.Instance.main_autoGetDrop.isOn)
                                {
                                    dieNow = true;

                                    if (!isPlayerDrop)
                                        GM.QM.SendCondition(QuestTypes.FIND_ITEM, item.Name, 0);

                                    if (effect == DropEffect.ITEM_USABLE && character.InventoryContainsItem(item)) {
                                        // dieNow is passed as the first flag and is reset to false
                                        // when no stack took the item. The !wasUsed branch sets it
                                        // back to true after AddItem.
                                        InventoryAddUsable(character, ref dieNow, ref wasUsed);
                                    }

                                    if (!wasUsed) {
                                        if (SFX_OnGet == null || SFX_OnGet.Length == 0) {
                                            character.AddItem(item);
                                        }
                                        else if (SFX_OnGet.Length == 1) {
                                            character.AddItem(item, SFX_OnGet[0]);
                                        }
                                        else {
                                            character.AddItem(item, SFX_OnGet[Random.Range(0, SFX_OnGet.Length)]);
                                        }
                                        dieNow = true;
                                    }
                                }
                                else
                                {
                                    if (effect == DropEffect.ITEM_USABLE && character.InventoryContainsItem(item)) {
                                        InventoryAddUsable(character, ref dieNow, ref wasUsed);
                                    }

                                    if(!wasUsed)
                                        GM.UO_GetItem(this);
                                }

                            }

                        }
                        else
                        {
                            // With a full inventory only stacking can still consume a usable item.
                            // Otherwise the drop stays in the world, free to move but not rotate,
                            // and the method returns before DisableMe runs.
                            if (effect == DropEffect.ITEM_USABLE && character.InventoryContainsItem(item))
                            {
                                bool wasUsed = false;

                                if (item is SO_ItemUsable && character.inventory.Count > 0) {
                                    InventoryAddUsable(character, ref dieNow, ref wasUsed);
                                }

                                if (!wasUsed) {
                                    if (rigid)
                                    {
                                        rigid.constraints = RigidbodyConstraints2D.None;
                                        rigid.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezeRotation;
                                    }
                                    if (!SettingsManager.Instance.main_autoGetDrop.isOn)
                                        GM.UO_GetItem(this);
                                    return;
                                }
                            }
                            else
                            {
                                if (!SettingsManager.Instance.main_autoGetDrop.isOn)
                                    GM.UO_GetItem(this);
                                if (rigid)
                                {
                                    rigid.constraints = RigidbodyConstraints2D.None;
                                    rigid.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezeRotation;
                                }
                                return;
                            }
                        }
                    }
                    break;
                case DropEffect.EVENT:
                    {
                        if (SFXController.Instance)
                            SFXController.Instance.PlaySFX(SFX_OnGet, transform.position);
                        // Event items ignore inv_mod. Picking one up stores a flag under its name
                        // in FileBasedPrefs.
                        if (item != null && character.inventory.Count < (int)character.invSize)
                        {
                            dieNow = true;

                            if(!isPlayerDrop)
                                GM.QM.SendCondition(QuestTypes.FIND_ITEM, item.Name, 0);

                            FileBasedPrefs.SetInt(item.Name, 1);
                            character.AddItem(item);
                        }
                    }
                    break;
            }

            // activeLoot is decremented here when isActiveLoot is set. The auto-destroy path above
            // has already decremented it once.
            if (dieNow)
            {
                if (isActiveLoot)
                    GM.activeLoot -= 1;
                DisableMe();
                
            }
        } else if (effect == DropEffect.ADD_GOLD && coll.CompareTag("ItemsColllect")) {
            if (transform && GM && GM.dropCoins != null)
                GM.dropCoins.Remove(this.transform);

            if (SFXController.Instance)
                SFXController.Instance.PlaySFX(SFX_OnGet, transform.position);

            if (GM) { 
                GetGoldEvent(Value + GM.Player_Mine().coinsPrice);
            }

            if (isActiveLoot)
                GM.activeLoot -= 1;
            DisableMe();
        }
    }
    /// <summary>
    /// True only when filters are enabled and the item matches its category filter. An equipment
    /// item matches when a fifth of its price is within the price limit and its quality is at or
    /// below the chosen level. When the "only if worse" toggle is on, it must also be priced no
    /// higher than the item in the same equipped slot.
    /// </summary>
    private bool CheckIfAutodestroy(SO_Item item, Character character) {
        if (SettingsManager.Instance.destr_enableFilters.isOn) {
            if (item is SO_ItemEquip && SettingsManager.Instance.destr_filtEquip.isOn) {
                if (item.Price * 0.2f <= SettingsManager.Instance.destr_equipPrice.value && ((SO_ItemEquip)item).Quality < (Qualities)SettingsManager.Instance.destr_equipQuality.value + 1) {
                    if (!SettingsManager.Instance.destr_filtEquipIfBad.isOn) {
                        return true;
                    }
                    else {
                        if (item is SO_ItemWeapon && character.Weapon != null && character.Weapon.Price >= item.Price)
                            return true;
                        else if (item is SO_ItemBody && character.Body != null && character.Body.Price >= item.Price)
                            return true;
                        else if (item is SO_ItemHead && character.Head != null && character.Head.Price >= item.Price)
                            return true;
                        else if (item is SO_ItemShield && character.Shield != null && character.Shield.Price >= item.Price)
                            return true;
                    }
                }
            }
            else if (item is SO_ItemTrash && SettingsManager.Instance.destr_filtUnused.isOn) {
                // Trash within the price limit matches when it is not an artifact, or when
                // artifacts are included by the setting.
                if (item.Price <= SettingsManager.Instance.destr_unusedPrice.value) {
                    if (!((SO_ItemTrash)item).Artifact || SettingsManager.Instance.destr_unusedArts.isOn) {
                        return true;
                    }
                               
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The first flag marks the drop as consumed and the second marks success. The item is added
    /// through the first non-passive stack with a count below 3 + bld_stacks: with bld_stacks 2,
    /// stacks grow to 5. The method then returns. Every path that does not return ends with both
    /// flags false.
    /// </summary>
    private void InventoryAddUsable(Character character, ref bool wasUsed, ref bool success) {
        foreach (SO_Item inventoryItem in character.inventory) {
            if (inventoryItem is SO_ItemUsable && inventoryItem.Name == item.Name) {
                if (((SO_ItemUsable)inventoryItem).count < 3 + FileBasedPrefs.GetInt("bld_stacks", 0)) {
                    wasUsed = true;

                    success = true;

                    if (!((SO_ItemUsable)item).passive) {
                        if (!isPlayerDrop)
                            GM.QM.SendCondition(QuestTypes.FIND_ITEM, item.Name, 0);

                        if (SFX_OnGet == null || SFX_OnGet.Length == 0) {
                            character.AddItem(item);
                        }
                        else if (SFX_OnGet.Length == 1) {
                            character.AddItem(item, SFX_OnGet[0]);
                        }
                        else {
                            character.AddItem(item, SFX_OnGet[Random.Range(0, SFX_OnGet.Length)]);
                        }
                        return;
                    }
                }
            }
        }
        wasUsed = false;
        success = false;
    }

    /// <summary>
    /// Dispatches on the runtime type to that type's Copy. Usable is checked first, and items of
    /// any other type are returned as passed.
    /// </summary>
    public static SO_Item ItemCopy(SO_Item item) {
        if (item is SO_ItemUsable) {
            item = SO_ItemUsable.Copy((SO_ItemUsable)item);
        }
        else if (item is SO_ItemBody) {
            item = SO_ItemBody.Copy((SO_ItemBody)item);
        }
        else if (item is SO_ItemHead) {
            item = SO_ItemHead.Copy((SO_ItemHead)item);
        }
        else if (item is SO_ItemWeapon) {
            item = SO_ItemWeapon.Copy((SO_ItemWeapon)item);
        }
        else if (item is SO_ItemShield) {
            item = SO_ItemShield.Copy((SO_ItemShield)item);
        }
        else if (item is SO_ItemTrash) {
            item = SO_ItemTrash.Copy((SO_ItemTrash)item);
        }

        return item;
    }
}
