// The local backup, the dungeon floor save and resume through a gate, objects kept across side trips, the save editor.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SavesTests
{
    static void Click(params string[] names)
    {
        foreach (string name in names)
        {
            Assert.True(Commands.Click(name), name);
            // One frame between clicks, so each click's UI has updated before the next click.
            World.Frames(1);
        }
    }

    static void Until(string scene)
    {
        // Up to 60×10 frames, then 30 more for the scene to settle.
        for (int i = 0; i < 60 && World.Scene != scene; i++)
            World.Frames(10);
        World.Frames(30);
        Assert.Equal(scene, World.Scene);
    }

    // a generated floor holds a gate on 30% of the floors below the first, often an altar and a wall beam (generation seeds itself from the clock): start floors until one does
    static GameObject FloorWithGate(bool kept = false)
    {
        for (int i = 0; i < 60; i++)
        {
            // curDeep 3 places the floor below the first, where gates can appear; input 3 matches
            // what a new game writes.
            World.Start("floor_catacombs", d => { PlayerPrefs.SetInt("input", 3); PlayerPrefs.SetInt("curDeep", 3); });
            World.Frames(30);
            UO_Move_to_Location gate = UnityEngine.Object.FindObjectOfType<UO_Move_to_Location>();
            // With kept, the floor must also hold an altar and a wall beam, so the comparison
            // after the trip has something to compare.
            if (gate && (!kept || Kept().Contains("Altar") && Kept().Contains("WallBeam")))
                return gate.gameObject;
        }
        throw new Exception("no gate generated");
    }

    // the floor's altars and wall beams
    static string Kept()
    {
        // Path plus position, sorted, so two lists of the same objects compare equal whatever
        // order Find returns them in.
        return string.Join(" ", UnityEngine.Object.FindObjectsOfType<SavingObject>().Where(s => s.GetComponent<UO_Altar>() || s.GetComponent<UO_AltarSpawnCreature>() || s.GetComponent<DestroyWall_Beam>()).Select(s => s.path + (Vector2)s.transform.position).OrderBy(s => s));
    }

    // the player steps on the object and presses Use; the random detours of travel are seeded off
    static void Use(GameObject target)
    {
        GameManager.Instance.Player_Mine().transform.position = target.transform.position;
        World.Frames(3);
        UnityEngine.Random.InitState(0);
        Click("UseButton");
    }

    static string Mobs()
    {
        return string.Join(" ", UnityEngine.Object.FindObjectsOfType<Mob>().Select(m => m.name).OrderBy(s => s));
    }

    [Fact]
    public void LocalSaveFromCampLoadsBack()
    {
        World.Start("Base", d => { FileBasedPrefs.SetInt("money", 123); FileBasedPrefs.SetInt("bld_base", 1); });
        World.Frames(2);
        Click("ButtonSettings", "ButtonLocalSave");
        // The save file written by the button holds the gold.
        Assert.Equal(123, SavingDataClass.Load(Application.dataPath + SavingData.path).gold);
        FileBasedPrefs.SetInt("money", 0);
        Click("ButtonLocalLoad", "ButtonLoadConfirm");
        Assert.Equal(123, FileBasedPrefs.GetInt("money", 0));
        Until("Base");
    }

    [Fact]
    public void LocalLoadWithoutFileWarns()
    {
        World.Start("Base", d => FileBasedPrefs.SetInt("bld_base", 1));
        World.Frames(2);
        Click("ButtonSettings", "ButtonLocalLoad");
        Assert.Equal("No save found", World.Find("LoadNotFoundText").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Null(World.Find("LoadWarning"));
        Assert.IsAssignableFrom<System.IO.IOException>(Assert.Single(Host.Exceptions)); // the failed read, logged by the catch
    }

    [Fact]
    public void GateSavesFloorAndStairsBackRestoreIt()
    {
        GameObject gate = FloorWithGate(true);
        string kept = Kept();
        GameManager.Instance.Inventory.EquipItem(SO_ItemWeapon.Copy(ItemAssets.Sword, null));
        Character p = GameManager.Instance.Player_Mine();
        p.HP_cur = 13;
        p.AddItem(ItemDrop.ItemCopy(ItemAssets.Potion), null, false);
        string mobs = Mobs();
        int tiles = GenerationManager.Instance.GEN.tilemap_Floor.GetUsedTilesCount();
        UnityEngine.Object.FindObjectOfType<Mob>().transform.position = gate.transform.position; // a mob at the gate: in range when the floor loads back
        p.Immortal = true; // the mob at the gate strikes, before the floor is saved and when it loads back
        Use(gate);
        Until("_treasury1");
        Assert.True(DungeonSaving.HaveSave());
        Assert.Equal("floor_catacombs", PlayerPrefs.GetString("prevLocation"));
        // HP changed in the side room must give way to the 13 saved with the floor.
        p.HP_cur = 20;
        Use(GameObject.Find("Stairs"));
        Until("floor_catacombs");
        Assert.Equal(13, (int)p.HP_cur);
        // After the reload, the mob nearest the player targets the player.
        Assert.Equal(p.transform, UnityEngine.Object.FindObjectsOfType<AIController>().OrderBy(m => (m.transform.position - p.transform.position).sqrMagnitude).First()._target);
        Assert.Equal("Items/sword_01", p.Weapon.savingObjectPath);
        Assert.Contains(p.inventory, i => i && i.name == "potion_hp");
        Assert.Equal(mobs, Mobs());
        Assert.Equal(kept, Kept());
        Assert.Equal(tiles, GenerationManager.Instance.GEN.tilemap_Floor.GetUsedTilesCount());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UO_Move_to_Location>());
        Assert.Equal(0, PlayerPrefs.GetInt("helloFromGates"));
        DestroyWall_Beam beam = UnityEngine.Object.FindObjectOfType<DestroyWall_Beam>(); // still breaks the wall behind it
        // The wall tile one unit behind the beam, against its right vector.
        Vector3Int wall = Vector3Int.RoundToInt(beam.transform.position - beam.transform.right);
        beam.GetComponentInChildren<Container>().SetDamage(5f, true);
        World.Frames(2);
        Assert.Equal(Floor.TileTypes.floor, GenerationManager.Instance.GEN.floor.GetTile(wall.x, wall.y));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ResumeWithoutSavesSaysSoAndGeneratesAFloor()
    {
        string log = "";
        Action<string> sink = Debug.Sink;
        Debug.Sink = s => log += s + "\n";
        World.Start("floor_catacombs", d => FileBasedPrefs.SetInt("NeedLoading", 1));
        World.Frames(5);
        Debug.Sink = sink;
        Assert.Contains("I DONT SEE SAVES", log);
        Assert.Equal(0, FileBasedPrefs.GetInt("NeedLoading", 0));
        Assert.NotNull(GameObject.FindGameObjectWithTag("Stairs"));
    }

    [Fact]
    public void ChestOpenedInSideRoomStaysOpenAfterTripBack()
    {
        Use(FloorWithGate());
        Until("_treasury1");
        GameObject chest = GameObject.Find("Chest");
        // Placed 0.7 below the chest, within reach of attacks.
        GameManager.Instance.Player_Mine().transform.position = chest.transform.position + Vector3.down * 0.7f;
        World.Frames(60); // the camera catches up
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(chest.transform.position));
        // Up to 10 attacks, stopping as soon as the chest is destroyed.
        for (int i = 0; i < 10 && chest; i++)
        {
            Input.PressKey(KeyCode.Mouse0);
            World.Frames(20);
            Input.ReleaseKey(KeyCode.Mouse0);
            World.Frames(1);
        }
        Assert.True(chest == null, "broken by the player's attacks");
        Use(GameObject.Find("Stairs"));
        Until("floor_catacombs");
        // -1 records the chest as gone for the next visit.
        Assert.Equal(-1, PlayerPrefs.GetInt("tso_treasuryChest"));
        Use(UnityEngine.Object.FindObjectOfType<UO_Move_to_Location>().gameObject);
        Until("_treasury1");
        Assert.Null(World.Find("Chest"));
    }

    [Fact]
    public void FreshVisitResetsKeptObjects()
    {
        // A -1 left over from an earlier trip. A fresh visit writes 0 and restores the chest.
        World.Start("_treasury1", d => PlayerPrefs.SetInt("tso_treasuryChest", -1));
        World.Frames(5);
        Assert.NotNull(World.Find("Chest"));
        Assert.Equal(0, PlayerPrefs.GetInt("tso_treasuryChest"));
    }

    /// <summary>
    /// 5 raids shows the chest, 4 hides it.
    /// </summary>
    [Theory]
    [InlineData(4, false)]
    [InlineData(5, true)]
    public void ProgressGatedObjectShowsFromItsValue(int raids, bool shown)
    {
        World.Start("_treasury1", d => FileBasedPrefs.SetInt("maxRaids", raids));
        World.Frames(2);
        Assert.Equal(shown, World.Find("VeteranChest") != null);
    }

    [Fact]
    public void SaveEditorLoadsAndSavesBuildingLevel()
    {
        World.Start("saveGenerator");
        World.Frames(2);
        FileBasedPrefs.SetInt("bld_war", 2);
        FileBasedPrefs.SetInt("money", 77);
        ((SavingData)Resources.Load("Save")).CreateSave();
        Click("LoadButton");
        Assert.Equal("77", World.Find("Coins").GetComponent<UnityEngine.UI.InputField>().text);
        SaveGenerator_Item war = UnityEngine.Object.FindObjectsOfType<SaveGenerator_Item>().Single(i => i.key == "bld_war");
        Assert.Equal("2", war.textField.text);
        war.textField.Type("3");
        // Green marks both the changed field and the save button.
        Assert.Equal(Color.green, war.textField.image.color);
        Assert.Equal(Color.green, SaveGenerator_Manager.Instance.BtnSave.image.color);
        Click("SaveButton");
        // bld_war is stored at index 1 of buildingsLvls.
        Assert.Equal(3, SavingDataClass.Load(Application.dataPath + SavingData.path).buildingsLvls[1]);
    }
}
