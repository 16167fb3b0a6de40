// Saving parts: floor saving and the gate to the treasury, the treasury's kept chest, a progress-gated object, the save editor scene.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class SavesKit
{
    /// <summary>
    /// Built on first access and cached. Register and Treasury reuse the same instances.
    /// </summary>
    static GameObject gate, chest;

    /// <summary>The gate to the side location (UO_Move_to_Location), a saved object of the floor.</summary>
    public static GameObject Gate
    {
        get
        {
            if (gate == null)
                gate = Make.Prefab("Gate", p =>
                {
                    p.AddComponent<SpriteRenderer>();
                    CircleCollider2D col = p.AddComponent<CircleCollider2D>();
                    col.isTrigger = true;
                    col.radius = 0.6f;
                    // The side trip always targets the scene "_treasury1".
                    p.AddComponent<UO_Move_to_Location>().targetSceneID = "_treasury1";
                    p.AddComponent<UsableObject>();
                    // The path matches the name Register uses, so a saved floor can find the gate
                    // again.
                    p.AddComponent<SavingObject>().path = "Gate";
                });
            return gate;
        }
    }

    /// <summary>A treasure chest: a Container broken open for its gold.</summary>
    public static GameObject Chest
    {
        get
        {
            if (chest == null)
                chest = Make.Prefab("Chest", p =>
                {
                    // On the destructible layer, with 5 hp and a price of 50.
                    p.layer = Layers.Destructible;
                    p.AddComponent<SpriteRenderer>();
                    p.AddComponent<BoxCollider2D>();
                    Container box = Kit.Serialized(p.AddComponent<Container>());
                    box.hp = 5f;
                    box.price = 50f;
                    GameObject gold = Resources.Load<GameObject>("_DropGold");
                    // Without a "_DropGold" resource, the chest drops no coins.
                    if (gold)
                        box.coinsDrop.Add(gold);
                    p.AddComponent<BoltEntity>().gameObject.AddComponent<ContainerNetworkController>();
                });
            return chest;
        }
    }

    /// <summary>Idempotent: the assets the saved floors load back by path, and the save editor scene.</summary>
    public static void Register()
    {
        // "Gate" is registered first, so its presence means the whole set, scene included, is
        // already in place.
        if (Resources.Load("Gate") != null)
            return;
        Resources.Register("Gate", Gate);
        Resources.Register("Chest", Chest);
        Scenes.Add("saveGenerator", SaveEditor);
    }

    /// <summary>A generated floor's saving: DungeonSaving on the GameManager, the gate among the generation's objects, saved prefabs.</summary>
    public static void Floor(GameManager gm, Generation gen)
    {
        // After the first floor, Register returns at once.
        Register();
        gm.gameObject.AddComponent<DungeonSaving>();
        gen.Gates = new[] { Gate };
        Saved(gen.stairs);
        foreach (GameObject p in gen.destrObjects1)
            Saved(p);
        // Only the first level list's mobs are saved. A null MonsterHeroes counts as no heroes.
        foreach (GameObject p in gen.monstersLevelLists[0].mobsList.Concat(gen.MonsterHeroes ?? new GameObject[0]))
            Saved(p);
    }

    /// <summary>A prefab the floor save records and loads back by its name.</summary>
    public static void Saved(GameObject prefab)
    {
        // Idempotent: an existing SavingObject keeps its path, and a name that is already
        // registered keeps its first prefab.
        if (!prefab.GetComponent<SavingObject>())
            prefab.AddComponent<SavingObject>().path = prefab.name;
        if (Resources.Load(prefab.name) == null)
            Resources.Register(prefab.name, prefab);
    }

    /// <summary>The treasury's parts: a chest its TempSavingManager keeps opened across side trips (the stairs tell it on leaving), a veterans' chest shown from 5 raids.</summary>
    public static void Treasury(GameObject stairs)
    {
        Register();
        // Instantiate names copies "Chest(Clone)", so the plain name is set back.
        GameObject go = Object.Instantiate(Chest, new Vector3(0, 5), Quaternion.identity);
        go.name = "Chest";
        TempSavingManager tsm = Make.Go<TempSavingManager>("TempSaving");
        tsm.objects.Add(new TempSavingManager.TempSavingObject { key = "treasuryChest", go = go });
        // stairs must carry a UO_Stairs. Otherwise GetComponent gives null and this line throws.
        stairs.GetComponent<UO_Stairs>().TSM = tsm;
        // A second chest sits at (0, -5), ten units below the first. Setting the component's name
        // renames its GameObject.
        FileBasedPrefs_Tool veteran = Object.Instantiate(Chest, new Vector3(0, -5), Quaternion.identity).AddComponent<FileBasedPrefs_Tool>();
        veteran.name = "VeteranChest";
        veteran.IntPrefs = "maxRaids";
        veteran.IntValue = 5;
    }

    /// <summary>The developer save editor (SaveGenerator_Manager): a tab dropdown, rows of keys and values, coins and gems, load and save.</summary>
    static void SaveEditor()
    {
        Make.Go<EventSystem>("EventSystem");
        Transform canvas = Make.Go<Canvas>("Canvas").transform;
        SaveGenerator_Manager sg = Make.Go<SaveGenerator_Manager>("SaveGenerator", canvas);
        // The option order is the index the editor reads: 0 is Buildings and 6 is Pets.
        sg.dropdown = Dropdown("Tab", canvas, "Buildings", "Heroes", "Locations", "Used items", "Equipment", "Attributes", "Pets");
        sg.dropdownLang = Dropdown("Language", canvas, "RU", "EN");
        // 1 selects "EN", the second option of this dropdown.
        sg.dropdownLang.value = 1;
        sg.coinsField = Field("Coins", canvas);
        sg.gemsField = Field("Gems", canvas);
        sg.BtnLoad = Make.Button("LoadButton", canvas, sg.LoadFunction, "LOAD");
        sg.BtnSave = Make.Button("SaveButton", canvas, sg.SaveFunction, "SAVE");
        Make.Button("ResetButton", canvas, sg.ResetAllFuntion, "RESET");
        sg.ItemParent = Make.Go("Rows", canvas).transform;
        sg.ItemPrefab = Make.Prefab("SaveRow", p =>
        {
            SaveGenerator_Item row = p.AddComponent<SaveGenerator_Item>();
            row.title = Make.Text("Title", p.transform);
            row.textField = Field("Value", p.transform);
            // an edited value turns its row green and the editor's state to unsaved
            row.textField.onEndEdit.AddVoidPersistentListener(row.OnChangeValue);
        });
    }

    /// <summary>
    /// Options keep the order in which they are passed.
    /// </summary>
    static Dropdown Dropdown(string name, Transform parent, params string[] options)
    {
        GameObject go = Make.Go(name, parent);
        go.AddComponent<Image>();
        Dropdown d = go.AddComponent<Dropdown>();
        foreach (string o in options)
            d.options.Add(new Dropdown.OptionData(o));
        d.captionText = Make.Text("Label", go.transform);
        return d;
    }

    static InputField Field(string name, Transform parent)
    {
        GameObject go = Make.Go(name, parent);
        go.AddComponent<Image>();
        InputField f = go.AddComponent<InputField>();
        f.textComponent = Make.Text("Text", go.transform);
        return f;
    }
}
