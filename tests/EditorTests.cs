// The map editor's scene (MapEditor) driven by clicks, the mouse and keys, then its map played in CUSTOM_MAP.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EditorTests
{
    static InEditor_Manager Man { get { return InEditor_Manager.Instance; } }

    /// <summary>
    /// Maps are saved under World.Data; the save test expects the folder not to exist until a save
    /// succeeds.
    /// </summary>
    static string MapsFolder { get { return Path.Combine(World.Data, "Data", "PocketRogues Data", "CustomMaps"); } }

    // A new Tiny map (16 cells a side) with a 4x4 floor painted by the biggest brush around (12,12).
    static void NewMapWithFloor()
    {
        World.Start("MapEditor");
        World.Frames(2);
        Commands.Click("Btn_New");
        Commands.Click("Btn_Create");
        Commands.Click("TileButton(Clone)");
        Commands.Click("Brush_4");
        ClickAt(12, 12);
    }

    static void Mouse(float x, float y)
    {
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, y)));
        World.Frames(1);
    }

    static void Press(bool down)
    {
        // Button 0 is the left mouse button.
        Input.SetMouseButton(0, down);
        World.Frames(1);
    }

    static void ClickAt(float x, float y)
    {
        Mouse(x, y);
        Press(true);
        // A click is a press and a release, one frame each.
        Press(false);
    }

    // The first brush of a tab (Objects dropdown: 0 System = spawn point, 1 Containers = barrel; Creatures: the rat).
    static void Pick(string tab, int dropdown = 0)
    {
        Commands.Click(tab);
        if (dropdown > 0)
            World.Find("ObjectsDropdown").GetComponent<Dropdown>().value = dropdown;
        Commands.Click("TileButton(Clone)");
    }

    [Fact]
    public void NewMapHasItsBorderAndTilesPaintOnlyInside()
    {
        NewMapWithFloor();
        Commands.Click("Brush_1");
        // A floor click on the border must leave the border's wall, which 622 checks.
        ClickAt(3, 3);
        Commands.Click("TileButton(Clone)#2");
        // The second tile button, a wall, is painted inside the floor.
        ClickAt(13, 13);

        Assert.Equal(28, Man.CurrentMap.SizeX);
        Assert.Equal("Floor_Stone", Man.CurrentMap.Map[12, 12].name);
        Assert.Equal("floor_stone", Man.tilemap_Floor[0].GetTile(new Vector3Int(14, 14, 0)).name);
        Assert.Null(Man.tilemap_Walls.GetTile(new Vector3Int(14, 14, 0)));
        Assert.Equal("Wall_Stone", Man.CurrentMap.Map[3, 3].name);
        Assert.Equal("Wall_Stone", Man.CurrentMap.Map[15, 15].name);
        Assert.Equal("Wall_Stone", Man.CurrentMap.Map[13, 13].name);
    }

    [Fact]
    public void ObjectOrCreatureOnAnOccupiedCellIsRefused()
    {
        NewMapWithFloor();
        Pick("Tab_Objects", 1);
        ClickAt(13, 13);
        // 13.4 falls in the same cell as the barrel at 13, so the second barrel is refused. The
        // rat at 13.3, 13.2 is refused the same way.
        ClickAt(13.4f, 13);
        Pick("Tab_Creatures");
        ClickAt(13.3f, 13.2f);
        ClickAt(11, 11);

        Assert.Equal(new[] { new Vector3(13, 13, 0) }, Man.ObjectsParent.Cast<Transform>().Select(t => t.position));
        Assert.Equal(new[] { new Vector3(11, 11, 0) }, Man.CreaturesParent.Cast<Transform>().Select(t => t.position));
    }

    [Fact]
    public void SelectedObjectMovesByItsGizmoAndTurnsByR()
    {
        NewMapWithFloor();
        Pick("Tab_Objects", 1);
        ClickAt(12, 13);
        Commands.Click("Btn_Cursor");
        // With the cursor tool, a click selects the barrel for the gizmo.
        ClickAt(12, 13);
        Commands.Click("Btn_Move");
        Mouse(13, 13);
        Press(true);
        Mouse(14, 14);
        Press(false);
        // R turns the selection by 90 degrees.
        Commands.Key("R", 1);

        Transform barrel = Man.ObjectsParent.GetChild(0);
        Assert.Equal(new Vector3(13, 13, 0), barrel.position);
        Assert.Equal(90f, barrel.eulerAngles.z, 3);
        Assert.Single(Man.SelectedObjects);
    }

    [Fact]
    public void ViewTogglesHideGridAndShadowsAndDimTheLight()
    {
        NewMapWithFloor();
        Commands.Click("Btn_Grid");
        Commands.Click("Btn_Shadows");
        Commands.Click("Btn_Light");

        Assert.Null(World.Find("GridOverlay"));
        Assert.False(Man.shadowsParent.gameObject.activeSelf);
        Assert.Equal(InEditor_System.Instance.customLightColor, Camera.main.GetComponent<SFRenderer>()._ambientLight);
    }

    [Fact]
    public void SaveRefusesAShortNameThenTheSavedMapLoadsBack()
    {
        NewMapWithFloor();
        Pick("Tab_Objects", 1);
        ClickAt(13, 13);
        Commands.Click("Btn_Save");
        // "abc" is 3 characters, under the 6-character minimum the warning states.
        Commands.Type("MapTitle", "abc");
        Commands.Click("Btn_ConfirmSave");
        Assert.Equal("Имя файла должно содержать не менее 6 символов", World.Find("SaveWarning").GetComponent<Text>().text);
        Assert.False(Directory.Exists(MapsFolder));
        Commands.Type("MapTitle", "MyDungeon");
        Commands.Click("Btn_ConfirmSave");
        // A fresh map with no objects shows that the load, not leftovers, brings the barrel back.
        Commands.Click("Btn_New");
        Commands.Click("Btn_Create");
        Assert.Equal(0, Man.ObjectsParent.childCount);

        Commands.Click("Btn_Open");
        Assert.Equal("MyDungeon.prm", World.Find("Title").GetComponent<Text>().text);
        Commands.Click("Btn_LoadMap");
        Assert.Equal(new[] { "MyDungeon.prm" }, Directory.GetFiles(MapsFolder).Select(Path.GetFileName));
        Assert.Equal("Floor_Stone", Man.CurrentMap.Map[12, 12].name);
        Assert.Equal(new Vector3(13, 13, 0), Man.ObjectsParent.GetChild(0).position);
    }

    [Fact]
    public void AutosavedBackupComesBackWhenTheEditorOpens()
    {
        NewMapWithFloor();
        Pick("Tab_Objects");
        ClickAt(13, 13);
        Commands.Click("Btn_Play");
        // Opening the editor again after Play brings back the autosaved backup.
        SceneManager.LoadScene("MapEditor");
        World.Frames(2);

        // The first autosave is _backup1, with index 1.
        Assert.True(File.Exists(Path.Combine(MapsFolder, "_backup1.prm")));
        Assert.Equal(1, FileBasedPrefs.GetInt("mapAutosavingIndex"));
        Assert.Equal("Floor_Stone", Man.CurrentMap.Map[12, 12].name);
        // InstanceS can hold destroyed spawn points, so only the live one is counted.
        Assert.Equal(new Vector3(13, 13, 0), InEditor_SpawnPosition.InstanceS.Single(g => g != null).transform.position);
    }

    [Fact]
    public void PlayPutsTheCharacterAtTheSpawnPointAndThePlacedRatFights()
    {
        NewMapWithFloor();
        Pick("Tab_Objects");
        ClickAt(13, 13);
        Pick("Tab_Creatures");
        ClickAt(11, 11);
        // Set before Play so the custom map runs with PC input.
        PlayerPrefs.SetInt("input", 3);
        Commands.Click("Btn_Play");
        World.Frames(2);

        Character p = Object.FindObjectOfType<Character>();
        Assert.Equal("CUSTOM_MAP", World.Scene);
        Assert.Equal(new Vector3(13, 13, 0), p.transform.position);
        Assert.Equal("floor_stone", Object.FindObjectOfType<CustomMapManager>().tilemap_Floor[0].GetTile(new Vector3Int(12, 12, 0)).name);
        // Three seconds let the rat from 11,11 reach the player at 13,13 and bite.
        World.Frames(180);
        Assert.True(p.HP_cur < p.HP_max, "bitten by the rat");
        Commands.Key("F", 1);
        // Up to six swings until the rat is gone.
        for (int i = 0; i < 6 && Object.FindObjectOfType<Mob>(); i++)
        {
            Commands.Key("Mouse0", 2);
            World.Frames(30);
        }
        Assert.Null(Object.FindObjectOfType<Mob>());
        Assert.True(p.xp_cur > 0, "XP for the rat");
    }
}
