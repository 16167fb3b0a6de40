// The map editor's scene (MapEditor: InEditor_System, InEditor_Manager, its panels and gizmos) and CUSTOM_MAP, where a map from the editor is played.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void RegisterEditor()
    {
        Add("MapEditor", BuildMapEditor);
        Add("CUSTOM_MAP", BuildCustomMap);
    }

    /// <summary>
    /// Builds the whole editor scene in one pass; sys, console and man are made before the panels
    /// because buttons given method groups such as sys.LoadFileBtn bind to that instance when the
    /// delegate is created.
    /// </summary>
    static void BuildMapEditor()
    {
        GameObject camGo = Make.Go("Main Camera");
        camGo.tag = "MainCamera";
        // A z of -10 keeps the camera in front of the tilemaps at z 0, so the orthographic view,
        // 10 units half-height, sees them.
        camGo.transform.position = new Vector3(14, 14, -10);
        Camera cam = camGo.AddComponent<Camera>();
        cam.orthographicSize = 10;
        camGo.AddComponent<SFRenderer>();
        camGo.AddComponent<InEditor_CameraController>();
        Make.Go<EventSystem>("EventSystem");

        Transform grid = Make.Go<Grid>("Grid").transform;
        // Shadows sits under the grid and is handed to the manager as shadowsParent further down.
        Transform shadows = Make.Go("Shadows", grid).transform;
        Tilemap walls = EditorTilemap("TileMap_Walls", grid);
        walls.gameObject.layer = Layers.Walls;
        walls.gameObject.AddComponent<TilemapCollider2D>();
        // Walls get tile colliders merged by the composite collider, on the Walls layer, the same
        // setup BuildCustomMap repeats for play.
        walls.gameObject.AddComponent<CompositeCollider2D>();
        // The objects and creatures roots are scene-level, not under the grid; the manager
        // receives them as ObjectsParent and CreaturesParent.
        Transform objects = Make.Go("Objects").transform;
        Transform creatures = Make.Go("Creatures").transform;
        GameObject gridObject = Make.Go("GridOverlay");
        gridObject.AddComponent<MeshFilter>();
        gridObject.AddComponent<MeshRenderer>();
        gridObject.AddComponent<GridOverlay>().GridSize = 140;
        gridObject.AddComponent<LineRenderer>();

        // sys takes the scene-wide toggles and file windows, man the tabs, palettes and gizmo
        // prefabs.
        InEditor_System sys = Make.Go<InEditor_System>("EditorSystem");
        sys.shadowsContainer = Make.Go("LightShadows").transform;
        sys.gridObject = gridObject;
        Transform ui = Make.Go<Canvas>("Canvas").transform;
        InEditor_Console console = Make.Go<InEditor_Console>("Console", ui);
        InEditor_Manager man = Make.Go("EditorManager").AddComponent<InEditor_Manager>();

        console.consoleRect = console.gameObject.AddComponent<RectTransform>();
        console.consoleContainer = Make.Go("ConsoleLines", console.transform).transform;
        console.consoleLinePrefab = Make.Prefab("ConsoleLine", p => p.AddComponent<Text>());
        // Each console button passes a direction flag to ChangeConsoleSize: true for up, false for
        // down.
        console.btn_changeState_up = Make.Button("Btn_ConsoleUp", console.transform, () => console.ChangeConsoleSize(true)).gameObject;
        console.btn_changeState_down = Make.Button("Btn_ConsoleDown", console.transform, () => console.ChangeConsoleSize(false)).gameObject;

        // top panel
        Transform top = Make.Go("TopPanel", ui).transform;
        // The New button opens the window with true, and Btn_CancelNew below closes it with false.
        sys.btn_CreateFile = Make.Button("Btn_New", top, () => sys.CreateNewFile_Show(true), "New");
        sys.btn_OpenFile = Make.Button("Btn_Open", top, sys.LoadFileBtn, "Open");
        sys.btn_SaveFile = Make.Button("Btn_Save", top, sys.SaveFileBtn, "Save");
        Make.Button("Btn_Play", top, sys.Btn_StartCurrentMap, "Play");
        sys.btn_Grid = Make.Button("Btn_Grid", top, sys.Btn_SwitchGrid, "Grid");
        sys.btn_Shadows = Make.Button("Btn_Shadows", top, sys.Btn_SwitchShadows, "Shadows");
        sys.btn_Light = Make.Button("Btn_Light", top, sys.Btn_SwitchLight, "Light");
        sys.btn_WallsBorders = Make.Button("Btn_WallsBorders", top, sys.Btn_SwitchWallsBorders, "Borders");
        sys.btn_SnapToGrid = Make.Button("Btn_SnapToGrid", top, sys.Btn_SwitchSnapToGrid, "Snap");
        sys.btn_checkColls = Make.Button("Btn_CheckColls", top, sys.Btn_SwitchCheckColls, "Collisions");
        sys.btn_enableCursor = Make.Button("Btn_Cursor", top, sys.Btn_EnableCursorMod, "Cursor");
        // Axis modes are numbered 1 for move, 2 for rotate and 3 for scale.
        sys.btn_axisMove = Make.Button("Btn_Move", top, () => sys.Btn_ChangeAxisMod(1), "Move");
        sys.btn_axisRotate = Make.Button("Btn_Rotate", top, () => sys.Btn_ChangeAxisMod(2), "Rotate");
        sys.btn_axisScale = Make.Button("Btn_Scale", top, () => sys.Btn_ChangeAxisMod(3), "Scale");
        InEditor_HideButtons_TopPanel hide = top.gameObject.AddComponent<InEditor_HideButtons_TopPanel>();
        hide.btn_CloseAllButtons = Make.Button("Btn_CloseAll", top, null, "X").gameObject;
        // Only the file buttons form a hide group; it sits at index 0 of hide.buttons, the index
        // the File button passes to ShowButtons, so a group inserted ahead of it would be shown
        // instead.
        HideButtons fileGroup = new HideButtons { hideButtons = new[] { sys.btn_CreateFile, sys.btn_OpenFile, sys.btn_SaveFile } };
        fileGroup.globalButton = Make.Button("Btn_File", top, () => hide.ShowButtons(0), "File");
        hide.buttons = new List<HideButtons> { fileGroup };

        // new map, load and save windows
        sys.newFileUI = Make.Go("NewMapWindow", ui);
        sys.newFile_SizeX = Make.Go<Dropdown>("SizeX", sys.newFileUI.transform);
        sys.newFile_SizeY = Make.Go<Dropdown>("SizeY", sys.newFileUI.transform);
        TilesDropdown(sys.newFileUI.transform);
        Make.Button("Btn_Create", sys.newFileUI.transform, sys.CreateNewFile_Confirm, "Create");
        Make.Button("Btn_CancelNew", sys.newFileUI.transform, () => sys.CreateNewFile_Show(false), "Cancel");
        sys.ui_LoadFile_Window = Make.Go("LoadMapWindow", ui);
        sys.ui_LoadFile_mapsContainer = Make.Go("MapsList", sys.ui_LoadFile_Window.transform).transform;
        // Each map entry is a button with a Title text inside it; the button gets no click action
        // here.
        sys.ui_LoadFile_MapItemPrefab = Make.Prefab("MapItem", p => Make.Text("Title", Make.Button("Btn_LoadMap", p.transform, null).transform));
        sys.ui_LoadFile_WarningText = Make.Text("LoadWarning", sys.ui_LoadFile_Window.transform);
        Make.Button("Btn_CloseLoad", sys.ui_LoadFile_Window.transform, sys.LoadFileClose, "Close");
        sys.ui_SaveFile_Window = Make.Go("SaveMapWindow", ui);
        sys.ui_SaveFile_MapTitle = Make.Go<InputField>("MapTitle", sys.ui_SaveFile_Window.transform);
        sys.ui_SaveFile_OverwriteOldMap = Make.Go<Toggle>("Overwrite", sys.ui_SaveFile_Window.transform);
        sys.ui_SaveFile_WarningText = Make.Text("SaveWarning", sys.ui_SaveFile_Window.transform);
        Make.Button("Btn_ConfirmSave", sys.ui_SaveFile_Window.transform, sys.SaveFileConfirm, "Save");
        Make.Button("Btn_CloseSave", sys.ui_SaveFile_Window.transform, sys.SaveFileClose, "Close");

        // left panel: tabs, brushes, tiles, objects, creatures
        Transform left = Make.Go("LeftPanel", ui).transform;
        string[] tabs = { "Tiles", "Objects", "Creatures" };
        man.AllTabs = new Button[tabs.Length];
        man.TabsBody = new GameObject[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            // The copy gives each lambda its own value; capturing i would leave every tab calling
            // SelectTab(3), the loop's final value.
            int index = i;
            man.AllTabs[i] = Make.Button("Tab_" + tabs[i], left, () => man.SelectTab(index));
            Make.Image("Icon", man.AllTabs[i].transform);
            man.TabsBody[i] = Make.Go(tabs[i] + "Body", left);
        }
        man.brushButtons = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            // Brush buttons are named 1 to 4 but pass 0 to 3; they live in the Tiles body,
            // TabsBody[0].
            man.brushButtons[i] = Make.Button("Brush_" + (i + 1), man.TabsBody[0].transform, () => man.SwitchBrushSize(index));
        }
        man.TileButtonParent = Make.Go("TileButtons", man.TabsBody[0].transform).transform;
        Dropdown objTabs = Make.Go<Dropdown>("ObjectsDropdown", man.TabsBody[1].transform);
        // Option order matches the four object lists set below (System, Containers, Environment,
        // Lighting); the listener ignores v and hands over the dropdown itself.
        objTabs.AddOptions(new List<string> { "System", "Containers", "Environment", "Lighting" });
        objTabs.onValueChanged.AddListener(v => man.DD_ChangeObjectTab(objTabs));
        man.ObjButtonParent = Make.Go("ObjectButtons", man.TabsBody[1].transform).transform;
        Dropdown mobTabs = Make.Go<Dropdown>("CreaturesDropdown", man.TabsBody[2].transform);
        // Order matches MobsCatacombs, MobsCrypt, MobsPrison and MobsTomb below; only Catacombs
        // holds a creature, the rat.
        mobTabs.AddOptions(new List<string> { "Catacombs", "Crypt", "Prison", "Tomb" });
        mobTabs.onValueChanged.AddListener(v => man.DD_ChangeCreaturesTab(mobTabs));
        man.CreaturesButtonParent = Make.Go("CreatureButtons", man.TabsBody[2].transform).transform;
        man.TileButtonPrefab = Make.Prefab("TileButton", p =>
        {
            p.AddComponent<Image>();
            p.AddComponent<Button>();
            Make.Go<RectTransform>("Icon", p.transform).gameObject.AddComponent<Image>();
        });

        // the manager's data
        man.tilemap_FloorPrefab = Make.Prefab("TileMap_Floor", p => { p.AddComponent<Tilemap>(); p.AddComponent<TilemapRenderer>(); }).GetComponent<Tilemap>();
        man.tilemap_Walls = walls;
        man.shadowsParent = shadows;
        man.shadowPrefab = Make.Prefab("WallShadow", p => p.AddComponent<SpriteRenderer>().sprite = Make.Sprite("wall_shadow"));
        man.ObjectsParent = objects;
        man.CreaturesParent = creatures;
        // JsonUtility builds a fresh map from the empty object, so every field keeps its default
        // or initializer value.
        man.CurrentMap = JsonUtility.FromJson<PocketRoguesMap>("{}");
        // A copy, so changes to the manager's list leave GameAssets.EditorTiles untouched; element
        // 1 below is Wall_Stone, the same index the new-map dropdown preselects.
        man.tilesList = new List<InEditor_Tile>(GameAssets.EditorTiles);
        man.defaultTile = GameAssets.EditorTiles[1];
        man.ObjectsSystem = new List<GameObject> { GameAssets.EditorSpawnPoint, GameAssets.EditorRandomSpawnPoint };
        man.ObjectsContainers = new List<GameObject> { GameAssets.EditorBarrel };
        man.ObjectsEnvironment = new List<GameObject>();
        man.ObjectsLighting = new List<GameObject>();
        man.MobsCatacombs = new List<GameObject> { GameAssets.EditorRat };
        man.MobsCrypt = new List<GameObject>();
        man.MobsPrison = new List<GameObject>();
        man.MobsTomb = new List<GameObject>();
        // One bit per layer: layer 25 adds 1 << 25, which is 33554432, so spawn points join
        // obstacles and mobs as pickable objects.
        man.selectableObjects = (1 << Layers.Obstacles) | (1 << Layers.Mobs) | (1 << GameAssets.EditorObjectsLayer);
        man.SelectionZoneMaterial = new Material((Shader)null) { name = "SelectionZone" };
        man.brushPrefab = Make.Prefab("Brush", p => p.AddComponent<SpriteRenderer>().sprite = Make.Sprite("brush"));
        man.SelectorPrefab = Make.Prefab("Selector", p =>
        {
            InEditor_ObjSelector s = p.AddComponent<InEditor_ObjSelector>();
            s.lt = Make.Go("lt", p.transform).transform;
            s.rt = Make.Go("rt", p.transform).transform;
            s.ld = Make.Go("ld", p.transform).transform;
            s.rd = Make.Go("rd", p.transform).transform;
        });
        // Move and scale gizmos share one builder; the rotation gizmo has a single ring handle
        // instead of X, Y and XY handles.
        man.MoveAxisPrefab = AxisPrefab<InEditor_DragAxis>("MoveAxis");
        man.ScaleAxisPrefab = AxisPrefab<InEditor_DragAxisScale>("ScaleAxis");
        man.RotationAxisPrefab = Make.Prefab("RotationAxis", p =>
        {
            InEditor_DragAxisRot rot = p.AddComponent<InEditor_DragAxisRot>();
            // The ring handle sits 1.5 units right of the pivot with a 0.4 by 0.4 box and is
            // linked back to its rot component.
            rot.sr_Axis = AxisHandle<InEditor_DragAxisRotHandler>(p.transform, "Ring", new Vector2(1.5f, 0), new Vector2(0.4f, 0.4f));
            rot.sr_Axis.GetComponent<InEditor_DragAxisRotHandler>().Axis = rot;
        });
        man.DebugMessages = true;
    }

    static Tilemap EditorTilemap(string name, Transform parent)
    {
        Tilemap map = Make.Go<Tilemap>(name, parent);
        map.gameObject.AddComponent<TilemapRenderer>();
        // Shifting by half a cell centers cells on whole coordinates: cell (0,0) covers -0.5 to
        // 0.5 instead of 0 to 1.
        map.transform.localPosition = new Vector3(-0.5f, -0.5f, 0);
        return map;
    }

    /// <summary>
    /// Builds the default-tile picker of the new-map window; the icon button opens the list, and
    /// selectedTile 1 matches the manager's defaultTile.
    /// </summary>
    static void TilesDropdown(Transform parent)
    {
        InEditor_TilesDropdown dd = Make.Go("DefaultTile", parent).AddComponent<InEditor_TilesDropdown>();
        Make.Image("Icon", dd.transform);
        dd.gameObject.AddComponent<Button>().onClick.AddListener(dd.ShowDropdown);
        dd._dd = Make.Go("TilesList", dd.transform);
        dd.dButPrefab = Make.Prefab("TileItem", p =>
        {
            p.AddComponent<Image>();
            p.AddComponent<Button>();
            Make.Image("Icon", p.transform);
        });
        dd.colorSelected = Color.white;
        dd.colorNotSelected = Color.grey;
        dd.selectedTile = 1;
    }

    // Move or scale gizmo: X, Y and XY handles the mouse drags (OnMouseDown/Drag/Up).
    static GameObject AxisPrefab<T>(string name) where T : MonoBehaviour
    {
        // Handles sit at (1,0) for X, (0,1) for Y and (0.35,0.35) for XY, each with a box sized to
        // its arm; the two bools tell a handle which axes it drives.
        return Make.Prefab(name, p =>
        {
            T axis = p.AddComponent<T>();
            SpriteRenderer x = Handle(p.transform, axis, "AxisX", new Vector2(1, 0), new Vector2(1, 0.3f), true, false);
            SpriteRenderer y = Handle(p.transform, axis, "AxisY", new Vector2(0, 1), new Vector2(0.3f, 1), false, true);
            SpriteRenderer xy = Handle(p.transform, axis, "AxisXY", new Vector2(0.35f, 0.35f), new Vector2(0.3f, 0.3f), true, true);
            InEditor_DragAxis move = axis as InEditor_DragAxis;
            InEditor_DragAxisScale scale = axis as InEditor_DragAxisScale;
            // The move branch is taken whenever the as cast to InEditor_DragAxis succeeds;
            // otherwise the component is used as InEditor_DragAxisScale.
            if (move != null)
            {
                move.sensitivity = 1;
                move.sr_AxisX = x;
                move.sr_AxisY = y;
                move.sr_AxisXY = xy;
            }
            else
            {
                scale.sensitivity = 1;
                scale.sr_AxisX = x;
                scale.sr_AxisY = y;
                scale.sr_AxisXY = xy;
            }
        });
    }

    static SpriteRenderer Handle(Transform parent, MonoBehaviour axis, string name, Vector2 pos, Vector2 size, bool ax, bool ay)
    {
        // Chooses the handler type by the gizmo's runtime type, the same test AxisPrefab makes,
        // and wires the handler back to it with its axis flags.
        if (axis is InEditor_DragAxis)
        {
            InEditor_DragAxisHandler h = AxisHandle<InEditor_DragAxisHandler>(parent, name, pos, size).GetComponent<InEditor_DragAxisHandler>();
            h.Axis = (InEditor_DragAxis)axis;
            h.AxisX = ax;
            h.AxisY = ay;
            return h.GetComponent<SpriteRenderer>();
        }
        InEditor_DragAxisScaleHandler s = AxisHandle<InEditor_DragAxisScaleHandler>(parent, name, pos, size).GetComponent<InEditor_DragAxisScaleHandler>();
        s.Axis = (InEditor_DragAxisScale)axis;
        s.AxisX = ax;
        s.AxisY = ay;
        return s.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Each handle gets a box collider, which Unity's mouse events on the handle need, and a sprite
    /// named after the handle, such as AxisX.
    /// </summary>
    static SpriteRenderer AxisHandle<T>(Transform parent, string name, Vector2 pos, Vector2 size) where T : MonoBehaviour
    {
        GameObject go = Make.Go(name, parent);
        go.transform.localPosition = pos;
        go.layer = 5;
        go.AddComponent<BoxCollider2D>().size = size;
        // The handler is added before the renderer; callers read it back with GetComponent on the
        // same GameObject.
        go.AddComponent<T>();
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = Make.Sprite(name);
        return sr;
    }

    static void BuildCustomMap()
    {
        // Starts from the kit's gameplay scene and adds the map-specific parts.
        GameManager gm = Kit.Gameplay();
        // the kit's generation holder, idle on a drawn map (the minimap asks it for the floor), as in the side rooms
        Make.Go<GenerationManager>("Generation", gm.transform).generateOnStart = false;
        Transform grid = Make.Go<Grid>("Grid").transform;
        // Same offset and colliders as the editor's walls, so a cell drawn in the editor lands at
        // the same position when played.
        Tilemap walls = EditorTilemap("TileMap_Walls", grid);
        walls.gameObject.layer = Layers.Walls;
        walls.gameObject.AddComponent<TilemapCollider2D>();
        walls.gameObject.AddComponent<CompositeCollider2D>();
        CustomMapManager cmm = Make.Go("CustomMapManager").AddComponent<CustomMapManager>();
        cmm.tilemap_Walls = walls;
        cmm.tilemap_FloorPrefab = Make.Prefab("TileMap_Floor", p => { p.AddComponent<Tilemap>(); p.AddComponent<TilemapRenderer>(); }).GetComponent<Tilemap>();
        cmm.characters = Kit.Characters;
        // The custom map gets the same four tiles, in the same order, as the editor.
        cmm.allTiles = new List<InEditor_Tile>(GameAssets.EditorTiles);
    }
}
