// Builder methods for the usable objects (UsableObject + an IUO), the NPC who talks, and the dialogue UI of a gameplay scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class UsableKit
{
    /// <summary>
    /// Set at the start of Register, before any asset is built, so every later call returns at
    /// once. This includes calls from the getters below and from builders Register itself reaches,
    /// and it means the prefabs, buffs and torch item are created only once.
    /// </summary>
    static bool registered;
    /// <summary>
    /// Shared templates filled by Register. Every dialogue window built by Ui gets the same answer
    /// button prefab, and every altar and torch stand gets the same buff or item instance.
    /// </summary>
    static GameObject answerButton;
    static Buff altarBuff, summonBuff;
    static SO_ItemTrash torch;
    /// <summary>
    /// Filled in Register's order, so index 0 is the blessing altar and index 1 the summoning
    /// altar; Room relies on these two positions.
    /// </summary>
    static List<GameObject> altars = new List<GameObject>();

    /// <summary>The altars the generation places by name (Generation.Altars), registered once.</summary>
    public static List<GameObject> Altars
    {
        // Calling Register first lets callers index the list without having set anything up
        // themselves.
        get { Register(); return altars; }
    }

    public static void Register()
    {
        if (registered)
            return;
        registered = true;
        // Both buffs are made before the altar prefabs below, because Altar and SummonAltar copy
        // altarBuff and summonBuff into their components as they are built; in the reverse order,
        // the altars would hold null buffs. The blessing buff's value is set to 0.25, while the
        // summoning buff keeps whatever value Effect gives it.
        altarBuff = ClassKit.Effect<Buff>("AltarBuff", b => { b.buffType = BuffTypes.damageMod; b.value = 0.25f; }, 30f);
        summonBuff = ClassKit.Effect<Buff>("SummonBuff", b => b.buffType = BuffTypes.damageMod, 30f);
        torch = ItemAssets.Trash("torch", "Torch", 5, false);
        // Each answer row has an Image for its background, the Text the dialogue fills, and a
        // Button whose click is wired to the DialogueButton on the same object.
        answerButton = Make.Prefab("AnswerButton", p =>
        {
            p.AddComponent<Image>();
            DialogueButton db = p.AddComponent<DialogueButton>();
            db.answerText = Make.Text("Text", p.transform);
            p.AddComponent<Button>().onClick.AddListener(db.OnPressAnswer);
        });
        altars.Add(Make.Prefab("Altar_Buff", p => Altar(p)));
        altars.Add(Make.Prefab("Altar_Summon", p => SummonAltar(p)));
        foreach (GameObject altar in altars)
            SavesKit.Saved(altar);
    }

    /// <summary>The torch item a lit torch drops and an unlit one takes.</summary>
    public static SO_ItemTrash Torch
    {
        // Goes through Register, so a torch stand built before anything else still gets the torch
        // item instead of null.
        get { Register(); return torch; }
    }

    /// <summary>The dialogue window (DialogueSystem) and the help box of a gameplay scene's canvas.</summary>
    public static DialogueSystem Ui(GameManager gm, Transform ui)
    {
        // Register runs first because the answer button prefab it makes is assigned to the window
        // below.
        Register();
        // the window stays on (its Update and FixedUpdate read show); its bool "show" shows its content
        Animator anim = MenuKit.ShowPanel("DialogueSystem", ui, false, "show");
        DialogueSystem ds = anim.gameObject.AddComponent<DialogueSystem>();
        // The panel's first child is the box that holds the name, the text and the answers;
        // ShowPanel must give the panel at least one child, or GetChild(0) throws.
        Transform box = anim.transform.GetChild(0);
        ds.NPC_Name = Make.Text("NPC_Name", box);
        ds.NPC_Text = Make.Text("NPC_Text", box);
        ds.AnswersContainer = Make.Go("Answers", box).transform;
        ds.AnswerButtonPrefab = answerButton;
        // Set to an empty array so the field is never null.
        ds.ConditionsToReset = new string[0];
        ds.gameObject.SetActive(true);
        // The help box, its text and its X button sit under Help; gm.HelpBox is how the
        // GameManager reaches it afterwards.
        Help help = Make.Go<Help>("Help", ui);
        help.TextBox = Make.Go("HelpBox", help.transform, false);
        help.helpText = Make.Text("HelpText", help.TextBox.transform);
        Make.Button("HelpClose", help.TextBox.transform, help.HelpClose, "X");
        gm.HelpBox = help;
        return ds;
    }

    /// <summary>The treasuries (side rooms) hold one of each usable object and the hermit; other scenes none.</summary>
    public static void Room(string scene)
    {
        // Scene names that don't start with "_treasury" get no usables at all. A name such as
        // "_treasury2" still passes the check.
        if (!scene.StartsWith("_treasury"))
            return;
        // The top row sits at y = 3 and the bottom row at y = -3, each running from x = -6 to 6 in
        // steps of 2, which gives seven slots per row. The largest neighbouring triggers, the talk
        // trigger (1) and the help table (0.5), reach 1.5, which is less than the 2-unit spacing,
        // so no triggers overlap.
        Transform room = Make.Go("Usables").transform;
        Door(new Vector2(-6, 3), room);
        // Instantiate names the copy after the prefab with a "(Clone)" suffix; renaming gives the
        // instance the plain prefab name.
        Object.Instantiate(Altars[0], new Vector3(-4, 3), Quaternion.identity, room).name = "Altar_Buff";
        Object.Instantiate(Altars[1], new Vector3(-2, 3), Quaternion.identity, room).name = "Altar_Summon";
        Spawner(new Vector2(0, 3), room);
        Activator(new Vector2(2, 3), room);
        AnimatedLid(new Vector2(4, 3), room);
        Switch(new Vector2(6, 3), room);
        Portal("PortalA", new Vector2(-6, -3), room);
        TorchStand("TorchLit", new Vector2(-4, -3), true, room);
        TorchStand("TorchUnlit", new Vector2(-2, -3), false, room);
        // The map table needs no extra fields, so Usable is called without a fill callback.
        Usable<UO_TableMap>("MapTable", new Vector2(0, -3), room);
        HelpTable(new Vector2(2, -3), room);
        // Npc loads hermit.xml through DialogueNode.Load, so the hermit is placed only when that
        // file exists; without it, the slot at (4, -3) stays empty.
        if (System.IO.File.Exists(Application.streamingAssetsPath + "/DialoguesData/hermit.xml"))
            Npc(new Vector2(4, -3), room);
        Portal("PortalB", new Vector2(6, -3), room);
    }

    /// <summary>A usable object: sprite, trigger, UsableObject and its IUO, built asleep and woken once filled.</summary>
    public static T Usable<T>(string name, Vector2 position, Transform parent, System.Action<T> fill = null) where T : IUO
    {
        // The object is made with the false flag and switched on only at the end, after fill has
        // set its fields. Components that read their fields when they first become active
        // therefore see the filled values rather than the defaults.
        GameObject go = Make.Go(name, parent, false);
        go.transform.position = position;
        go.AddComponent<SpriteRenderer>().sprite = Make.Sprite(name);
        // Every usable starts with a trigger of radius 0.5. Door enlarges it inside its fill, and
        // Npc enlarges its talk trigger after Usable returns.
        CircleCollider2D trigger = go.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        trigger.radius = 0.5f;
        go.AddComponent<UsableObject>();
        // T must be a component type implementing IUO, since it is added with AddComponent. The
        // UsableObject is added first, so it is already on the object when T arrives.
        T uo = go.AddComponent<T>();
        // Both titles start as the object name; a fill callback can overwrite them.
        uo.Title_EN = uo.Title_RU = name;
        if (fill != null)
            fill(uo);
        go.SetActive(true);
        return uo;
    }

    public static UO_Door Door(Vector2 position, Transform parent = null, bool needKey = false)
    {
        // needKey picks both the object name and, through Usable, the sprite name: "KeyDoor" or
        // "Door".
        return Usable<UO_Door>(needKey ? "KeyDoor" : "Door", position, parent, d =>
        {
            d.needKey = needKey;
            // Unlike the other usables built here, doors set disableButtonOnUse to false.
            d.GetComponent<UsableObject>().disableButtonOnUse = false;
            d.GetComponent<CircleCollider2D>().radius = 0.8f; // reached past its closed leaf
            d.Opened = Make.Go("Opened", d.transform, false);
            d.Closed = Make.Go("Closed", d.transform);
            d.Closed.layer = Layers.Door; // as the palace door's: closed blocks the way
            d.Closed.AddComponent<BoxCollider2D>();
            // The BoltEntity and UsableObjectPhotonController pair puts the door on the network.
            // Switch, TorchStand and the altars (through Fill) add the same pair, while Spawner,
            // Activator, AnimatedLid, Portal, HelpTable and the map table don't.
            d.gameObject.AddComponent<BoltEntity>().gameObject.AddComponent<UsableObjectPhotonController>();
        });
    }

    public static UO_SpawnObject Spawner(Vector2 position, Transform parent = null)
    {
        return Usable<UO_SpawnObject>("Spawner", position, parent, s =>
        {
            // Floors.Barrel is the only prefab spawned, and the spawn point is a child placed one
            // unit below the spawner.
            s.SpawnedPrefabs = new[] { Floors.Barrel };
            s.SpawnObjectPosition = Make.Go("SpawnPoint", s.transform).transform;
            s.SpawnObjectPosition.localPosition = new Vector3(0, -1);
            // Ready is made active and Used with the false flag; the same pair pattern appears in
            // Activator and, as Closed and Opened, in AnimatedLid.
            s.disableOnUse = Make.Go("Ready", s.transform);
            s.enableOnUse = Make.Go("Used", s.transform, false);
            s.timeUseOffset = 5f;
        });
    }

    public static UO_ActivateComponent Activator(Vector2 position, Transform parent = null)
    {
        return Usable<UO_ActivateComponent>("Activator", position, parent, a =>
        {
            // The component to activate is a SpriteOutline on a child, disabled at build so the
            // glow starts off.
            a.ActivatedComponent = Make.Go<SpriteOutline>("Glow", a.transform);
            a.ActivatedComponent.enabled = false;
            a.disableOnUse = Make.Go("Ready", a.transform);
            a.enableOnUse = Make.Go("Used", a.transform, false);
            a.timeActivatedOffset = 2f;
            a.timeUseOffset = 5f;
        });
    }

    public static UO_AnimationLegacy AnimatedLid(Vector2 position, Transform parent = null)
    {
        return Usable<UO_AnimationLegacy>("Sarcophagus", position, parent, a =>
        {
            // The clip has no curves, only a name and a length of 0.5 seconds. It is registered
            // under "lid_open" and then fetched by that same name as the default clip, so the two
            // names must match or clip becomes null.
            a.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "lid_open", length = 0.5f }, "lid_open");
            a.GetComponent<Animation>().clip = a.GetComponent<Animation>().GetClip("lid_open");
            a.disableOnUse = Make.Go("Closed", a.transform);
            a.enableOnUse = Make.Go("Opened", a.transform, false);
            a.timeUseOffset = 5f;
        });
    }

    public static UO_Switch Switch(Vector2 position, Transform parent = null)
    {
        return Usable<UO_Switch>("Switch", position, parent, s =>
        {
            // LeverOn is made active and LeverOff with the false flag. The three lights are the
            // objects the switch drives.
            s.LeverAct = Make.Go("LeverOn", s.transform);
            s.LeverDeact = Make.Go("LeverOff", s.transform, false);
            s.objects = new[] { Make.Go("Light0", s.transform), Make.Go("Light1", s.transform), Make.Go("Light2", s.transform) };
            s.gameObject.AddComponent<BoltEntity>().gameObject.AddComponent<UsableObjectPhotonController>();
        });
    }

    public static UO_RandomTeleport Portal(string name, Vector2 position, Transform parent = null)
    {
        return Usable<UO_RandomTeleport>(name, position, parent, p =>
        {
            // Setting a tag Unity doesn't know throws, so "Portals" must exist in the project's
            // tag list. Both portals built by Room use the Portal_Blue index and a forward offset
            // of 1.
            p.gameObject.tag = "Portals";
            p.portalIndex = UO_RandomTeleport.portalIndexes.Portal_Blue;
            p.forwardOffset = 1f;
        });
    }

    public static UO_Torch TorchStand(string name, Vector2 position, bool lit, Transform parent = null)
    {
        return Usable<UO_Torch>(name, position, parent, t =>
        {
            // The Fire child's active state and t.active both come from the lit argument, so a lit
            // stand shows fire and an unlit one doesn't.
            t.activeTorch = Make.Go("Fire", t.transform, lit);
            // The Torch getter runs Register if needed, so every stand holds the single shared
            // torch item.
            t.torchItem = Torch;
            t.active = lit;
            t.manualLoaded = true;
            // Like the altars in Fill, torch stands set whoCanUse to OnlyUser, while the door and
            // the switch keep the controller's default.
            t.gameObject.AddComponent<BoltEntity>().gameObject.AddComponent<UsableObjectPhotonController>().whoCanUse = UsableObjectPhotonController.WhoCanUse.OnlyUser;
        });
    }

    public static UO_TableTutorial HelpTable(Vector2 position, Transform parent = null)
    {
        return Usable<UO_TableTutorial>("HelpTable", position, parent, t =>
        {
            // Uses a fixed tutorial id; randomTutorials is an empty array rather than null.
            t.tutorialID = "tutorial_pets";
            t.randomTutorials = new string[0];
            t.customTxt_EN = t.customTxt_RU = "";
        });
    }

    /// <summary>The hermit: an NPC body with its dialogue read from StreamingAssets/DialoguesData, and the talk trigger (UO_Dialogue) under it.</summary>
    public static NPC Npc(Vector2 position, Transform parent = null)
    {
        // The hermit stays inactive until every component and child below is in place. The talk
        // trigger is activated by Usable, but it stays hidden until its parent is switched on.
        GameObject go = Make.Go("Hermit", parent, false);
        go.transform.position = position;
        Make.Go<SpriteRenderer>("Hero_warrior", go.transform);
        // A gravity scale of 0 keeps the body from falling under 2D physics.
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().radius = 0.2f;
        go.AddComponent<Animator>();
        NPC npc = go.AddComponent<NPC>();
        npc.creatureID = "hermit";
        npc.faction = c.Factions.Human;
        npc.SetBaseStats(30f, 10f);
        npc.Dialogue = "hermit.xml";
        // Dialogue holds the file name, and Nodes is filled by loading that same name, so the two
        // stay in step.
        npc.Nodes = new[] { DialogueNode.Load(npc.Dialogue) };
        npc.RangeObj = Make.Go("Range", go.transform);
        npc.WeaponRightHandSprite = Make.Go("Weapon", go.transform);
        Kit.Serialized(go.AddComponent<AIController>());
        // The talk trigger is a child usable placed at the hermit's position. Its radius is raised
        // to 1 after Usable returns, five times the body collider's 0.2, so talking works from
        // well outside the body.
        Usable<UO_Dialogue>("Talk", position, go.transform).GetComponent<CircleCollider2D>().radius = 1f;
        go.SetActive(true);
        return npc;
    }

    // the blessing altar: the buff, then the fire goes out for ten seconds
    static void Altar(GameObject p)
    {
        Fill(p, 0.6f);
        UO_Altar altar = p.AddComponent<UO_Altar>();
        altar.effect = altarBuff;
        altar.disableOnUse = new[] { Make.Go("Fire", p.transform) };
        altar.enableOnUse = new[] { Make.Go("Ash", p.transform, false) };
        // randomEnableOnUse is an empty array rather than null.
        altar.randomEnableOnUse = new GameObject[0];
        altar.timeUseOffset = 10f;
    }

    // the summoning altar: a rat from floor 1, a skeleton from floor 5, fighting for the player
    static void SummonAltar(GameObject p)
    {
        Fill(p, 0.6f);
        UO_AltarSpawnCreature altar = p.AddComponent<UO_AltarSpawnCreature>();
        // Floors.Mobs needs at least two entries, each carrying a Mob component; otherwise
        // building this prefab throws inside Register. Both entries last 30 seconds.
        altar.creatures = new[]
        {
            new RandomCreature { creatures = new[] { Floors.Mobs[0].GetComponent<Mob>() }, minFloor = 0, time = 30f },
            new RandomCreature { creatures = new[] { Floors.Mobs[1].GetComponent<Mob>() }, minFloor = 4, time = 30f }
        };
        altar.creatureFaction = c.Factions.Human;
        altar.buff = summonBuff;
        altar.disableOnUse = new[] { Make.Go("Fire", p.transform) };
        altar.enableOnUse = new[] { Make.Go("Ash", p.transform, false) };
        // The summoning altar waits 120 seconds between uses, twelve times the blessing altar's
        // 10.
        altar.timeUseOffset = 120f;
    }

    /// <summary>
    /// The prefab counterpart of Usable. The sprite is chosen by the object's name, so "Altar_Buff"
    /// uses the "Altar_Buff" sprite; the trigger takes the given radius, and the network pair is
    /// always added with OnlyUser. Unlike Usable, it sets neither activation nor titles.
    /// </summary>
    static void Fill(GameObject p, float radius)
    {
        p.AddComponent<SpriteRenderer>().sprite = Make.Sprite(p.name);
        CircleCollider2D trigger = p.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        trigger.radius = radius;
        p.AddComponent<UsableObject>();
        p.AddComponent<BoltEntity>().gameObject.AddComponent<UsableObjectPhotonController>().whoCanUse = UsableObjectPhotonController.WhoCanUse.OnlyUser;
    }

}
