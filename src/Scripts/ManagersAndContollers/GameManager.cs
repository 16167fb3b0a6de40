/*
 * Awake reads the location from the scene name, loads money and settings, and wires the HUD
 * buttons; Start applies the input layout and announces the floor. Each frame it ticks every
 * registered mob AI itself, except those another object ticks, and reads the key actions the
 * current screen state allows. Mobs enter through AddMob and leave through CheckMobsOnFloor, where
 * the last counted one clears the floor. Gold gained waits in moneyMod until SavePrefs folds it
 * into curMoney. The Use button follows whichever of a drop, a usable object or a door is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Scene manager of a playable scene (tag "GameController"): players, mobs of the floor, money and loot,
/// screens and input type, the usable object under the player.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// NONE, GAME and PLAY share the value 0, so any test against NONE also matches the other two
    /// names.
    /// </summary>
    public enum ScreenStates { NONE = 0, GAME = 0, PLAY = 0, INVENTORY = 1, PAUSE = 2, DEATHSCREEN = 3, INPUT_SETTINGS = 4, MAP = 5 }
    /// <summary>
    /// The order matters, because ChangeInputType treats every index from GAMEPAD on as the
    /// gamepad/PC layout.
    /// </summary>
    public enum InputTypes { TOUCHSMART, ARROWS, GAMEPAD, PC }
    public enum PenMessages { bestiary }

    public static GameManager Instance;

    [Header("Location")]
    public Locations location;
    public bool BossArena;
    /// <summary>
    /// Read from PlayerPrefs "curDeep" in Awake, not from FileBasedPrefs as the money is.
    /// </summary>
    public int curDungLvl = 1;
    public int curBossLvl;
    public bool floorWasCleared;
    public bool petsCanTeleport = true;
    public int veterans = 1; // veteran rank of the hero: rolling is open from rank 1
    public WorldGrid WG;

    [Header("Players")]
    public List<Character> playerList = new List<Character>();
    public List<LobbyPlayer> playersInfoList = new List<LobbyPlayer>();
    public Vector2 mouseWorldPosition;
    public bool autoTarget = true;
    /// <summary>
    /// Cached by Player_Mine. A destroyed character compares equal to null, which triggers a new
    /// search.
    /// </summary>
    Character myPlayer;

    [Header("Mobs")]
    public List<AIController> mobsAI = new List<AIController>();
    public List<GameObject> mobsGo = new List<GameObject>();
    public List<GameObject> mobsGoAlt = new List<GameObject>();
    /// <summary>
    /// Counts only the mobs AddMob filed into mobsGo; the floor counts as cleared when this returns
    /// to 0.
    /// </summary>
    public int mobsCount;

    [Header("Money and loot")]
    public int curMoney;
    public int moneyMod; // gold gained since the last SavePrefs
    public int activeLoot;
    public List<Transform> dropCoins = new List<Transform>();
    public List<ItemDrop> allItems = new List<ItemDrop>();
    public bool showGems;
    public GameObject GoldAndGemsPanel;
    public Text GoldText;
    public Text GemsText;

    [Header("Screens")]
    public ScreenStates screenState;
    public InventoryManager Inventory;
    public GameObject PauseScreen;
    public GameObject DeathScreen;
    public ChestContainer Chest;
    public HiringController Hiring;
    public Help HelpBox;
    public GameObject MessagePanel;
    public Text MessageText;
    public GameObject BlackScreen;
    public GameObject InvNewIcon;
    public bool showInvNew;
    public Text FPSText;
    public bool showFPS;

    [Header("Input")]
    public InputTypes inputType;
    public GameObject[] inputGO = new GameObject[4]; // stick, arrows, gamepad/PC UI, minimal gamepad/PC UI
    public GameObject sensChangeTargetButton;
    public Transform Stick;
    /// <summary>
    /// Captured in Awake before Start moves the stick, so a reset returns the stick to where the
    /// scene placed it.
    /// </summary>
    Vector3 stickDefaultPosition;

    [Header("HUD")]
    public PlayerInputManager PIM;
    public QuestManager QM;
    public PetUI_container PetUI;
    public UI_RightTopBar rightBar;
    public Button UseButton;
    public GameObject HealButton;
    public GameObject PortalButton;
    public GameObject DirArrowPrefab;
    UIArrowToTarget dirArrow;

    [Header("Sounds")]
    public AudioClip ShowLevelClearedSound;
    public AudioClip ShowFloorNameSound;
    public AudioClip ShowQuestNameSound;
    public AudioClip UseStairsSFX;

    /// <summary>
    /// Any current door keeps the Use button visible, and UseObject uses it only when there is
    /// neither a drop nor a usable object.
    /// </summary>
    [HideInInspector] public Door doorObj;
    /// <summary>
    /// The usable object set by SetIUO and cleared by CheckIUO, DisableIUO or its own use.
    /// </summary>
    UsableObject curUO;
    /// <summary>
    /// The drop offered through UO_GetItem; UseObject handles it before anything else.
    /// </summary>
    ItemDrop curDrop;
    Coroutine messageCoroutine;

    /// <summary>
    /// ChangeState stops time only while this is false.
    /// </summary>
    public bool isConnected { get { return BoltNetwork.IsConnected; } }

    void Awake()
    {
        // Set on every Awake, so the static points at the most recently woken GameManager.
        Instance = this;
        // References left empty in the inspector are looked up on this object, or in its children
        // with inactive ones included.
        if (!WG) WG = GetComponent<WorldGrid>();
        if (!PIM) PIM = GetComponent<PlayerInputManager>();
        if (!QM) QM = GetComponentInChildren<QuestManager>(true);
        if (!PetUI) PetUI = GetComponentInChildren<PetUI_container>(true);
        if (!rightBar) rightBar = GetComponentInChildren<UI_RightTopBar>(true);

        Locations parsed;
        // When parsing fails, the location set in the inspector stays.
        if (LocationFromScene(SceneManager.GetActiveScene().name, out parsed))
            location = parsed;
        // The |= keeps an arena flag already set in the inspector and adds the four boss locations
        // listed here.
        BossArena |= location == Locations.catacombsBoss || location == Locations.prisonBoss || location == Locations.waterDungBoss || location == Locations.miniBossArena;
        curDungLvl = PlayerPrefs.GetInt("curDeep", 1);
        if (BossArena)
            curBossLvl = FileBasedPrefs.GetInt(location.ToString(), 1);

        curMoney = FileBasedPrefs.GetInt("money", 0);
        autoTarget = PlayerPrefs.GetInt("autoTarget", 1) == 1;
        showFPS = PlayerPrefs.GetInt("fps", 0) == 1;
        // Stored as the enum's index; when nothing is stored, the PC layout is used.
        inputType = (InputTypes)PlayerPrefs.GetInt("input", (int)InputTypes.PC);
        if (Stick) stickDefaultPosition = Stick.localPosition;

        // These listeners are added in code, once per Awake.
        if (UseButton) UseButton.onClick.AddListener(UseObject);
        if (HealButton && HealButton.GetComponent<Button>()) HealButton.GetComponent<Button>().onClick.AddListener(HealMe);
        if (PortalButton && PortalButton.GetComponent<Button>()) PortalButton.GetComponent<Button>().onClick.AddListener(UsePortal);
    }

    void Start()
    {
        // The layout goes first, then the saved stick position is applied over the default
        // captured in Awake.
        ChangeInputType((int)inputType);
        LoadStickSettings();
        // the settings under this canvas woke with the scene (the floor's scripts read SettingsManager.Instance); shut until the pause screen opens it
        if (SettingsManager.Instance && SettingsManager.Instance.transform.IsChildOf(transform))
            SettingsManager.Instance.ShowSettings(false);
        RefreshUseButton();
        Locations parsed;
        if (LocationFromScene(SceneManager.GetActiveScene().name, out parsed) && location != Locations.tutorial)
            ShowMessage(LanguageManager.Instance.GetTextValue("locations_" + location) + (BossArena || location >= Locations._shop ? "" : "\n" + curDungLvl), ShowFloorNameSound);
    }

    static bool LocationFromScene(string scene, out Locations loc)
    {
        // loc starts as tutorial, which is also the result for any scene whose name contains
        // "tutorial".
        loc = Locations.tutorial;
        if (string.IsNullOrEmpty(scene)) return false;
        if (scene.Contains("tutorial")) return true;
        if (scene.StartsWith("_miniBoss")) { loc = Locations.miniBossArena; return true; }
        // A leading "floor_" is stripped; otherwise trailing digits are trimmed, so "prisonBoss2"
        // parses as prisonBoss. TryParse is case-sensitive and also accepts numbers, which the
        // IsDefined test limits to declared values.
        string name = scene.StartsWith("floor_") ? scene.Substring(6) : scene.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
        return Enum.TryParse(name, out loc) && Enum.IsDefined(typeof(Locations), loc);
    }

    #region Frame
    void Update()
    {
        // Rebuilt on every call: once here and once in FixedUpdate.
        HashSet<GameObject> ticked = TickedElsewhere();
        // The loop walks backwards, so RemoveAt doesn't shift entries not yet visited. The Count
        // check covers a list that lost more than one entry during earlier ticks.
        for (int i = mobsAI.Count - 1; i >= 0; i--)
        {
            AIController ai = i < mobsAI.Count ? mobsAI[i] : null;
            // Destroyed AIs compare equal to null and are removed here; FixedUpdate only skips
            // them.
            if (ai == null) { if (i < mobsAI.Count) mobsAI.RemoveAt(i); continue; }
            if (!ai.gameObject.activeInHierarchy || ticked.Contains(ai.gameObject)) continue;
            // The creature ticks before its AI.
            if (ai._creature) ai._creature.UpdateTick();
            ai.UpdateTick();
        }

        if (InvNewIcon && InvNewIcon.activeSelf != showInvNew) InvNewIcon.SetActive(showInvNew);
        if (FPSText)
        {
            FPSText.gameObject.SetActive(showFPS);
            // An unscaled frame of 0.02 s, for example, shows "50 FPS".
            if (showFPS && Time.unscaledDeltaTime > 0) FPSText.text = Mathf.RoundToInt(1f / Time.unscaledDeltaTime) + " FPS";
        }

        // Keys are ignored until KeyBinding exists and this client has a player of its own.
        if (!KeyBinding.Instance || Player_Mine() == null) return;
        PlayerActions act = KeyBinding.Instance.playerActions;
        bool dialogue = DialogueSystem.Instance && DialogueSystem.Instance.show;
        // Only the play state opens screens. An open inventory or pause screen closes on its own
        // key, and every other state reads no keys here.
        if (screenState == ScreenStates.NONE)
        {
            if (dialogue) return;
            // At most one action per frame, in this order: inventory, then pause, then use.
            // Inventory and use need a living player, and an open dialogue blocks all three.
            if (act.Inventory.WasPressed && Player_Mine().alive) ShowInventory(true);
            else if (act.Pause.WasPressed) ShowPauseMenu(true);
            else if (act.Confirm.WasPressed && Player_Mine().alive) UseObject();
        }
        else if (screenState == ScreenStates.INVENTORY && act.Inventory.WasPressed)
            ShowInventory(false);
        else if (screenState == ScreenStates.PAUSE && act.Pause.WasPressed)
            ShowPauseMenu(false);
    }

    void FixedUpdate()
    {
        HashSet<GameObject> ticked = TickedElsewhere();
        for (int i = mobsAI.Count - 1; i >= 0; i--)
        {
            AIController ai = i < mobsAI.Count ? mobsAI[i] : null;
            // Nulls are skipped here, not removed; Update does the removal.
            if (ai == null || !ai.gameObject.activeInHierarchy || ticked.Contains(ai.gameObject)) continue;
            ai.FixedUpdateTick();
        }
    }

    // pets and summons are ticked by their owner, NPCs by themselves, spawned minions by the mob that spawned them
    HashSet<GameObject> TickedElsewhere()
    {
        HashSet<GameObject> set = new HashSet<GameObject>();
        // NameToLayer returns -1 when the project has no "Pets" layer, and the layer test below
        // then matches nothing.
        int pets = LayerMask.NameToLayer("Pets");
        foreach (AIController ai in mobsAI)
        {
            if (ai == null) continue;
            if ((ai.gameObject.layer == pets && pets >= 0) || ai._creature is NPC) set.Add(ai.gameObject);
            // Anything in a mob's spawnList is left to that mob, even if it is registered here
            // too.
            foreach (GameObject g in ai.spawnList)
                if (g) set.Add(g);
        }
        return set;
    }
    #endregion

    #region Players
    static bool IsMine(Character c)
    {
        // Offline, every character counts as this client's; online, only the one whose Bolt entity
        // this client owns does.
        return c != null && (!BoltNetwork.IsConnected || (c.BoltEntityCharacter && c.BoltEntityCharacter.entity.IsOwner));
    }

    public Character Player_Mine(bool search = false)
    {
        // The cache is filled from playerList in list order. With search set, scene characters
        // carrying a PlayerController are also tried, and Player_Add then sets the cache.
        if (myPlayer == null)
        {
            myPlayer = null;
            foreach (Character c in playerList)
                if (IsMine(c)) { myPlayer = c; break; }
            if (myPlayer == null && search)
            {
                foreach (Character c in FindObjectsOfType<Character>())
                    if (c.GetComponent<PlayerController>() && IsMine(c)) { Player_Add(c); break; }
            }
        }
        return myPlayer;
    }

    public Character Player_Server()
    {
        // Offline and on the host, the server's player is this client's own.
        if (!BoltNetwork.IsConnected || BoltNetwork.IsServer) return Player_Mine(true);
        Players_Normalize();
        // On a client, the first player not owned here stands for the host; when there is no such
        // player, the client's own player is returned.
        foreach (Character c in playerList)
            if (!IsMine(c)) return c;
        return Player_Mine(true);
    }

    public void RegisterPlayer(GameObject player)
    {
        Character c = player.GetComponent<Character>();
        // Added before the comparison below, so the cache can already point at this character.
        Player_Add(c);
        CheckPetsUiRightButton();
        if (Inventory && c == myPlayer) Inventory.UpdateStats();
    }

    public void Player_Add(Character c)
    {
        if (c == null) return;
        // A character already listed is not added again, and the first owned character becomes the
        // cached one.
        if (!playerList.Contains(c)) playerList.Add(c);
        if (myPlayer == null && IsMine(c)) myPlayer = c;
    }

    public void Players_Normalize()
    {
        // Destroyed players are dropped first; then scene characters with a PlayerController that
        // aren't listed yet are added.
        playerList.RemoveAll(p => p == null);
        foreach (Character c in FindObjectsOfType<Character>())
            if (c.GetComponent<PlayerController>() && !playerList.Contains(c))
                Player_Add(c);
    }

    public List<Character> Players_Other()
    {
        Character mine = Player_Mine();
        return playerList.FindAll(p => p != null && p != mine);
    }

    public List<Character> Players_Alived()
    {
        return playerList.FindAll(p => p != null && p.alive);
    }

    public List<Character> Players_Died()
    {
        return playerList.FindAll(p => p != null && !p.alive);
    }

    public Character Player_Nearest(Vector3 position)
    {
        Character best = null;
        float dist = float.MaxValue;
        foreach (Character c in playerList)
        {
            if (c == null || !c.alive) continue;
            // Squared distances rank the same way as distances, without a square root. Dead
            // players are skipped, and null is returned when no player is alive.
            float d = (c.transform.position - position).sqrMagnitude;
            if (d < dist) { dist = d; best = c; }
        }
        return best;
    }

    public bool InBattle(Character c)
    {
        // True while any living registered mob targets this character's transform.
        foreach (AIController ai in mobsAI)
            if (ai != null && ai._target == c.transform && ai._creature && ai._creature.alive)
                return true;
        return false;
    }

    public static string charClass(int index)
    {
        string[] keys = { "WARRIOR", "ARCHER", "WIZARD", "HUNTER", "BERSERKER", "NECROMANCER" };
        // Out-of-range indices clamp to the ends, so -1 gives WARRIOR's text and 7 gives
        // NECROMANCER's; a null translation falls back to the key itself.
        string key = keys[Mathf.Clamp(index, 0, keys.Length - 1)];
        return LanguageManager.Instance.GetTextValue(key) ?? key;
    }

    public void HealMe()
    {
        Character c = Player_Mine();
        // Fills HP to the maximum and hides the button, which FloorCleared shows once per floor.
        if (c) c.HP_cur = c.HP_max;
        if (HealButton) HealButton.SetActive(false);
    }

    public void HealMe(int value)
    {
        Character c = Player_Mine();
        // Capped at the maximum, so 80 of 100 plus 30 gives 100; a dead player is not healed.
        if (c && c.alive) c.HP_cur = Mathf.Min(c.HP_cur + value, c.HP_max);
    }

    public void HealMeMana(int value)
    {
        Character c = Player_Mine();
        // The same cap, applied to ST_cur against ST_max.
        if (c && c.alive) c.ST_cur = Mathf.Min(c.ST_cur + value, c.ST_max);
    }

    public void UsePortal()
    {
        GameObject stairs = GameObject.FindGameObjectWithTag("Stairs");
        // Moves this client's player to 0.6 units below the object tagged "Stairs", then hides the
        // button FloorCleared showed.
        if (stairs && Player_Mine()) Player_Mine().transform.position = stairs.transform.position + Vector3.down * 0.6f;
        if (PortalButton) PortalButton.SetActive(false);
    }

    public void ReloadDungeon()
    {
        ChangeState(ScreenStates.DEATHSCREEN);
        StartCoroutine(ReloadAfterDeath());
    }

    IEnumerator ReloadAfterDeath()
    {
        // Waits in real time, so the delay holds at any timeScale.
        yield return new WaitForSecondsRealtime(3f);
        // Money is saved before the scene reloads, so the gold from this run is kept.
        SavePrefs();
        if (Player_Mine()) Destroy(Player_Mine().gameObject); // the dead body stays behind: the dungeon makes a new one
        // Reloads the active scene.
        Fading.LoadScene(SceneManager.GetActiveScene().name, false, true, false);
    }
    #endregion

    #region Mobs
    public void AddMob(AIController ai, bool check = true)
    {
        // Each AI is registered only once; later calls for it are ignored.
        if (ai == null || mobsAI.Contains(ai)) return;
        mobsAI.Add(ai);
        Mob mob = ai.GetComponent<Mob>();
        // Only a Mob with check set and without uncheckInGM counts toward clearing the floor; all
        // others go to mobsGoAlt.
        if (check && mob && !mob.uncheckInGM)
        {
            if (!mobsGo.Contains(ai.gameObject)) mobsGo.Add(ai.gameObject);
            mobsCount++;
        }
        else if (!mobsGoAlt.Contains(ai.gameObject))
            mobsGoAlt.Add(ai.gameObject);
    }

    // a mob left the floor (died or escaped by the stairs); the last counted one clears the floor
    public void CheckMobsOnFloor(GameObject mob, bool check, bool escaped = false)
    {
        AIController ai = mob ? mob.GetComponent<AIController>() : null;
        if (ai) mobsAI.Remove(ai);
        mobsAI.RemoveAll(a => a == null);
        // Only a mob found in mobsGo lowers the count, so a second report of the same mob, or a
        // report of one from mobsGoAlt, changes nothing. The count never drops below 0.
        bool counted = mobsGo.Remove(mob);
        mobsGoAlt.Remove(mob);
        mobsGo.RemoveAll(g => g == null);
        if (check && counted)
            mobsCount = Mathf.Max(0, mobsCount - 1);
        // An escaped mob reports nothing. A killed one always goes to analytics, and to the quests
        // only when QM has QL and the mob belongs to neither the Player nor the Pet faction.
        Mob killed = mob && !escaped ? mob.GetComponent<Mob>() : null;
        if (killed) AnalyticsManager.OnKillingMob(killed);
        if (killed && QM && QM.QL && killed.faction != c.Factions.Player && killed.faction != c.Factions.Pet)
        {
            QM.SendCondition(QuestTypes.KILLING_MONSTERS, killed.creatureID);
            QM.SendCondition(QuestTypes.KILLING_MONSTERS_CLASS, killed.mobClass.ToString());
        }
        // The floor clears only once, never in a boss arena, and only on a counted report.
        if (check && mobsCount == 0 && !floorWasCleared && !BossArena)
            FloorCleared();
    }

    void FloorCleared()
    {
        floorWasCleared = true;
        // "clearFloors" keeps a running count of cleared floors in FileBasedPrefs.
        FileBasedPrefs.SetInt("clearFloors", FileBasedPrefs.GetInt("clearFloors", 0) + 1);
        ShowMessage(LanguageManager.Instance.GetTextValue("locations_" + location) + "\n" + LanguageManager.Instance.GetTextValue("floorCleared"), ShowLevelClearedSound);
        if (HealButton) HealButton.SetActive(true);
        // The portal button appears only if the floor has stairs.
        if (PortalButton && GameObject.FindGameObjectWithTag("Stairs")) PortalButton.SetActive(true);
        CreateDirArrow();
    }

    // the aggro trigger of each mob follows its agrRange
    public void Recalculate_AI_Range()
    {
        foreach (AIController ai in mobsAI)
        {
            if (ai == null || !ai.trigger) continue;
            CircleCollider2D col = ai.trigger.GetComponent<CircleCollider2D>();
            // The radius is divided by the mob's x scale so the trigger's world radius equals
            // agrRange: agrRange 6 on a mob scaled 2 gives a radius of 3. The 0.01 floor keeps a
            // zero scale from dividing by zero.
            if (col) col.radius = ai.agrRange / Mathf.Max(0.01f, ai.transform.localScale.x);
        }
    }

    public void CreateDirArrow()
    {
        GameObject stairs = GameObject.FindGameObjectWithTag("Stairs");
        if (!DirArrowPrefab || !stairs) return;
        // The arrow is created once per GameManager; later calls only point it at the stairs
        // again.
        if (!dirArrow) dirArrow = Instantiate(DirArrowPrefab).GetComponent<UIArrowToTarget>();
        dirArrow.ChangeTarget(stairs.transform, false, 1.5f);
    }

    public void CheckDoors()
    {
        RefreshUseButton();
    }
    #endregion

    #region Money and loot
    public void AddMoney(int value, bool ignoreMax = false) // ignoreMax: a share from another player, not shared again
    {
        // The stored "money" always holds the running total curMoney + moneyMod, while curMoney
        // itself changes only in SavePrefs. Starting from 100, AddMoney(20) stores 120 and leaves
        // curMoney at 100.
        moneyMod += value;
        FileBasedPrefs.SetInt("money", curMoney + moneyMod);
        // Positive gains are sent to the other players. ignoreMax marks a share received from
        // them, so it isn't sent back.
        if (BoltNetwork.IsConnected && value > 0 && !ignoreMax)
            GlobalEventListener_Dungeon.SendEvent_GetGold(value);
        UpdateGoldAndGems();
        if (Inventory && Inventory.gameObject.activeInHierarchy) Inventory.UpdateStats();
    }

    public void AddCrystall()
    {
        AddCrystall(1);
    }

    public void AddCrystall(int value, bool fromNetwork = false)
    {
        // Gems go straight into FileBasedPrefs, with no pending amount like the one gold has.
        FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + value);
        // fromNetwork keeps a received share from being sent on again.
        if (BoltNetwork.IsConnected && value > 0 && !fromNetwork)
            GlobalEventListener_Dungeon.SendEvent_GetGems(value);
        UpdateGoldAndGems();
    }

    public void SavePrefs()
    {
        // The pending gold is folded in first, so in the example 120 becomes curMoney and moneyMod
        // returns to 0 before the save is written.
        curMoney += moneyMod;
        moneyMod = 0;
        FileBasedPrefs.SetInt("money", curMoney);
        FileBasedPrefs.ManualySave();
    }

    public void ShowGoldAndGems(bool show)
    {
        showGems = show;
        if (GoldAndGemsPanel) GoldAndGemsPanel.SetActive(show);
        UpdateGoldAndGems();
    }

    void UpdateGoldAndGems()
    {
        // The shown gold includes the pending amount.
        if (GoldText) GoldText.text = (curMoney + moneyMod).ToString();
        if (GemsText) GemsText.text = FileBasedPrefs.GetInt("gems", 0).ToString();
    }

    public void CreateLoot(List<GameObject> drops, Component source)
    {
        // source must not be null; only its position is used.
        CreateLoot(drops, source.transform.position);
    }

    // puts the prepared (inactive) drops on the floor and throws them around the point
    public void CreateLoot(List<GameObject> drops, Vector3 position)
    {
        foreach (GameObject go in drops)
        {
            if (go == null) continue;
            // Each drop keeps its own z and takes the point's x and y.
            go.transform.position = new Vector3(position.x, position.y, go.transform.position.z);
            go.SetActive(true);
            ItemDrop drop = go.GetComponentInChildren<ItemDrop>();
            // Objects without an ItemDrop are placed and shown but not tracked in allItems.
            if (drop == null) continue;
            if (!allItems.Contains(drop)) allItems.Add(drop);
            drop.Init(Random.Range(0.15f, 0.35f));
        }
        // The caller's list is emptied, so the same drops can't be placed twice.
        drops.Clear();
    }

    public void DestroyAllItems()
    {
        foreach (ItemDrop drop in allItems)
        {
            if (drop == null) continue;
            // Drops whose Bolt entity this client owns are removed across the network; all others
            // are removed only locally.
            if (BoltNetwork.IsConnected && drop.BoltEntity && drop.BoltEntity.entity.IsOwner)
                BoltNetwork.Destroy(drop.gameObject);
            else
                Destroy(drop.gameObject);
        }
        allItems.Clear();
        // Coin transforms are only forgotten here, not destroyed.
        dropCoins.Clear();
        activeLoot = 0;
    }

    public static bool ListContainsItem<T>(List<T> list, T item) where T : SO_Item
    {
        if (list == null || item == null) return false;
        foreach (T i in list)
            if (i != null && (i == item || i.Name == item.Name))
                return true;
        return false;
    }

    // copy-on-write, so a list shared with a prefab keeps its entries; _sync also drops the item's other copies
    public static void RemoveItemFromList<T>(ref List<T> list, T item, bool _sync = false) where T : SO_Item
    {
        // The list must not be null. The caller's variable receives the new list, while any other
        // holder of the old list keeps it unchanged.
        list = new List<T>(list);
        if (_sync && item != null)
            list.RemoveAll(i => i != null && i.Name == item.Name);
        else
            list.Remove(item);
    }

    public static string GetItemTitleAndColor(SO_Item item, out Color color)
    {
        color = item.itemColor;
        // Equipment takes the inventory's colour for its quality when the colour table is long
        // enough; every other item keeps its itemColor.
        if (item is SO_ItemEquip && Instance && Instance.Inventory && (int)((SO_ItemEquip)item).Quality < Instance.Inventory.QualitiesColors.Length)
            color = Instance.Inventory.QualitiesColors[(int)((SO_ItemEquip)item).Quality];
        if (!string.IsNullOrEmpty(item.TitleEN))
            return FileBasedPrefs.GetInt("lang", 0) == 0 || string.IsNullOrEmpty(item.TitleRU) ? item.TitleEN : item.TitleRU;
        string key = (item is SO_ItemEquip ? "item_" : "trash_") + item.Name;
        // Without inline titles, the text comes from "item_" (for equipment) or "trash_" plus
        // Name, and falls back to Name when no translation comes back.
        return LanguageManager.Instance.GetTextValue(key) ?? item.Name;
    }
    #endregion

    #region Screens
    public void ChangeState(ScreenStates state)
    {
        ScreenStates old = screenState;
        screenState = state;
        // Each state shows at most one of the three screens and hides the other two.
        if (Inventory) Inventory.gameObject.SetActive(state == ScreenStates.INVENTORY);
        if (PauseScreen) PauseScreen.SetActive(state == ScreenStates.PAUSE);
        if (DeathScreen) DeathScreen.SetActive(state == ScreenStates.DEATHSCREEN);
        if (state != ScreenStates.INVENTORY && Inventory)
        {
            // Leaving the inventory resets the sell and chest modes that DisplaySell and
            // DisplayChestInventory set.
            Inventory.sell = false;
            Inventory.chest = false;
        }

        bool pausing = state == ScreenStates.INVENTORY || state == ScreenStates.PAUSE;
        // Offline, the inventory and pause screens stop time. Time restarts only on leaving one of
        // them for a state that is neither, so switching between the two keeps it stopped; online,
        // time is never stopped here.
        if (!isConnected && pausing) Time.timeScale = 0;
        else if (!pausing && (old == ScreenStates.INVENTORY || old == ScreenStates.PAUSE)) Time.timeScale = 1;
    }

    public void ShowInventory(bool show)
    {
        // The inventory opens only when this client has a player.
        if (show && Player_Mine(true))
        {
            ChangeState(ScreenStates.INVENTORY);
            Inventory.DisplayInventory(Player_Mine(true).inventory);
            Inventory.UpdateStats();
            showInvNew = false;
            if (SFXController.Instance && Inventory.InvOpenSound) SFXController.Instance.PlaySFX(Inventory.InvOpenSound);
        }
        else if (!show)
        {
            // The close sound plays only if the inventory was the open screen, but the state
            // becomes NONE either way.
            if (screenState == ScreenStates.INVENTORY && SFXController.Instance && Inventory.InvCloseSound) SFXController.Instance.PlaySFX(Inventory.InvCloseSound);
            ChangeState(ScreenStates.NONE);
            if (PIM) PIM.UpdateSlots();
        }
    }

    public void DisplaySell()
    {
        ShowInventory(true);
        Inventory.sell = true;
        // Drawn again because the first draw, inside ShowInventory, ran before sell was set.
        Inventory.DisplayInventory(Player_Mine(true).inventory);
    }

    public void ShowChestScreen()
    {
        Chest.gameObject.SetActive(true);
        if (Chest.UI) Chest.UI.SetActive(true);
        // The chest is shown first, then initialised with this client's player.
        Chest.Initialize(Player_Mine(true));
    }

    public void DisplayChestInventory()
    {
        ShowInventory(true);
        Inventory.chest = true;
        // The same second draw as in DisplaySell, here for chest mode.
        Inventory.DisplayInventory(Player_Mine(true).inventory);
    }

    public void SelectHiringPet(Creature pet)
    {
        Hiring.gameObject.SetActive(true);
        // A creature that isn't a Mob reaches ShowPetStats as null.
        Hiring.ShowPetStats(pet as Mob);
    }

    public void ShowPauseMenu(bool show)
    {
        ChangeState(show ? ScreenStates.PAUSE : ScreenStates.NONE);
    }

    public void ShowMessage(string text, AudioClip sound = null)
    {
        // The sound plays even without a panel, and the text then only goes to the log.
        if (sound && SFXController.Instance) SFXController.Instance.PlaySFX(sound);
        if (!MessagePanel) { Debug.Log(text); return; }
        if (MessageText) MessageText.text = text;
        // A new message restarts the three-second timer, so the old timer can't hide the new text
        // early.
        if (messageCoroutine != null) StopCoroutine(messageCoroutine);
        messageCoroutine = StartCoroutine(HideLater(MessagePanel, 3f));
    }

    public void ShowPenMessage(PenMessages type, string id)
    {
        // The text is the localized "bld_bestiary" text, a colon, then the mob's localized name.
        string text = LanguageManager.Instance.GetTextValue("bld_" + type) + ": " + LanguageManager.Instance.GetTextValue("mobName_" + id);
        ShowMessage(text);
    }

    IEnumerator HideLater(GameObject panel, float time)
    {
        panel.SetActive(true);
        // Waits in real time, so the panel still hides while time is stopped.
        yield return new WaitForSecondsRealtime(time);
        panel.SetActive(false);
    }

    public void HelpShow(string key)
    {
        HelpBox.HelpShow(key);
    }

    public void HelpShowCustom(string text)
    {
        // Shows raw text, skipping the key lookup that Help.HelpShow does.
        HelpBox.TextBox.SetActive(true);
        if (HelpBox.helpText) HelpBox.helpText.text = text;
    }

    public void CheckPetsUiRightButton()
    {
        // Updated only when this client's player has a ctrl.
        if (rightBar && Player_Mine() && Player_Mine().ctrl)
            rightBar.HasPets(Player_Mine().ctrl.HasPets());
    }

    public void UpdateTranslation()
    {
        UpdateGoldAndGems();
        // Redraws an open inventory so its texts pick up the new language.
        if (Inventory && Inventory.gameObject.activeInHierarchy && Player_Mine(true))
            Inventory.DisplayInventory(Player_Mine(true).inventory);
    }
    #endregion

    #region Input
    public void ChangeInputType(int index)
    {
        inputType = (InputTypes)index;
        // Named touch, but it is true for GAMEPAD and PC.
        bool touch = index >= (int)InputTypes.GAMEPAD;
        bool hide = PlayerPrefs.GetInt("uiHide", 0) == 1;
        bool min = PlayerPrefs.GetInt("uiMin", 0) == 1;
        for (int i = 0; i < inputGO.Length; i++)
        {
            if (!inputGO[i]) continue;
            // Slots 0 and 1 follow the index directly. Slots 2 and 3 show only for GAMEPAD or PC
            // and never with uiHide set, and uiMin chooses slot 3 over slot 2, so PC with uiMin 1
            // leaves only slot 3 on.
            if (i < 2) inputGO[i].SetActive(i == index);
            else inputGO[i].SetActive(touch && !hide && (i == 2 ? !min : min));
        }
        if (sensChangeTargetButton)
            sensChangeTargetButton.SetActive((inputType == InputTypes.GAMEPAD || inputType == InputTypes.ARROWS) && !autoTarget);
    }

    // the placement screen of the touch stick; closing it keeps the new place
    public void StickSettings(bool show)
    {
        if (!show && Stick)
        {
            // Closing the screen stores the stick's position; opening it stores nothing.
            PlayerPrefs.SetFloat("stickX", Stick.localPosition.x);
            PlayerPrefs.SetFloat("stickY", Stick.localPosition.y);
        }
        ChangeState(show ? ScreenStates.INPUT_SETTINGS : ScreenStates.NONE);
    }

    public void StickSettingsReset()
    {
        PlayerPrefs.DeleteKey("stickX");
        PlayerPrefs.DeleteKey("stickY");
        // With the keys deleted, the load falls back to the position captured in Awake.
        LoadStickSettings();
    }

    public void LoadStickSettings()
    {
        if (Stick)
            Stick.localPosition = new Vector3(PlayerPrefs.GetFloat("stickX", stickDefaultPosition.x), PlayerPrefs.GetFloat("stickY", stickDefaultPosition.y), stickDefaultPosition.z);
    }
    #endregion

    #region Usable objects
    public void SetIUO(UsableObject uo)
    {
        curUO = uo;
        RefreshUseButton();
    }

    public void CheckIUO(UsableObject uo)
    {
        // Clears only when the given object is the current one, so leaving an object that was
        // already replaced keeps the newer one.
        if (curUO == uo || curUO == null)
            curUO = null;
        RefreshUseButton();
    }

    public void DisableIUO()
    {
        // Clears both the object and the drop.
        curUO = null;
        curDrop = null;
        RefreshUseButton();
    }

    public void UO_GetItem(ItemDrop drop)
    {
        curDrop = drop;
        RefreshUseButton();
    }

    public void UO_DisableObject(ItemDrop drop)
    {
        // Only the drop currently on offer is cleared.
        if (curDrop == drop)
            curDrop = null;
        RefreshUseButton();
    }

    // the current object has been used through the network: its button goes
    public void UseCustomButton()
    {
        // An object that stays usable after use keeps the button.
        if (curUO == null || curUO.disableButtonOnUse)
            curUO = null;
        RefreshUseButton();
    }

    void RefreshUseButton()
    {
        // A drop switched off elsewhere stops counting, so the button never offers a hidden drop.
        if (curDrop != null && !curDrop.gameObject.activeInHierarchy) curDrop = null;
        if (UseButton) UseButton.gameObject.SetActive(curUO != null || curDrop != null || doorObj != null);
    }

    // the Use button and the Confirm action: a drop under the player first, then the usable object, then a door
    public void UseObject()
    {
        if (curDrop != null)
        {
            ItemDrop drop = curDrop;
            Character c = Player_Mine();
            // A pickup needs this client's player, an item on the drop, and room in the inventory;
            // otherwise nothing happens and the drop stays on offer.
            if (c && drop.item && c.IsInventoryHasPlace())
            {
                // Drops that came from players don't count toward FIND_ITEM quests.
                if (!drop.isPlayerDrop && QM) QM.SendCondition(QuestTypes.FIND_ITEM, drop.item.Name, 0);
                c.AddItem(drop.item);
                allItems.Remove(drop);
                drop.DisableMe();
                curDrop = null;
            }
        }
        else if (curUO != null)
        {
            UsableObject uo = curUO;
            // Cleared before OnUse runs, so an object that OnUse sets through SetIUO stays
            // current.
            if (uo.disableButtonOnUse) curUO = null;
            uo.OnUse();
        }
        else if (doorObj != null)
            doorObj.UseDoor();
        RefreshUseButton();
    }
    #endregion
}
