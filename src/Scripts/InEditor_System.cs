/*
 * Drives the map editor's top-level UI: creating, listing, loading and saving map files, the
 * toggle buttons, and rotating backups. The map itself lives in
 * InEditor_Manager.Instance.CurrentMap. Loading replaces it from a file and unpacks tiles, objects
 * and spawns before a redraw. Saving runs the PrepareToSave steps and writes the JSON as bytes.
 * Start works in a fixed order: UI reset, stored preferences, button colors, grid, newest backup,
 * then shadows and light. Backups are written on quit, on scene unload and before play-testing.
 * PR_Editor sends messages to the Unity log and the on-screen console.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InEditor_System : MonoBehaviour {

    public static InEditor_System Instance;
    readonly string path_defFolder = @"PocketRogues Data/";
    readonly string path_defMapsFolder = @"CustomMaps/";
    readonly string mapsExtension = ".prm";
    string path_defDirectory { get { return Application.dataPath; } }
    /// <summary>
    /// Folder holding every map file: dataPath, then the data folder, then the maps folder; list,
    /// load, save and backup paths are all built from it.
    /// </summary>
    string Path_MapsFolder { get { return Path.Combine(path_defDirectory, path_defFolder, path_defMapsFolder); } }


    #region Fields For Editor Settings
    [Header("Top Panel")]
    public Button btn_CreateFile = null;
    public Button btn_OpenFile, btn_SaveFile;

    [Header("CreateNewFile UI")]
    public GameObject newFileUI;
    public Dropdown newFile_SizeX, newFile_SizeY;

    /// <summary>
    /// Integer value of each MapSizes entry, in the same order as the dropdown options, so a
    /// dropdown's selected index looks up its size directly.
    /// </summary>
    List<int> mapSizes;

    [Header("Load Map UI")]
    public GameObject ui_LoadFile_Window;
    public Transform ui_LoadFile_mapsContainer;
    public GameObject ui_LoadFile_MapItemPrefab;
    public Text ui_LoadFile_WarningText;

    [Header("Save Map UI")]
    public GameObject ui_SaveFile_Window;
    public InputField ui_SaveFile_MapTitle;
    public Toggle ui_SaveFile_OverwriteOldMap;
    public Text ui_SaveFile_WarningText;

    public Transform shadowsContainer;
    [Header("Lighting")]
    public Color defaultLightColor = Color.white, customLightColor = Color.grey;

    [Header("Other Buttons")]
    public Button btn_Grid;
    public GameObject gridObject;
    public Button btn_Shadows;
    public Button btn_Light;
    public Button btn_WallsBorders, btn_SnapToGrid, btn_checkColls, btn_enableCursor, btn_axisMove, btn_axisRotate, btn_axisScale;
    public Color btnColor_On = Color.white, btnColor_Off = Color.grey;
    #endregion

    #region SwitchingModes
    /// <summary>
    /// Toggle states; only this class changes them, through the Btn_Switch methods and
    /// LoadEditorPrefs.
    /// </summary>
    public bool showGrid { get; private set; }
    public bool generateLight { get; private set; }
    public bool wallsBorders { get; private set; }
    public bool autoupdateShadows { get; private set; }
    public bool snapToGrid { get; private set; }
    public bool checkObjColls { get; private set; }
    #endregion

    #region Functions
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // Fixed updates do not run at a time scale of 0, and GenerateSFSS_AfterUpdateCC waits on
        // them, so time is set running before that coroutine can start.
        Time.timeScale = 1f;

        InitializeNewFile_DDs();
        CreateNewFile_Show(false);

        LoadFileClose();
        LoadFile_ShowWarning("");
        // Saving stays disabled until a map is created or loaded; LoadAutosave below turns it back
        // on when a backup loads.
        btn_SaveFile.interactable = false;
        SaveFileClose();
        SaveFile_ShowWarning("");

        // Preferences must be read before the button colors and grid state below, which are all
        // set from them.
        LoadEditorPrefs();
        btn_Grid.image.color = showGrid ? btnColor_On : btnColor_Off;
        btn_Shadows.image.color = autoupdateShadows ? btnColor_On : btnColor_Off;
        btn_Light.image.color = generateLight ? btnColor_On : btnColor_Off;
        btn_WallsBorders.image.color = wallsBorders ? btnColor_On : btnColor_Off;
        btn_SnapToGrid.image.color = snapToGrid ? btnColor_On : btnColor_Off;
        btn_checkColls.image.color = checkObjColls ? btnColor_On : btnColor_Off;
        // Going through Btn_ChangeAxisMod sets the three axis buttons and the manager together; if
        // the manager already holds that mode, the method switches it to 0.
        Btn_ChangeAxisMod(FileBasedPrefs.GetInt("editor_axisMod", 0));

        gridObject.SetActive(showGrid);
        // Draws nothing unless CurrentMap already exists with a positive size.
        Grid_CreateBorders();

        // Loads the newest backup if its file exists and restores the camera saved with it.
        LoadAutosave();

        if (autoupdateShadows)
            InEditor_Manager.Instance.RegenerateShadows();
        InEditor_Manager.Instance.UpdateMobsShadows();

        // The light is built in a coroutine because the walls' composite collider may have no
        // paths yet at this point.
        if (generateLight)
            StartCoroutine(GenerateSFSS_AfterUpdateCC());

        // A backup is written whenever a scene unloads; OnDestroy removes this handler.
        SceneManager.sceneUnloaded += OnExitFromEditor;
    }

    void InitializeNewFile_DDs()
    {
        List<Dropdown.OptionData> temp = new List<Dropdown.OptionData>();
        mapSizes = new List<int>();

        // One option per MapSizes entry, labelled with name and value, so an entry Foo of value n
        // reads "Foo (n)".
        foreach (MapConstants.MapSizes item in (MapConstants.MapSizes[])Enum.GetValues(typeof(MapConstants.MapSizes)))
        {
            temp.Add(new Dropdown.OptionData(item.ToString() + " (" + ((int)item).ToString() + ")"));
            mapSizes.Add((int)item);
        }

        newFile_SizeX.ClearOptions();
        newFile_SizeX.AddOptions(temp);
        newFile_SizeY.ClearOptions();
        newFile_SizeY.AddOptions(temp);
    }
    public void CreateNewFile_Show(bool show)
    {
        newFileUI.SetActive(show);
    }
    public void CreateNewFile_Confirm()
    {
        CreateNewFile_Map();
    }

    void CreateNewFile_Map()
    {
        Debug.Log("Size: " + mapSizes[newFile_SizeX.value]);

        // The old map's shadows and placed objects are cleared before CurrentMap is replaced, so
        // none of them outlive it.
        InEditor_Manager.Instance.ResetShadows();
        InEditor_Manager.Instance.RemoveAllObjects();

        // Width and height come from the two dropdown indexes looked up in mapSizes; the new map
        // is filled with the manager's default tile.
        InEditor_Manager.Instance.CurrentMap = new PocketRoguesMap(mapSizes[newFile_SizeX.value], mapSizes[newFile_SizeY.value], InEditor_Manager.Instance.defaultTile);


        InEditor_Manager.Instance.RedrawMap();


        btn_SaveFile.interactable = true;

        CreateNewFile_Show(false);
    }

    public void LoadFileBtn()
    {
        ui_LoadFile_Window.SetActive(true);
        LoadFile_UpdateList();
    }
    public void LoadFile_ShowWarning(string warningText)
    {
        if (string.IsNullOrEmpty(warningText))
        {
            ui_LoadFile_WarningText.gameObject.SetActive(false);
            return;
        }

        ui_LoadFile_WarningText.gameObject.SetActive(true);
        ui_LoadFile_WarningText.text = warningText;
    }
    public void LoadFileClose()
    {
        ui_LoadFile_Window.SetActive(false);
    }
    public void LoadFile_UpdateList()
    {
        InEditor_Manager.DestroyChildsAfter(ui_LoadFile_mapsContainer);

        foreach (string path in GetListOfMaps())
        {
            GameObject temp = Instantiate(ui_LoadFile_MapItemPrefab, ui_LoadFile_mapsContainer);
            temp.GetComponentInChildren<Text>().text = GetFileNameFromPath(path, true);

            // Each foreach iteration has its own path variable, so every button's lambda loads its
            // own file.
            temp.GetComponentInChildren<Button>().onClick.AddListener(() => LoadFile_Function(path));
        }
    }
    public List<string> GetListOfMaps()
    {
        // Lists every file in the maps folder, whatever its extension; Directory.EnumerateFiles
        // throws if the folder is missing, and only SaveMap creates it.
        return new List<string>(Directory.EnumerateFiles(Path_MapsFolder));
    }

    public void LoadFile_Function(string path)
    {
        try
        {
            PR_Editor.Log("Try load file: " + path);

            InEditor_Manager.Instance.ResetShadows();
            InEditor_Manager.Instance.RemoveAllObjects();

            // Deserialize turns the file bytes back into the JSON string that SaveMap wrote with
            // SerializeToByteArray, and JsonUtility builds a fresh map from it.
            InEditor_Manager.Instance.CurrentMap = JsonUtility.FromJson<PocketRoguesMap>(File.ReadAllBytes(path).Deserialize<string>());


            // Hands the map the zPos of each entry in the manager's sortedList, in list order,
            // before anything is unpacked.
            int[] deeps = new int[InEditor_Manager.Instance.sortedList.Count];
            for (int i = 0; i < deeps.Length; i++)
            {
                if (InEditor_Manager.Instance.sortedList != null)
                    deeps[i] = InEditor_Manager.Instance.sortedList[i].zPos;
            }
            InEditor_Manager.Instance.CurrentMap.SetDeeps(deeps);


            // Unpacking order is tiles from the wrapper, then objects, then spawn positions, and
            // only after that a redraw.
            InEditor_Manager.Instance.CurrentMap.LoadMapFromWrapper();
            InEditor_Manager.Instance.CurrentMap.LoadObjects(unloadAfter: true);
            InEditor_Manager.Instance.CurrentMap.LoadSpawnPositions();

            InEditor_Manager.Instance.RedrawMap();


            // The title field gets the name without its extension, so saving again targets the
            // same file.
            ui_SaveFile_MapTitle.text = GetFileNameFromPath(path, false);

            btn_SaveFile.interactable = true;

            LoadFileClose();
        }
        catch (Exception ex)
        {
            // Failures are only logged through PR_Editor, which prints nothing when debug messages
            // are off; objects and shadows removed before the failure stay removed.
            PR_Editor.LogWarning(ex.ToString());
        }
    }
    static string GetFileNameFromPath(string path, bool withExtension)
    {
        try
        {
            // Keeps the text after the last '/': ".../CustomMaps/arena01.prm" gives "arena01.prm",
            // or "arena01" when withExtension is false.
            string[] splitted = path.Split('/');
            string fileName = splitted[splitted.Length - 1];

            if (withExtension)
                return fileName;
            else
                return fileName.Replace(".prm", "");
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex);
            return "_ERROR_FILE_";
        }
    }

    public void SaveFileBtn()
    {
        // The save window opens only when a map exists.
        if (InEditor_Manager.Instance.CurrentMap != null)
            ui_SaveFile_Window.SetActive(true);
    }
    public void SaveFile_ShowWarning(string warningText)
    {
        if (string.IsNullOrEmpty(warningText))
        {
            ui_SaveFile_WarningText.gameObject.SetActive(false);
            return;
        }

        ui_SaveFile_WarningText.gameObject.SetActive(true);
        ui_SaveFile_WarningText.text = warningText;
    }
    public void SaveFileClose()
    {
        ui_SaveFile_Window.SetActive(false);
    }

    public void SaveFileConfirm()
    {
        PR_Editor.Log("File in [" + Path.Combine(Path_MapsFolder, ui_SaveFile_MapTitle.text + mapsExtension) + "] is already exits: " + File.Exists(Path.Combine(Path_MapsFolder, ui_SaveFile_MapTitle.text + mapsExtension)));

        // Checks run in order: empty title, title under 6 characters, then an existing file with
        // the overwrite toggle off. The first check that fails shows its warning and stops the
        // save; for example, "abc" stops at the length check.
        if (string.IsNullOrEmpty(ui_SaveFile_MapTitle.text))
        {
            SaveFile_ShowWarning("Имя файла не может быть пустым");
            return;
        }

        if (ui_SaveFile_MapTitle.text.Length < 6)
        {
            SaveFile_ShowWarning("Имя файла должно содержать не менее 6 символов");
            return;
        }

        if (File.Exists(Path.Combine(Path_MapsFolder, ui_SaveFile_MapTitle.text + mapsExtension)) && ui_SaveFile_OverwriteOldMap.isOn == false)
        {
            SaveFile_ShowWarning("Файл с таким названием уже существует");
            return;
        }

        SaveMap(ui_SaveFile_MapTitle.text);
    }

    void SaveMap(string filename)
    {
        try
        {
            // The three PrepareToSave calls run before the JSON is produced and mirror the three
            // Load calls in LoadFile_Function.
            InEditor_Manager.Instance.CurrentMap.PrepareToSaveMap();
            InEditor_Manager.Instance.CurrentMap.PrepareToSaveObjects();
            InEditor_Manager.Instance.CurrentMap.PrepareToSaveSpawnPositions();



            PR_Editor.Log("Application.dataPath: " + Application.dataPath);
            PR_Editor.Log("Application.persistentDataPath: " + Application.persistentDataPath);
            PR_Editor.Log("Application.streamingAssetsPath: " + Application.streamingAssetsPath);

            // Creates the data folder and then the maps folder if either is missing.
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(path_defDirectory, path_defFolder));
            if (!directoryInfo.Exists)
            {
                PR_Editor.Log("PATH " + Path.Combine(path_defDirectory, path_defFolder) + " not exist; try create");
                directoryInfo.Create();
            }

            directoryInfo = new DirectoryInfo(Path_MapsFolder);
            if (!directoryInfo.Exists)
            {
                PR_Editor.Log("PATH " + (Path_MapsFolder) + " not exist; try create");
                directoryInfo.Create();
            }

            Debug.Log("Try write json: " + JsonUtility.ToJson(InEditor_Manager.Instance.CurrentMap));

            string json = JsonUtility.ToJson(InEditor_Manager.Instance.CurrentMap);
            // Writes filename plus .prm into the maps folder and replaces any file of that name;
            // the overwrite check lives only in SaveFileConfirm, so backups always overwrite.
            File.WriteAllBytes(Path.Combine(Path_MapsFolder, filename + mapsExtension), json.SerializeToByteArray());


            SaveFile_ShowWarning("");
            SaveFileClose();

            PR_Editor.Log("Saving complete! (" + Path.Combine((Path_MapsFolder), ui_SaveFile_MapTitle.text + mapsExtension) + ")");
        }
        catch (Exception ex)
        {
            PR_Editor.LogWarning(ex.ToString());
        }
    }

    public void Btn_SwitchGrid()
    {
        showGrid = !showGrid;
        btn_Grid.image.color = showGrid ? btnColor_On : btnColor_Off;

        gridObject.SetActive(showGrid);

        // Borders are redrawn on every toggle, including when the grid is being hidden.
        Grid_CreateBorders();
    }

    /// <summary>
    /// Sets a four-corner line inset from the map edge at z -2; for a 40 by 30 map the corners are
    /// (5.5, 5.5), (5.5, 23.5), (33.5, 23.5) and (33.5, 5.5). Skipped when there is no map or a
    /// size is 0.
    /// </summary>
    void Grid_CreateBorders()
    {
        if (InEditor_Manager.Instance.CurrentMap != null && InEditor_Manager.Instance.CurrentMap.SizeX > 0 && InEditor_Manager.Instance.CurrentMap.SizeY > 0)
        {
            LineRenderer line = gridObject.GetComponentInChildren<LineRenderer>();

            List<Vector3> linePos = new List<Vector3>();
            linePos.Add(new Vector3(5f + 0.5f, 5f + 0.5f, -2));
            linePos.Add(new Vector3(5f + 0.5f, InEditor_Manager.Instance.CurrentMap.SizeY - 6f - 0.5f, -2));
            linePos.Add(new Vector3(InEditor_Manager.Instance.CurrentMap.SizeX - 6f - 0.5f, InEditor_Manager.Instance.CurrentMap.SizeY - 6f - 0.5f, -2));
            linePos.Add(new Vector3(InEditor_Manager.Instance.CurrentMap.SizeX - 6f - 0.5f, 5f + 0.5f, -2));

            line.positionCount = linePos.Count;
            line.SetPositions(linePos.ToArray());
        }
    }

    public void Btn_SwitchShadows()
    {
        autoupdateShadows = !autoupdateShadows;
        btn_Shadows.image.color = autoupdateShadows ? btnColor_On : btnColor_Off;

        // The shadows parent is shown or hidden with the toggle; shadows are rebuilt only when
        // turning on, and mob shadows are updated either way.
        InEditor_Manager.Instance.shadowsParent.gameObject.SetActive(autoupdateShadows);
        if (autoupdateShadows)
            InEditor_Manager.Instance.RegenerateShadows();
        InEditor_Manager.Instance.UpdateMobsShadows();
    }
    public void Btn_SwitchLight()
    {
        generateLight = !generateLight;
        btn_Light.image.color = generateLight ? btnColor_On : btnColor_Off;

        // Turning light on builds the polygons from the walls; turning it off destroys them and
        // restores the default ambient color.
        if (generateLight)
            GenerateSFSS();
        else
            RemoveSFSS();
    }

    public void Btn_SwitchWallsBorders()
    {
        wallsBorders = !wallsBorders;

        btn_WallsBorders.image.color = wallsBorders ? btnColor_On : btnColor_Off;

        // Redraws at once so the wall-border setting shows on the current map.
        InEditor_Manager.Instance.RedrawMap();
    }
    public void Btn_SwitchSnapToGrid()
    {
        snapToGrid = !snapToGrid;

        btn_SnapToGrid.image.color = snapToGrid ? btnColor_On : btnColor_Off;
    }
    public void Btn_SwitchCheckColls()
    {
        checkObjColls = !checkObjColls;

        btn_checkColls.image.color = checkObjColls ? btnColor_On : btnColor_Off;
    }

    public void Btn_StartCurrentMap()
    {
        // Packs the map the same way SaveMap does and stores its JSON in customMapDATA for the
        // CUSTOM_MAP scene. It then writes a backup and switches scenes. This preference holds
        // plain JSON, not the byte form used in .prm files.
        InEditor_Manager.Instance.CurrentMap.PrepareToSaveMap();
        InEditor_Manager.Instance.CurrentMap.PrepareToSaveObjects();
        InEditor_Manager.Instance.CurrentMap.PrepareToSaveSpawnPositions();
        FileBasedPrefs.SetString("customMapDATA", JsonUtility.ToJson(InEditor_Manager.Instance.CurrentMap));

        Autosaving();

        SceneManager.LoadScene("CUSTOM_MAP");
    }

    public void Btn_EnableCursorMod()
    {
        // Cursor mode greys all three axis buttons.
        btn_axisMove.image.color = Color.grey;
        btn_axisRotate.image.color = Color.grey;
        btn_axisScale.image.color = Color.grey;

        InEditor_Manager.Instance.EnableCursorMod();
        InEditor_Manager.Instance.UpdateCursorIndicator();
    }
    public void Btn_ChangeAxisMod(int index)
    {
        // Choosing the mode that is already active turns it off. With Move (1) active, pressing
        // Move again sends 0 and no axis button stays lit.
        if ((int)InEditor_Manager.Instance.selectionMod == index)
            index = 0;

        btn_axisMove.image.color = index == 1 ? Color.white : Color.grey;
        btn_axisRotate.image.color = index == 2 ? Color.white : Color.grey;
        btn_axisScale.image.color = index == 3 ? Color.white : Color.grey;

        InEditor_Manager.Instance.ChangeSelectionMod((InEditor_Manager.SelectionMods)index);
        InEditor_Manager.Instance.UpdateCursorIndicator();
    }

    IEnumerator GenerateSFSS_AfterUpdateCC()
    {
        CompositeCollider2D Collider = InEditor_Manager.Instance.tilemap_Walls.GetComponent<CompositeCollider2D>();

        // Polls once per physics step until the walls' composite collider reports at least one
        // path, then builds the light polygons.
        while (Collider.pathCount == 0)
        {
            yield return new WaitForFixedUpdate();
        }

        GenerateSFSS();
    }
    /// <summary>
    /// Builds one SFPolygon child of shadowsContainer per collider path and fills it with that
    /// path's points and the collider offset. It then sets the camera's SFRenderer ambient to
    /// customLightColor.
    /// </summary>
    public void GenerateSFSS()
    {
        CompositeCollider2D Collider = InEditor_Manager.Instance.tilemap_Walls.GetComponent<CompositeCollider2D>();

        for (int i = 0; i < Collider.pathCount; i++)
        {
            Vector2[] points = new Vector2[Collider.GetPathPointCount(i)];
            Collider.GetPath(i, points);

            if (shadowsContainer.childCount >= i || !shadowsContainer.GetChild(i).GetComponent<SFPolygon>())
            {
                GameObject newChild = new GameObject("child " + i);
                newChild.transform.SetParent(shadowsContainer);

                newChild.AddComponent<SFPolygon>();

                newChild.transform.localPosition = Vector3.zero;

            }

            // Every polygon gets a _lightPenetration of 1.
            shadowsContainer.GetChild(i).GetComponent<SFPolygon>()._lightPenetration = 1;
            shadowsContainer.GetChild(i).GetComponent<SFPolygon>()._CopyVertsFromCollider(points, Collider.offset);
        }

        // Set shadow and light color
        Camera.main.GetComponent<SFRenderer>()._ambientLight = customLightColor;
    }
    void RemoveSFSS()
    {
        // Undoes GenerateSFSS: destroys every polygon child and restores the ambient to
        // defaultLightColor.
        if (shadowsContainer != null && shadowsContainer.childCount > 0)
        {
            for (int i = shadowsContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(shadowsContainer.GetChild(i).gameObject);
            }
        }

        Camera.main.GetComponent<SFRenderer>()._ambientLight = defaultLightColor;
    }

    #region For Edit Command Executors
    private void OnDestroy()
    {
        // Unsubscribes so the static sceneUnloaded event stops calling this destroyed editor.
        SceneManager.sceneUnloaded -= OnExitFromEditor;
    }
    private void OnApplicationQuit()
    {
        Autosaving();
    }

    void OnExitFromEditor<Scene>(Scene scene)
    {
        Autosaving();
    }

    void Autosaving()
    {
        if (InEditor_Manager.Instance.CurrentMap != null && InEditor_Manager.Instance.CurrentMap.isInitialized)
        {
            // The backup slot rotates from 1 to 5. A stored 3 gives _backup4, and a stored 5 gives
            // 6, which wraps to 1; with nothing stored the first slot is 1. The slot is stored
            // after the file is written, so LoadAutosave picks the newest backup.
            int newIndex = FileBasedPrefs.GetInt("mapAutosavingIndex", 0) + 1;
            if (newIndex > 5)
                newIndex = 1;

            SaveMap("_backup" + newIndex);
            FileBasedPrefs.SetInt("mapAutosavingIndex", newIndex);

            // Camera position and zoom are stored only together with a map backup.
            FileBasedPrefs.SetFloat("editor_camPos_x", Camera.main.transform.position.x);
            FileBasedPrefs.SetFloat("editor_camPos_y", Camera.main.transform.position.y);
            FileBasedPrefs.SetFloat("editor_camPos_zoom", Camera.main.orthographicSize);
        }

        // Preferences are saved even when there is no map to back up.
        SaveEditorPrefs();
    }

    void LoadAutosave()
    {
        // Reads the slot Autosaving last wrote; the default of 1 applies when none was stored.
        string path = "_backup" + FileBasedPrefs.GetInt("mapAutosavingIndex", 1) + mapsExtension;

        Debug.Log("map " + path + " is existed: " + File.Exists(Path.Combine(Path_MapsFolder, path)));
        if (File.Exists(Path.Combine(Path_MapsFolder, path)))
        {
            LoadFile_Function(Path.Combine(Path_MapsFolder, path));

            // Camera z is fixed at -10; x, y and zoom come from the values Autosaving stored with
            // this backup.
            Camera.main.transform.position = new Vector3(FileBasedPrefs.GetFloat("editor_camPos_x", 0), FileBasedPrefs.GetFloat("editor_camPos_y", 0), -10);
            Camera.main.orthographicSize = FileBasedPrefs.GetFloat("editor_camPos_zoom", 0);
        }
    }


    public void SaveEditorPrefs()
    {
        FileBasedPrefs.SetInt("editor_showGrid", showGrid ? 1 : 0);
        FileBasedPrefs.SetInt("editor_showShadows", autoupdateShadows ? 1 : 0);
        FileBasedPrefs.SetInt("editor_generateLight", generateLight ? 1 : 0);
        FileBasedPrefs.SetInt("editor_wallsBorders", wallsBorders ? 1 : 0);
        FileBasedPrefs.SetInt("editor_snapToGrid", snapToGrid ? 1 : 0);
        FileBasedPrefs.SetInt("editor_checkColls", checkObjColls ? 1 : 0);
        FileBasedPrefs.SetInt("editor_axisMod", (int)InEditor_Manager.Instance.selectionMod);
    }
    public void LoadEditorPrefs()
    {
        // Defaults when nothing is stored: grid, shadows and collision checks on; light, wall
        // borders and snapping off.
        showGrid = FileBasedPrefs.GetInt("editor_showGrid", 1) == 1;
        autoupdateShadows = FileBasedPrefs.GetInt("editor_showShadows", 1) == 1;
        generateLight = FileBasedPrefs.GetInt("editor_generateLight", 0) == 1;
        wallsBorders = FileBasedPrefs.GetInt("editor_wallsBorders", 0) == 1;
        snapToGrid = FileBasedPrefs.GetInt("editor_snapToGrid", 0) == 1;
        checkObjColls = FileBasedPrefs.GetInt("editor_checkColls", 1) == 1;
    }
    #endregion
    #endregion
}
/// <summary>
/// Writes only when the manager exists and has DebugMessages on, and then to both the Unity log and
/// the on-screen console.
/// </summary>
public static class PR_Editor
{
    public static void Log(string message)
    {
        if (InEditor_Manager.Instance && InEditor_Manager.Instance.DebugMessages)
        {
            Debug.Log(message);
            InEditor_Console.Instance.DebugLine(message);
        }
    }
    public static void LogWarning(string message)
    {
        if (InEditor_Manager.Instance && InEditor_Manager.Instance.DebugMessages)
        {
            Debug.LogWarning(message);
            // Console rows get warnings inside color tags, which show red where the row's Text has
            // rich text enabled.
            InEditor_Console.Instance.DebugLine("<Color=red>" + message + "</Color>");
        }
    }

    public enum WarningTypes
    {
        Normal,
        Error
    }
}
