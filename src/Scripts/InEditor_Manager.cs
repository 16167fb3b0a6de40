/*
 * Drives a tile-and-object map editor. Each frame, Update reads mouse, keyboard and wheel input.
 * When no tile or object is armed, it edits a selection; otherwise it moves a preview brush that
 * paints tiles or places objects and creatures. The panels build buttons from the tile, object and
 * creature lists, and picking one sets DrawedTile or DrawedObject, which takes Update out of
 * cursor mode while UpdateBrush rebuilds the preview. Painting writes into CurrentMap, and
 * RedrawMap then rebuilds the wall tilemap, the stacked floor tilemaps and the edge-wall list that
 * RegenerateShadows and the gizmo drawing read. Awake must run SelectTab first, because the floor
 * layers are created from sortedList, which GenerateTileButtons fills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using System.Linq;


/// <summary>
/// Instance is set in Awake, so it points to whichever component's Awake ran last.
/// </summary>
public class InEditor_Manager : MonoBehaviour
{
    /*============================================================================================================*/
    //VARIABLES
    /*============================================================================================================*/
    public static InEditor_Manager Instance = null;

    /// <summary>
    /// True when neither a tile nor an object is armed for drawing; Update then handles selection
    /// instead of the brush.
    /// </summary>
    public bool CursorMod { get { return DrawedObject == null && DrawedTile == null; } }
    /// <summary>
    /// True while any transform gizmo is in use; these three flags are not assigned in this class,
    /// and while one is set Update skips the selection branch.
    /// </summary>
    public bool AnyAxis { get { return AxisDrag || AxisRot || AxisScale; } }

    /// <summary>
    /// Rotation steps in degrees: Shift and Ctrl multiply the wheel value by these times ten, and R
    /// turns by the fixed 90.
    /// </summary>
    private const float angleByShift = 5;
    private const float angleByCtrl = 45;
    private const float angleByR = 90;

    /// <summary>
    /// The tile or prefab currently armed for drawing; SelectTab clears both when the tab changes.
    /// </summary>
    private InEditor_Tile DrawedTile = null;
    private GameObject DrawedObject = null;

    /// <summary>
    /// Gizmo instances created once in Awake; UpdateAxisPosition dereferences all three, so it must
    /// not run before they exist.
    /// </summary>
    private GameObject MoveAxis = null;
    private GameObject RotateAxis = null;
    private GameObject ScaleAxis = null;

    public PocketRoguesMap CurrentMap;



    [Header("Obj selection")]
    public GameObject SelectorPrefab;
    public GameObject MoveAxisPrefab;
    public GameObject RotationAxisPrefab;
    public GameObject ScaleAxisPrefab;
    public LayerMask selectableObjects;
    public Material SelectionZoneMaterial;
    public bool AxisDrag;
    public bool AxisRot;
    public bool AxisScale;
    /// <summary>
    /// Chooses which gizmo appears over the selection; _None hides all three.
    /// </summary>
    public SelectionMods selectionMod;

    public enum SelectionMods { _None = 0, Move = 1, Rotate = 2, Scale = 3 }
                  

    [Header("Map")]
    public Tilemap tilemap_FloorPrefab;
    /// <summary>
    /// Floor tilemaps created in Awake; a map cell's zPos indexes into this list, so zPos must stay
    /// below its count.
    /// </summary>
    public List<Tilemap> tilemap_Floor;
    public Tilemap tilemap_Walls;
    public Tilemap tilemap_Minimap;
    public GameObject shadowPrefab;
    public Transform shadowsParent;
    /// <summary>
    /// Cell offsets from the brush origin, ordered so the first 1, 4, 9 or 16 entries form the
    /// brush shape.
    /// </summary>
    private List<Vector2> allBrushPos = new List<Vector2>();
    /// <summary>
    /// Maps each selected object's transform to the selector spawned for it; the keys keep a
    /// transform from being selected twice.
    /// </summary>
    public Dictionary<Transform, InEditor_ObjSelector> SelectedObjects = new Dictionary<Transform, InEditor_ObjSelector>();
    /// <summary>
    /// One shadow object per edge-wall cell, kept in step with wallsTempList by RegenerateShadows.
    /// </summary>
    private Dictionary<Vector2Int, GameObject> shadowsDictionary;
    /// <summary>
    /// Walls touching a non-wall tile (or, with wallsBorders, a different tile); rebuilt by every
    /// RedrawMap and read by RegenerateShadows and OnDrawGizmos.
    /// </summary>
    private List<Vector2Int> wallsTempList;


    [Space]
    [Header("DATA")]
    public GameObject TileButtonPrefab;
    public Transform TileButtonParent;
    public Transform ObjButtonParent;
    public Transform CreaturesButtonParent;
    public Color tileBtnBG_Selected = Color.white;
    public Color tileBtnBG_Wall = Color.white;
    public Color tileBtnBG_Floor = Color.grey;

    /// <summary>
    /// AllTabs and TabsBody are indexed in parallel by the Tabs value, so TabsBody needs at least
    /// as many entries as AllTabs.
    /// </summary>
    public Button[] AllTabs;
    public GameObject[] TabsBody;

    enum Tabs { Tiles, Objects, Creatures, Something }
    Tabs currentTab;

    /// <summary>
    /// Buttons of whichever list was built last (tiles, objects or creatures); the selection
    /// methods recolor these by index.
    /// </summary>
    List<Button> tempButtons;

    [Header("Tiles")]
    public List<InEditor_Tile> tilesList;
    public InEditor_Tile defaultTile;

    [Header("Objects")]
    public Transform ObjectsParent;
    public List<GameObject> ObjectsSystem;
    public List<GameObject> ObjectsContainers;
    public List<GameObject> ObjectsEnvironment;
    public List<GameObject> ObjectsLighting;

    [Header("Creatures")]
    public Transform CreaturesParent;
    public List<GameObject> MobsCatacombs;
    public List<GameObject> MobsCrypt;
    public List<GameObject> MobsPrison;
    public List<GameObject> MobsTomb;

    enum ObjectTabs { System, Containers, Environment, Lighting}
    ObjectTabs objTab;

    enum CreaturesTabs { Catacombs, Crypt, Prison, Tomb }
    CreaturesTabs creaturesTab;

    /// <summary>
    /// Prefabs of the current object or creature sub-tab; each button's captured index points into
    /// this list.
    /// </summary>
    private List<GameObject> objects = new List<GameObject>();
    /// <summary>
    /// Last chosen object or creature button, shared by SelectObject and SelectCreature, so a
    /// second click on the same button disarms it.
    /// </summary>
    private int oldIndex = -1;
    /// <summary>
    /// Original colors of the preview's non-OtherLight renderers, recorded by UpdateBrush and
    /// written back by SpawnObject after the preview tint.
    /// </summary>
    List<Color> defObjColors = new List<Color>();

    /// <summary>
    /// Screen-space point where the left button went down; a release within 5 pixels of it counts
    /// as a click.
    /// </summary>
    Vector2 selZone_startPoint;

    [Space]
    [Header("Input")]
    public Button[] brushButtons;
    public GameObject brushPrefab;
    /// <summary>
    /// Created on first UpdateBrush; its children are the tile preview cells or the single object
    /// preview.
    /// </summary>
    Transform brushParent = null;

    /// <summary>
    /// The numeric values index brushButtons and choose the cell count: one=1, two=4, free=9,
    /// four=16; _disabled turns the brush off.
    /// </summary>
    public enum BrushSizes { _disabled = -1, one = 0, two = 1, free = 2, four = 3 }
    BrushSizes currentBrushSize;

    /// <summary>
    /// Last cell painted or point placed at, so holding the button acts once per cell instead of
    /// every frame.
    /// </summary>
    Vector2 oldCursorPosition = Vector2.zero;  

    
    public bool DebugMessages;
    public bool DebugDraw;

    /// <summary>
    /// tilesList ordered by each tile's index, rebuilt by GenerateTileButtons; element 0 is the
    /// base tile RedrawMap puts on layer 0.
    /// </summary>
    public List<InEditor_Tile> sortedList { get; private set; }


    void Awake()
    {
        Instance = this;

        // Opens the Tiles tab, which builds the tile buttons and fills sortedList for the loop
        // below. Both drawn references are still null, so UpdateCursorIndicator stays in cursor
        // mode and never reaches the gizmos, which are created afterwards.
        SelectTab(0);
        // With -1 no button is marked and nothing is armed; the call only refreshes the cursor
        // indicator.
        SelectTile(-1);

        MoveAxis = GameObject.Instantiate(MoveAxisPrefab);
        RotateAxis = GameObject.Instantiate(RotationAxisPrefab);
        ScaleAxis = GameObject.Instantiate(ScaleAxisPrefab);
        // Nothing is selected yet, so this just hides the three new gizmos.
        UpdateAxisPosition();

        tilemap_Floor = new List<Tilemap>();

        for (int i = 0; i < sortedList.Count; i++)
        {
            // Walls get no floor layer; each non-wall tile adds one tilemap, cloned from the
            // prefab under the shadows' parent.
            if (!sortedList[i].IsWall)
            {
                tilemap_Floor.Add(Instantiate(tilemap_FloorPrefab, shadowsParent.transform.parent));
                // The layer set up is i / 2 with integer division: for i = 4 that is layer 2,
                // placed at local z 1 - 2 = -1, with sorting order 2 and the name suffix z2.
                tilemap_Floor[i / 2].transform.localPosition = new Vector3(-0.5f, -0.5f, 1 - i / 2f);
                tilemap_Floor[i / 2].tileAnchor = new Vector3(0.5f, 0.5f, i);
                tilemap_Floor[i / 2].name = "TileMap_Floor [z" + i / 2 + "]";
                tilemap_Floor[i / 2].GetComponent<TilemapRenderer>().sortingOrder = i / 2;
            }
        }
    }

    void Update()
    {
        // World point under the mouse; the rounded copy is the tile cell, e.g. (2.6, -0.4) gives
        // (3, 0).
        Vector2 cursorPosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2Int cursorPositionInt = new Vector2Int(Mathf.RoundToInt(cursorPosition.x), Mathf.RoundToInt(cursorPosition.y));

        // Cursor mode: nothing armed, no gizmo in use and fewer than two touches.
        if (Input.touchCount < 2 && CursorMod && !AnyAxis)
        {
            // A middle-button release logs every floor layer that holds a tile at the cursor cell,
            // with its layer index.
            if (Input.GetMouseButtonUp(2))
            {
                for (int i = 0; i < tilemap_Floor.Count; i++)
                {
                    if (tilemap_Floor[i].GetTile(cursorPositionInt))
                    {
                        Debug.Log("MAP [" + cursorPositionInt.x + ", " + cursorPositionInt.y + ", " + i + "]: " + tilemap_Floor[i].GetTile(cursorPositionInt).name);
                    }
                }
            }

            // A drag start is only taken while no selection rectangle exists.
            if (Input.GetMouseButtonDown(0) && !InEditor_SelectorZone.HasMesh)
            {
                selZone_startPoint = Input.mousePosition;
            }

            // Dragging at least 5 screen pixels away while off the UI makes the press a rectangle
            // selection, rebuilt every frame while held.
            if (Input.GetMouseButton(0) && Vector2.Distance(selZone_startPoint, Input.mousePosition) >= 5 && !EventSystem.current.IsPointerOverGameObject())
            {
                Vector2 point1 = Camera.main.ScreenToWorldPoint(selZone_startPoint);
                Vector2 point2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // Sorting the corners makes p1 bottom-left and p2 top-right for any drag
                // direction, so the box size below is never negative.
                Vector2 p1 = new Vector2(Mathf.Min(point1.x, point2.x), Mathf.Min(point1.y, point2.y));
                Vector2 p2 = new Vector2(Mathf.Max(point1.x, point2.x), Mathf.Max(point1.y, point2.y));

                InEditor_SelectorZone.CreateMesh(p1, p2, SelectionZoneMaterial);

                // Unrotated box query on the selectable layers; an empty result clears the
                // selection.
                Collider2D[] hit = Physics2D.OverlapBoxAll((p1 + p2) / 2, (p2 - p1), 0, selectableObjects);

                if (hit.Length > 0)
                {
                    Cursor_SelectObjects(hit);
                }
                else
                {
                    Cursor_SelectObject(null);
                }
            }
            else if (Vector2.Distance(selZone_startPoint, Input.mousePosition) < 5 && Input.GetMouseButtonUp(0) && !EventSystem.current.IsPointerOverGameObject() && !InEditor_SelectorZone.HasMesh)
            {
                //Mouse single click
                Collider2D[] hit = Physics2D.OverlapPointAll(cursorPosition, selectableObjects);

                // Single click: released within 5 pixels of the press, off the UI, with no
                // rectangle present.
                if (hit.Length > 0)
                {
                    for (int i = 0; i < hit.Length; i++)
                    {
                        // Only box or circle colliders count. The first one not already selected
                        // replaces the selection, so clicking again on overlapping objects picks
                        // one other than the current selection.
                        if (hit[i].GetComponent<BoxCollider2D>() || hit[i].GetComponent<CircleCollider2D>())
                        {
                            if (!SelectedObjects.ContainsKey(hit[i].transform))
                            {
                                Cursor_SelectObject(hit[i].transform);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Cursor_SelectObject(null);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // A release after a drag, or a click while a rectangle exists, removes the
                // rectangle.
                InEditor_SelectorZone.DestroyMesh();
            }

            if (SelectedObjects.Count > 0 && Input.GetKeyUp(KeyCode.Delete))
            {
                DestroyAllSelectedObjects();
            }

            // Wheel rotation about each object's own Z axis: a wheel value of 0.1 turns 0.1 × 5 ×
            // 10 = 5 degrees with Shift, or 45 with Ctrl; Shift is tested first, so holding both
            // uses the Shift step.
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                if (SelectedObjects.Count > 0)
                {
                    foreach (var item in SelectedObjects)
                    {
                        item.Key.Rotate(0, 0, Input.GetAxis("Mouse ScrollWheel") * angleByShift * 10, Space.Self);
                    }
                }
            }
            else if (Input.GetKey(KeyCode.LeftControl) && Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                if (SelectedObjects.Count > 0)
                {
                    foreach (var item in SelectedObjects)
                    {
                        item.Key.Rotate(0, 0, Input.GetAxis("Mouse ScrollWheel") * angleByCtrl * 10, Space.Self);
                    }
                }
            }
            else if (Input.GetKeyUp(KeyCode.R) && SelectedObjects.Count > 0)
            {
                // R turns every selected object by 90 degrees on key release.
                foreach (var item in SelectedObjects)
                {
                    item.Key.Rotate(0, 0, angleByR, Space.Self);
                }
            }
        }
        else if (Input.touchCount < 2 && brushParent != null && brushParent.childCount > 0)
        {
            // Brush mode is reached when the cursor-mode test fails and the brush has preview
            // children.
            switch (currentTab)
            {
                case Tabs.Tiles:
                    // Tile previews snap to the rounded cell; false skips the object collision
                    // test.
                    UpdateBrushPosition(cursorPositionInt, false);

                    // Paints only when the held cursor enters a new cell. The cell is recorded
                    // even over the UI, so that cell is not retried until the cursor leaves it.
                    if (Input.GetMouseButton(0) && (Vector2)cursorPositionInt != oldCursorPosition)
                    {
                        oldCursorPosition = cursorPositionInt;
                        if (!EventSystem.current.IsPointerOverGameObject())
                        {
                            DrawWithBrush(cursorPositionInt);

                            // With automatic shadows on, the shadow objects are resynced to the
                            // edge walls RedrawMap just listed.
                            if (InEditor_System.Instance.autoupdateShadows)
                            {
                                RegenerateShadows();
                            }
                        }
                    }
                    break;

                case Tabs.Objects:
                case Tabs.Creatures:
                    // Objects and creatures follow the exact cursor unless grid snapping is on or
                    // Ctrl is held, which rounds them to the cell.
                    if (InEditor_System.Instance.snapToGrid || Input.GetKey(KeyCode.LeftControl))
                    {
                        cursorPosition = (Vector2)cursorPositionInt;
                    }

                    UpdateBrushPosition(cursorPosition, true);

                    if (brushParent.childCount == 0)
                        return;

                    // The rotation steps used for the selection, applied to the preview so the
                    // placed object keeps its angle.
                    if (Input.GetKey(KeyCode.LeftShift) && Input.GetAxis("Mouse ScrollWheel") != 0)
                    {
                        brushParent.GetChild(0).Rotate(0, 0, Input.GetAxis("Mouse ScrollWheel") * angleByShift * 10, Space.Self);
                    }
                    else if (Input.GetKey(KeyCode.LeftControl) && Input.GetAxis("Mouse ScrollWheel") != 0)
                    {
                        brushParent.GetChild(0).Rotate(0, 0, Input.GetAxis("Mouse ScrollWheel") * angleByCtrl * 10, Space.Self);
                    }
                    else if (Input.GetKeyUp(KeyCode.R))
                    {
                        brushParent.GetChild(0).Rotate(0, 0, angleByR, Space.Self);
                    }

                    // Places on button release when the cursor moved since the last placement, the
                    // preview cell passes CheckPoint with the flag true, and the preview overlaps
                    // nothing foreign. The (int) casts truncate toward zero, so x = 2.7 checks
                    // column 2 and x = -0.7 checks column 0.
                    if ((Input.GetMouseButtonUp(0)) && cursorPosition != oldCursorPosition && CurrentMap.CheckPoint((int)brushParent.GetChild(0).transform.position.x, (int)brushParent.GetChild(0).transform.position.y, true) && !CheckColls(cursorPosition, brushParent.GetChild(0).gameObject))
                    {
                        oldCursorPosition = cursorPosition;
                        Debug.Log("UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(): " + EventSystem.current.IsPointerOverGameObject());
                        if (!EventSystem.current.IsPointerOverGameObject())
                        {
                            // The preview itself becomes the placed object, and SpawnObject makes
                            // a fresh preview with the same Z rotation.
                            SpawnObject(brushParent.GetChild(0).transform.position, brushParent.GetChild(0).transform.rotation.eulerAngles.z);
                        }
                    }
                    break;
            }
        }
    }

    /*============================================================================================================*/
    //LOGIC END

    /*============================================================================================================*/
    //CURSOR
    /*============================================================================================================*/
    public void EnableCursorMod()
    {
        // Disarms drawing and hides the gizmos; the cursor indicator is not refreshed here.
        DrawedObject = null;
        DrawedTile = null;
        selectionMod = SelectionMods._None;
        UpdateAxisPosition();
    }

    /// <summary>
    /// Replaces the selection with one selector per distinct collider transform from a rectangle
    /// query, then recenters the gizmo.
    /// </summary>
    void Cursor_SelectObjects(Collider2D[] colls)
    {
        // Old selectors are passed null before the dictionary is emptied.
        foreach (var item in SelectedObjects)
        {
            item.Value.SelectObject(null);
        }
        SelectedObjects.Clear();

        if (SelectedObjects == null)
            SelectedObjects = new Dictionary<Transform, InEditor_ObjSelector>();

        for (int i = 0; i < colls.Length; i++)
        {
            // Several colliders can share one transform; ContainsKey keeps it to one selector,
            // since Add throws on a duplicate key.
            if (colls[i] != null && colls[i].transform && !SelectedObjects.ContainsKey(colls[i].transform))
            {
                SelectedObjects.Add(colls[i].transform, Instantiate(SelectorPrefab, colls[i].transform.position, Quaternion.identity).GetComponent<InEditor_ObjSelector>());
                SelectedObjects[colls[i].transform].SelectObject(colls[i].transform);
            }
        }
        UpdateAxisPosition();
    }

    /// <summary>
    /// Replaces the selection with obj alone, or empties it when obj is null; the gizmo is updated
    /// in both cases.
    /// </summary>
    void Cursor_SelectObject(Transform obj)
    {
        foreach (var item in SelectedObjects)
        {
            item.Value.SelectObject(null);
        }
        SelectedObjects.Clear();

        if (obj == null)
        {
            UpdateAxisPosition();
            return;
        }

        SelectedObjects.Add(obj, Instantiate(SelectorPrefab, obj.transform.position, Quaternion.identity).GetComponent<InEditor_ObjSelector>());
        SelectedObjects[obj].SelectObject(obj);

        UpdateAxisPosition();
    }

    public void UpdateCursorIndicator()
    {
        // Colors the cursor button on or off. Arming a tile or object drops the selection;
        // returning to cursor mode clears the brush preview.
        InEditor_System.Instance.btn_enableCursor.image.color = CursorMod ? InEditor_System.Instance.btnColor_On : InEditor_System.Instance.btnColor_Off;

        if (!CursorMod)
        {
            Cursor_SelectObject(null);
        }
        else
        {
            DestroyChildsAfter(brushParent, 0);
        }
    }

    /// <summary>
    /// Moves each selector to its object's current position after a move, rotate or scale.
    /// </summary>
    public void UpdateSelectedObjects()
    {
        foreach (var item in SelectedObjects)
        {
            item.Value.transform.position = item.Key.position;
        }
    }

    /// <summary>
    /// Setting the mode also shows or hides the matching gizmo.
    /// </summary>
    public void ChangeSelectionMod(SelectionMods mod)
    {
        selectionMod = mod;
        UpdateAxisPosition();
    }

    public void UpdateAxisPosition()
    {
        // With nothing selected, all gizmos are hidden whatever the mode.
        if (SelectedObjects == null || SelectedObjects.Count == 0)
        {
            MoveAxis.SetActive(false);
            RotateAxis.SetActive(false);
            ScaleAxis.SetActive(false);
            return;
        }

        MoveAxis.SetActive(selectionMod == SelectionMods.Move);
        RotateAxis.SetActive(selectionMod == SelectionMods.Rotate);
        ScaleAxis.SetActive(selectionMod == SelectionMods.Scale);

        if (selectionMod == SelectionMods._None)
            return;

        // The gizmo sits at the mean of the selected positions, e.g. objects at (0, 0) and (4, 2)
        // give (2, 1) at z -5. objCount is at least 1 because the empty case returned above.
        int objCount = 0;
        Vector2 tempPos = Vector2.zero;

        foreach (var item in SelectedObjects)
        {
            objCount += 1;
            tempPos += (Vector2)item.Key.position;
        }

        Vector3 pos = new Vector3((tempPos / objCount).x, (tempPos / objCount).y, -5);

        MoveAxis.transform.position = pos;
        RotateAxis.transform.position = pos;
        ScaleAxis.transform.position = pos;
    }

    /// <summary>
    /// Moves every selected object by direction in world space. With grid snapping or Ctrl, each
    /// position is rounded on all three axes, e.g. (1.4, 2.6, 0) becomes (1, 3, 0); selectors and
    /// the gizmo follow.
    /// </summary>
    public void DragSelectedObjects(Vector2 direction)
    {
        foreach (var item in SelectedObjects)
        {
            item.Key.Translate(direction, Space.World);
            if (InEditor_System.Instance.snapToGrid || Input.GetKey(KeyCode.LeftControl))
            {
                item.Key.position = Vector3Int.RoundToInt(item.Key.position);
            }
        }
        UpdateSelectedObjects();
        UpdateAxisPosition();
    }

    /// <summary>
    /// Sets an absolute Z angle, not an offset, so every selected object ends at the same rotation.
    /// </summary>
    public void RotateSelectedObjects(float angle)
    {
        foreach (var item in SelectedObjects)
        {
            item.Key.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
        UpdateSelectedObjects();
        UpdateAxisPosition();
    }

    /// <summary>
    /// Adds direction to each object's X and Y scale, clamped to 0.2–3 (2.9 + 0.3 gives 3), with Z
    /// fixed at 1.
    /// </summary>
    public void ScaleSelectedObjects(Vector2 direction)
    {
        foreach (var item in SelectedObjects)
        {
            item.Key.localScale = new Vector3(Mathf.Clamp(item.Key.localScale.x + direction.x, 0.2f, 3), Mathf.Clamp(item.Key.localScale.y + direction.y, 0.2f, 3), 1f);
        }
        UpdateSelectedObjects();
        UpdateAxisPosition();
    }

    void DestroyAllSelectedObjects()
    {
        // The keys are copied first because a Dictionary cannot be changed while it is enumerated.
        List<GameObject> go = new List<GameObject>();

        foreach (var item in SelectedObjects)
        {
            go.Add(item.Key.gameObject);
        }

        for (int i = go.Count - 1; i >= 0; i--)
        {
            // Destroys the selector, drops the entry, then destroys the object; Unity defers
            // Destroy to the end of the frame, so go[i].transform is still usable for the lookups.
            Destroy(SelectedObjects[go[i].transform].gameObject);
            SelectedObjects.Remove(go[i].transform);
            Destroy(go[i]);
        }
        SelectedObjects.Clear();

        // Passing null hides the gizmos now that the selection is empty.
        Cursor_SelectObject(null);
    }

    /*============================================================================================================*/
    //LEFT PANEL
    /*============================================================================================================*/
    public void SelectTab(int index)
    {
        // Moving to a different tab disarms drawing, while reselecting the current tab keeps it
        // armed; index must be a valid Tabs value, since it also indexes AllTabs and TabsBody.
        if ((int)currentTab != index)
        {
            DrawedObject = null;
            DrawedTile = null;
        }

        currentTab = (Tabs)index;
        for (int i = 0; i < AllTabs.Length; i++)
        {
            AllTabs[i].image.color = i == (int)currentTab ? Color.white : Color.grey;
            // The tab's first child image is tinted along with the tab.
            AllTabs[i].transform.GetChild(0).GetComponent<Image>().color = i == (int)currentTab ? Color.white : Color.grey;
            TabsBody[i].SetActive(i == (int)currentTab);
        }

        // The panel is rebuilt before the indicator, so the indicator sees the state the rebuild
        // leaves.
        DrawRightPanel();
        UpdateCursorIndicator();
    }

    /*============================================================================================================*/
    //RIGHT PANEL
    /*============================================================================================================*/
    public void DrawRightPanel()
    {
        // Tiles rebuild the brush offsets and buttons and switch the brush off; Objects and
        // Creatures reopen their first sub-tab. Tabs.Something has no case and leaves the panel
        // unchanged.
        switch (currentTab)
        {
            case Tabs.Tiles:
                InitializeAllBrushPos();
                GenerateTileButtons();
                SwitchBrushSize(-1);
                break;

            case Tabs.Objects:
                DD_ChangeObjectTab(0);
                break;

            case Tabs.Creatures:
                DD_ChangeCreaturesTab(0);
                break;
        }

        
    }

    private void GenerateTileButtons()
    {
        // Old buttons are always destroyed; with a null or empty tilesList no buttons are made,
        // and sortedList and tempButtons keep their previous values.
        DestroyChildsAfter(TileButtonParent, 0);
        if (tilesList != null && tilesList.Count > 0)
        {
            tempButtons = new List<Button>();
            tempButtons.Clear();

            sortedList = new List<InEditor_Tile>();
            // Ordering by tile index fixes the button order, so a button's position is also its
            // index into sortedList.
            sortedList = tilesList.OrderBy(tile => tile.index).ToList();

            for (int i = 0; i < sortedList.Count; i++)
            {
                GameObject btn = Instantiate(TileButtonPrefab, TileButtonParent);
                btn.transform.GetChild(0).GetComponent<Image>().sprite = sortedList[i].GetTileIcon();
                // A new local per iteration gives each listener its own index rather than the loop
                // variable's final value.
                int index = i;
                btn.GetComponent<Button>().onClick.AddListener(() => SelectTile(index));

                btn.GetComponent<Image>().color = sortedList[i] is InEditor_TileWall ? tileBtnBG_Wall : tileBtnBG_Floor;

                tempButtons.Add(btn.GetComponent<Button>());
            }
        }
    }

    public void SelectTile(int index)
    {
        PR_Editor.Log("Tile Button [" + index + "]");

        // Only a valid index changes anything; -1 or an out-of-range value just refreshes the
        // indicator below.
        if (tempButtons != null && tempButtons.Count > 0 && index >= 0 && index < sortedList.Count)
        {
            // Clicking the armed tile again disarms it by turning the index into -1.
            if (DrawedTile != null && sortedList[index] == DrawedTile)
            {
                index = -1;
            }

            for (int i = 0; i < tempButtons.Count; i++)
            {
                // With nothing chosen, every button is white; otherwise only the chosen one is,
                // and its background takes the selected color.
                tempButtons[i].image.color = i == index || index == -1 ? Color.white : Color.grey;
                tempButtons[i].GetComponent<Image>().color = i == index ? tileBtnBG_Selected : (sortedList[i] is InEditor_TileWall ? tileBtnBG_Wall : tileBtnBG_Floor);
            }

            if (index > -1)
            {
                // DrawedTile is set before SwitchBrushSize(0), so that call does not fall back to
                // SelectTile(0); an already active brush size is kept.
                DrawedTile = sortedList[index];
                if (currentBrushSize == BrushSizes._disabled)
                    SwitchBrushSize(0);
            }
            else
            {
                DrawedTile = null;
                // Deselecting switches the brush off; with -1, SwitchBrushSize does not call back
                // into SelectTile.
                SwitchBrushSize(-1);
            }
        }

        UpdateCursorIndicator();
    }

    /*============================================================================================================*/
   
    public void RemoveAllObjects()
    {
        // Destroys every placed object and creature.
        DestroyChildsAfter(ObjectsParent, 0);
        DestroyChildsAfter(CreaturesParent, 0);
    }

    /*============================================================================================================*/
    public void DD_ChangeObjectTab(int index)
    {
        // Reached directly or through the dropdown overload with its value; rebuilds the sub-tab's
        // buttons, then clears the object choice.
        objTab = (ObjectTabs)index;
        GenerateObjectsButton();
        SelectObject(-1);
    }

    public void DD_ChangeObjectTab(Dropdown dd)
    {
        DD_ChangeObjectTab(dd.value);
    }

    /// <summary>
    /// Fills objects from the current sub-tab's prefab list and builds one button per prefab,
    /// showing the prefab name as a tip.
    /// </summary>
    public void GenerateObjectsButton()
    {
        objects.Clear();

        switch (objTab)
        {
            case ObjectTabs.System: objects.AddRange(ObjectsSystem); break;
            case ObjectTabs.Containers: objects.AddRange(ObjectsContainers); break;
            case ObjectTabs.Environment: objects.AddRange(ObjectsEnvironment); break;
            case ObjectTabs.Lighting: objects.AddRange(ObjectsLighting); break;
        }

        DestroyChildsAfter(ObjButtonParent, 0);
        if (objects != null && objects.Count > 0)
        {
            tempButtons = new List<Button>();
            tempButtons.Clear();

            for (int i = 0; i < objects.Count; i++)
            {
                GameObject btn = Instantiate(TileButtonPrefab, ObjButtonParent);
                // Each prefab needs a SpriteRenderer on itself or a child, because that sprite
                // becomes the icon.
                btn.transform.GetChild(0).GetComponent<Image>().sprite = objects[i].GetComponentInChildren<SpriteRenderer>().sprite;
                int index = i;
                btn.GetComponent<Button>().onClick.AddListener(() => SelectObject(index));

                btn.AddComponent<TipOnSelect>().text_EN = objects[i].name;
                btn.GetComponent<TipOnSelect>().text_RU = objects[i].name;
                btn.GetComponent<TipOnSelect>().left = true;

                tempButtons.Add(btn.GetComponent<Button>());
            }
        }
    }

    /// <summary>
    /// Arms objects[index] for placement; clicking the armed button again (index equals oldIndex)
    /// disarms it. The preview and indicator are refreshed even when no buttons exist.
    /// </summary>
    public void SelectObject(int index)
    {
        if (index == oldIndex)
            index = -1;

        if (tempButtons != null && tempButtons.Count > 0)
        {
            for (int i = 0; i < tempButtons.Count; i++)
            {
                tempButtons[i].GetComponent<Image>().color = i == index ? Color.white : Color.grey;
            }

            // Any out-of-range index, including -1, disarms.
            if (index >= 0 && index < objects.Count)
                DrawedObject = objects[index];
            else
                DrawedObject = null;

            oldIndex = index;
        }

        UpdateBrush();
        UpdateCursorIndicator();
    }

    /// <summary>
    /// Turns the current preview into a placed object (parent, position, rotation, original colors,
    /// editor setup), then builds a new preview.
    /// </summary>
    void SpawnObject(Vector2 pos, float rotation)
    {
        Transform _tr = brushParent.GetChild(0).transform;
        // Objects with an AIController go under CreaturesParent, all others under ObjectsParent.
        _tr.SetParent(_tr.GetComponent<AIController>() ? CreaturesParent : ObjectsParent);

        if(_tr.GetComponent<Mob>())
            _tr.GetComponent<Mob>().EnableShadows(InEditor_System.Instance.autoupdateShadows);

        _tr.position = pos;
        _tr.rotation = Quaternion.Euler(0, 0, rotation);

        SpriteRenderer[] spr = _tr.GetComponentsInChildren<SpriteRenderer>(true);
        // Restores colors by list position from defObjColors, undoing the translucent tint from
        // UpdateBrushPosition; OtherLight renderers are skipped, and the loop stops at the shorter
        // of the two lists.
        for (int i = 0; i < spr.Length && i < defObjColors.Count; i++)
        {
            if (spr[i].tag != "OtherLight")
            {
                spr[i].color = defObjColors[i];
            }
        }
        if (_tr.GetComponent<InEditor_Object>())
        {
            _tr.GetComponent<InEditor_Object>().EditorEnable();
        }

        // A new preview of the same prefab, turned to the angle just placed.
        UpdateBrush(rotation);
    }


    /*============================================================================================================*/
    public void DD_ChangeCreaturesTab(int index)
    {
        // Creature counterpart of DD_ChangeObjectTab, using the mob lists.
        creaturesTab = (CreaturesTabs)index;
        GenerateCreaturesButton();
        SelectCreature(-1);
    }

    public void DD_ChangeCreaturesTab(Dropdown dd)
    {
        DD_ChangeCreaturesTab(dd.value);
    }

    /// <summary>
    /// Builds mob buttons as GenerateObjectsButton does for objects; zeroing both offsets stretches
    /// the icon to fill its button.
    /// </summary>
    public void GenerateCreaturesButton()
    {
        objects.Clear();

        switch (creaturesTab)
        {
            case CreaturesTabs.Catacombs: objects.AddRange(MobsCatacombs); break;
            case CreaturesTabs.Crypt: objects.AddRange(MobsCrypt); break;
            case CreaturesTabs.Prison: objects.AddRange(MobsPrison); break;
            case CreaturesTabs.Tomb: objects.AddRange(MobsTomb); break;
        }

        DestroyChildsAfter(CreaturesButtonParent, 0);
        if (objects != null && objects.Count > 0)
        {
            tempButtons = new List<Button>();
            tempButtons.Clear();

            for (int i = 0; i < objects.Count; i++)
            {
                GameObject btn = Instantiate(TileButtonPrefab, CreaturesButtonParent);
                btn.transform.GetChild(0).GetComponent<RectTransform>().offsetMin = Vector2.zero;
                btn.transform.GetChild(0).GetComponent<RectTransform>().offsetMax = Vector2.zero;
                btn.transform.GetChild(0).GetComponent<Image>().sprite = objects[i].GetComponentInChildren<SpriteRenderer>().sprite;
                int index = i;
                btn.GetComponent<Button>().onClick.AddListener(() => SelectCreature(index));

                btn.AddComponent<TipOnSelect>().text_EN = objects[i].name;
                btn.GetComponent<TipOnSelect>().text_RU = objects[i].name;
                btn.GetComponent<TipOnSelect>().left = true;

                tempButtons.Add(btn.GetComponent<Button>());
            }
        }
    }

    /// <summary>
    /// Uses the same toggle logic as SelectObject; both share objects and oldIndex, so whichever
    /// tab built the list last decides what an index refers to.
    /// </summary>
    public void SelectCreature(int index)
    {
        if (index == oldIndex)
            index = -1;

        if (tempButtons != null && tempButtons.Count > 0)
        {
            for (int i = 0; i < tempButtons.Count; i++)
            {
                tempButtons[i].GetComponent<Image>().color = i == index ? Color.white : Color.grey;
            }

            if (index >= 0 && index < objects.Count)
                DrawedObject = objects[index];
            else
                DrawedObject = null;

            oldIndex = index;
        }

        UpdateBrush();
        UpdateCursorIndicator();
    }

    /*============================================================================================================*/
    //INPUT
    /*============================================================================================================*/
    void InitializeAllBrushPos()
    {
        // Offsets are added in rings. Index 0 is the origin; 1–3 complete a 2×2 square up to
        // (1,1); 4–8 extend it to 3×3 from (-1,-1) to (1,1); 9–15 add the top row and right column
        // for 4×4 from (-1,-1) to (2,2).
        allBrushPos.Clear();
        allBrushPos.Add(Vector2.zero); //one

        allBrushPos.Add(Vector2.right); //two
        allBrushPos.Add(Vector2.up);
        allBrushPos.Add(Vector2.right + Vector2.up);

        allBrushPos.Add(-Vector2.right); //two 2
        allBrushPos.Add(-Vector2.up);
        allBrushPos.Add(-Vector2.up - Vector2.right);
        allBrushPos.Add(Vector2.right - Vector2.up);

        allBrushPos.Add(-Vector2.right + Vector2.up); //free
        allBrushPos.Add(-Vector2.right + Vector2.up * 2);
        allBrushPos.Add(Vector2.up * 2);
        allBrushPos.Add(Vector2.right + Vector2.up * 2);
        allBrushPos.Add(Vector2.right * 2 + Vector2.up * 2);
        allBrushPos.Add(Vector2.right * 2 + Vector2.up);
        allBrushPos.Add(Vector2.right * 2);
        allBrushPos.Add(Vector2.right * 2 - Vector2.up);
    }

    /// <summary>
    /// Selects a brush size by index, with -1 meaning off; clicking the active size turns the brush
    /// off and clears the preview. Example: index 2 marks the third button, sets free and builds 9
    /// cells.
    /// </summary>
    public void SwitchBrushSize(int index)
    {
        Debug.Log("br index: " + index);

        if (index > -1 && index == (int)currentBrushSize)
        {
            index = -1;
            DestroyChildsAfter(brushParent, 0);
        }

        for (int i = 0; i < brushButtons.Length; i++)
        {
            brushButtons[i].image.color = i == index ? Color.white : Color.grey;
        }

        currentBrushSize = (BrushSizes)index;

        if (index > -1)
        {
            UpdateBrush();
        }

        // A working brush needs a tile. SelectTile(0) arms the first tile and, because the size is
        // already set, does not call back here.
        if (index != -1 && DrawedTile == null)
            SelectTile(0);
    }

    /// <summary>
    /// Rebuilds the preview under brushParent for the current tab; customRotation 0 keeps the
    /// prefab's own rotation.
    /// </summary>
    void UpdateBrush(float customRotation = 0)
    {
        if (brushParent == null)
        {
            // The parent is made on first use beside the floor layers, so Awake must already have
            // created tilemap_Floor[0].
            brushParent = new GameObject("BrushParent").transform;
            brushParent.SetParent(tilemap_Floor[0].transform.parent);
        }

        switch (currentTab)
        {
            case Tabs.Tiles:
                // Trims or tops up the cell previews to the brush count and lays them out by
                // allBrushPos; size two gives cells at (0,0), (1,0), (0,1) and (1,1).
                int count = GetBrushPosCount();
                DestroyChildsAfter(brushParent, count);
                while (brushParent.childCount < count)
                {
                    Instantiate(brushPrefab, brushParent);
                }
                for (int i = 0; i < count; i++)
                {
                    brushParent.GetChild(i).transform.localPosition = allBrushPos[i];
                }
                break;

            case Tabs.Objects:
                DestroyChildsAfter(brushParent, 0);
                if (DrawedObject)
                {
                    GameObject o = Instantiate(DrawedObject, brushParent);
                    o.transform.localPosition = Vector2.zero;

                    if (customRotation != 0)
                        o.transform.localRotation = Quaternion.Euler(0, 0, customRotation);

                    // Kinematic bodies stay where the preview is put instead of being moved by
                    // physics.
                    Rigidbody2D[] rg = o.GetComponentsInChildren<Rigidbody2D>();
                    for (int i = 0; i < rg.Length; i++)
                    {
                        rg[i].bodyType = RigidbodyType2D.Kinematic;
                    }

                    Container[] cont = o.GetComponentsInChildren<Container>();
                    for (int i = 0; i < cont.Length; i++)
                    {
                        cont[i].EDITOR_OBJECT = true;
                    }

                    UsableObject[] usObjs = o.GetComponentsInChildren<UsableObject>();
                    for (int i = 0; i < usObjs.Length; i++)
                    {
                        usObjs[i].EDITOR_OBJECT = true;
                    }

                    // Records the untinted colors for SpawnObject; OtherLight renderers are
                    // neither recorded nor tinted.
                    defObjColors.Clear();
                    SpriteRenderer[] spr = o.GetComponentsInChildren<SpriteRenderer>();
                    for (int i = 0; i < spr.Length; i++)
                    {
                        if (spr[i].tag != "OtherLight")
                        {
                            defObjColors.Add(spr[i].color);
                        }
                    }
                }
                break;

            case Tabs.Creatures:
                DestroyChildsAfter(brushParent, 0);
                if (DrawedObject)
                {
                    GameObject o = Instantiate(DrawedObject, brushParent);
                    o.transform.localPosition = Vector2.zero;

                    if (customRotation != 0)
                        o.transform.localRotation = Quaternion.Euler(0, 0, customRotation);

                    Rigidbody2D[] rg = o.GetComponentsInChildren<Rigidbody2D>();
                    for (int i = 0; i < rg.Length; i++)
                    {
                        rg[i].bodyType = RigidbodyType2D.Kinematic;
                    }

                    // Creature previews take the shadow setting, are marked uninitialised, and
                    // have their pathfinding agent switched off.
                    if (o.GetComponentInChildren<Mob>())
                    {
                        o.GetComponentInChildren<Mob>().EnableShadows(InEditor_System.Instance.autoupdateShadows);
                        o.GetComponentInChildren<Mob>().initialed = false;
                    }

                    if (o.GetComponentInChildren<Pathfinding.AIBase>())
                    {
                        o.GetComponentInChildren<Pathfinding.AIBase>().enabled = false;
                    }

                    defObjColors.Clear();
                    SpriteRenderer[] spr = o.GetComponentsInChildren<SpriteRenderer>();
                    for (int i = 0; i < spr.Length; i++)
                    {
                        if (spr[i].tag != "OtherLight")
                        {
                            defObjColors.Add(spr[i].color);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Converts the cell to a Vector2 and forwards it.
    /// </summary>
    void UpdateBrushPosition(Vector2Int position, bool checkColls)
    {
        UpdateBrushPosition(new Vector2(position.x, position.y), checkColls);
    }
    /// <summary>
    /// Moves the brush, then tints each preview cell translucent red where it cannot go, otherwise
    /// translucent white.
    /// </summary>
    void UpdateBrushPosition(Vector2 position, bool checkColls)
    {
        brushParent.transform.position = position;

        for (int i = 0; i < brushParent.childCount; i++)
        {
            // The CheckPoint flag is true unless a wall tile is armed; a failed check marks the
            // cell.
            bool b = !CurrentMap.CheckPoint((int)brushParent.GetChild(i).transform.position.x, (int)brushParent.GetChild(i).transform.position.y, DrawedTile != null ? !DrawedTile.IsWall : true);

            if (checkColls)
            {
                // Objects and creatures also fail when they overlap another collider.
                b = b || CheckColls(new Vector2(brushParent.GetChild(i).transform.position.x, brushParent.GetChild(i).transform.position.y), brushParent.GetChild(i).gameObject);
            }

            SpriteRenderer[] sprs = brushParent.GetChild(i).GetComponentsInChildren<SpriteRenderer>();
            for (int j = 0; j < sprs.Length; j++)
            {
                if (sprs[j].tag != "OtherLight")
                {
                    sprs[j].color = b ? new Color(1, 0, 0, 0.5f) : new Color(1, 1, 1, 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Cell count of the brush: 4, 9 or 16 for the larger sizes, and 1 for one or _disabled.
    /// </summary>
    int GetBrushPosCount()
    {
        switch (currentBrushSize)
        {
            case BrushSizes.two: return 4;
            case BrushSizes.free: return 9;
            case BrushSizes.four: return 16;
        }
        return 1;
    }

    /// <summary>
    /// Writes DrawedTile into CurrentMap at each brush cell offset from pos, then redraws the whole
    /// map; size two at (5, 5) covers (5,5), (6,5), (5,6) and (6,6).
    /// </summary>
    void DrawWithBrush(Vector2Int pos)
    {
        int c = GetBrushPosCount();
        for (int i = 0; i < c; i++)
        {
            CurrentMap.DrawOnMap(DrawedTile, pos.x + (int)allBrushPos[i].x, pos.y + (int)allBrushPos[i].y);
        }

        RedrawMap();
    }

    /// <summary>
    /// Rebuilds the tilemaps from CurrentMap. Per cell: walls get an edge or background look, floor
    /// layers from zPos up are cleared, the highest remaining undertile is drawn, and an empty
    /// layer 0 gets a base tile. A floor tile then goes on its zPos layer, and a second pass puts
    /// floor under walls beside floor.
    /// </summary>
    public void RedrawMap()
    {
        // The edge-wall list starts empty on every redraw.
        wallsTempList = new List<Vector2Int>();
        wallsTempList.Clear();

        for (int i = 0; i < CurrentMap.SizeX; i++)
        {
            for (int j = 0; j < CurrentMap.SizeY; j++)
            {
                if (CurrentMap.CheckPoint(i, j))
                {

                    //walls shadow
                    bool addTile = true;
                    if (CurrentMap.Map[i, j].IsWall)
                    {
                        // A wall is an edge wall if any in-bounds cell of its 3×3 block is not a
                        // wall or, with wallsBorders on, is a different tile. Edge walls use their
                        // own tile and are listed for shadows, while enclosed walls use the
                        // background tile.
                        for (int o = -1; o <= 1; o++)
                        {
                            for (int p = -1; p <= 1; p++)
                            {
                                if (CurrentMap.CheckPoint(i + o, j + p))
                                {
                                    if (!CurrentMap.Map[i + o, j + p].IsWall || (InEditor_System.Instance.wallsBorders && CurrentMap.Map[i + o, j + p] != CurrentMap.Map[i, j]))
                                    {
                                        if (!wallsTempList.Contains(new Vector2Int(i, j)))
                                        {
                                            wallsTempList.Add(new Vector2Int(i, j));
                                        }
                                        addTile = false;
                                        // The break leaves only the inner loop, so the Contains
                                        // check is what keeps the cell from being listed twice.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Non-wall cells clear the wall layer.
                    tilemap_Walls.SetTile(new Vector3Int(i, j, 0), CurrentMap.Map[i, j].IsWall ? (addTile ? ((InEditor_TileWall)CurrentMap.Map[i, j])._backgroundTile : CurrentMap.Map[i, j]._tile) : null);




                    //Clear all floors
                    for (int k = CurrentMap.Map[i, j].zPos; k < tilemap_Floor.Count; k++)
                    {
                        // Layers from the cell's zPos up are emptied and their undertile entries
                        // dropped, so only undertiles beneath the current tile remain.
                        tilemap_Floor[k].SetTile(new Vector3Int(i, j, 0), null);
                        if (CurrentMap.MapUndertiles.ContainsKey(new Vector3Int(i, j, k)))
                        {
                            CurrentMap.MapUndertiles.Remove(new Vector3Int(i, j, k));
                        }
                    }
                    //Draw undertiles
                    if (CurrentMap.MapUndertiles != null && CurrentMap.MapUndertiles.Count > 0)
                    {
                        // Top-down scan that draws only the highest surviving undertile; zPos 2
                        // with undertiles on layers 0 and 1 draws layer 1 and stops.
                        for (int k = (tilemap_Floor.Count - 1); k >= 0; k--)
                        {
                            if (k != CurrentMap.Map[i, j].zPos && CurrentMap.MapUndertiles.ContainsKey(new Vector3Int(i, j, k)))
                            {
                                InEditor_Tile t = CurrentMap.MapUndertiles[new Vector3Int(i, j, k)];
                                tilemap_Floor[k].SetTile(new Vector3Int(i, j, 0), t._tile);
                                break;
                            }
                        }
                    }
                    // Any cell whose layer 0 is still empty gets the first sorted tile as a base.
                    if (!tilemap_Floor[0].GetTile(new Vector3Int(i, j, 0)))
                    {
                        tilemap_Floor[0].SetTile(new Vector3Int(i, j, 0), sortedList[0]._tile);
                    }

                    //Draw Floor Tiles
                    if (!CurrentMap.Map[i, j].IsWall)
                    {
                        // Floor tiles are drawn on the layer given by zPos.
                        tilemap_Floor[CurrentMap.Map[i, j].zPos].SetTile(new Vector3Int(i, j, 0), CurrentMap.Map[i, j].IsWall ? null : CurrentMap.Map[i, j]._tile);
                    }
                }
            }
        }

        //Draw wall ground
        if (CurrentMap.isInitialized)
        {
            for (int i = 0; i < CurrentMap.SizeX; i++)
            {
                for (int j = 0; j < CurrentMap.SizeY; j++)
                {
                    // Each in-bounds non-wall cell paints its own tile on its layer under every
                    // neighbouring wall; a wall next to several floors keeps the last one in scan
                    // order (i, then j, ascending).
                    if (CurrentMap.CheckPoint(i, j, true) && !(CurrentMap.Map[i, j] is InEditor_TileWall))
                    {
                        for (int m = -1; m <= 1; m++)
                        {
                            for (int n = -1; n <= 1; n++)
                            {
                                if (CurrentMap.CheckPoint(i + m, j + n) && CurrentMap.Map[i + m, j + n] is InEditor_TileWall)
                                {
                                    tilemap_Floor[CurrentMap.Map[i, j].zPos].SetTile(new Vector3Int(i + m, j + n, 0), CurrentMap.Map[i, j]._tile);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Lighting is regenerated after each redraw when enabled.
        if (InEditor_System.Instance.generateLight)
            InEditor_System.Instance.GenerateSFSS();
    }

    public void ResetShadows()
    {
        // Removes all wall shadows and empties the edge list, so RegenerateShadows does nothing
        // until the next RedrawMap; mob shadows then follow the current setting.
        if (wallsTempList != null && wallsTempList.Count > 0)
        {
            wallsTempList.Clear();
            DestroyChildsAfter(shadowsParent, 0);
            if (shadowsDictionary != null)
                shadowsDictionary.Clear();
        }

        UpdateMobsShadows();
    }

    /// <summary>
    /// Syncs shadow objects with wallsTempList: destroys shadows whose rounded position is no
    /// longer an edge wall, then adds one for each new edge cell. An empty list returns before any
    /// existing shadow is touched.
    /// </summary>
    public void RegenerateShadows()
    {
        if (shadowsDictionary == null)
            shadowsDictionary = new Dictionary<Vector2Int, GameObject>();

        if (wallsTempList == null || wallsTempList.Count == 0)
            return;

        if (shadowsParent.childCount > 0)
        {
            // Walks backwards; destroyed children stay in the hierarchy until the end of the
            // frame, so the indices stay valid either way.
            for (int i = shadowsParent.childCount - 1; i >= 0; i--)
            {
                if (!wallsTempList.Contains(Vector2Int.RoundToInt(shadowsParent.GetChild(i).transform.position)))
                {
                    shadowsDictionary.Remove(Vector2Int.RoundToInt(shadowsParent.GetChild(i).transform.position));
                    Destroy(shadowsParent.GetChild(i).gameObject);
                }
            }
        }

        for (int i = 0; i < wallsTempList.Count; i++)
        {
            // The dictionary stops a second shadow from being made on a cell that already has one.
            if (!shadowsDictionary.ContainsKey(wallsTempList[i]))
            {
                GameObject shadow = Instantiate(shadowPrefab, shadowsParent);
                shadow.isStatic = false;
                shadow.transform.position = new Vector3(wallsTempList[i].x, wallsTempList[i].y);

                shadowsDictionary.Add(wallsTempList[i], shadow);
            }
        }
    }

    public void UpdateMobsShadows()
    {
        // FindObjectsOfType returns the active Mob components in the loaded scenes.
        Mob[] mobs = FindObjectsOfType<Mob>();

        for (int i = 0; i < mobs.Length; i++)
        {
            mobs[i].EnableShadows(InEditor_System.Instance.autoupdateShadows);
        }
    }

    /// <summary>
    /// Destroys children from the last index down to childCount, keeping the first childCount; 5
    /// children with childCount 2 lose indices 4, 3 and 2. A null parent is ignored, and childCount
    /// only drops at the end of the frame.
    /// </summary>
    public static void DestroyChildsAfter(Transform parent, int childCount = 0)
    {
        if (parent != null && parent.childCount > childCount)
        {
            for (int i = parent.childCount - 1; i >= childCount; i--)
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// True if any collider on the given layer mask lies within radius of position; always false
    /// when object collision checks are off.
    /// </summary>
    public bool CheckColls(Vector2 position, float radius)
    {
        if (!InEditor_System.Instance.checkObjColls)
            return false;

        Collider2D[] allHits = Physics2D.OverlapCircleAll(position, radius, 35651840);
        if (allHits != null && allHits.Length != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tests whether go, placed at position, would overlap a collider outside its own hierarchy,
    /// using go's own colliders as probe shapes; false when collision checks are off.
    /// </summary>
    public bool CheckColls(Vector2 position, GameObject go)
    {
        if (!InEditor_System.Instance.checkObjColls)
            return false;

        Collider2D[] hits = go.GetComponentsInChildren<Collider2D>();
        // Fallback probe for objects with no collider, scaled by X: scale 2 gives radius 0.5.
        float radius = 0.25f * go.transform.localScale.x;

        if (hits.Length == 0)
        {
            Collider2D[] allHits = Physics2D.OverlapCircleAll(position, radius, 35652864);
            if (allHits != null && allHits.Length != 0)
            {
                for (int i = 0; i < allHits.Length; i++)
                {
                    // Without colliders, only go's own object is excluded.
                    if (allHits[i].gameObject != go)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        for (int i = 0; i < hits.Length; i++)
        {
            Collider2D[] allHits;
            // Each probe is 0.1 smaller than its collider, so objects that only touch do not
            // count: radius 0.5 probes 0.4, and a 1×1 box probes 0.9×0.9. Probes are centred on
            // position and unrotated, and other collider types use their world bounds size.
            if (hits[i] is CircleCollider2D)
            {
                allHits = Physics2D.OverlapCircleAll(position, (hits[i] as CircleCollider2D).radius - 0.1f, 35652864);
            }
            else
            {
                allHits = Physics2D.OverlapBoxAll(position, (hits[i] is BoxCollider2D ? (hits[i] as BoxCollider2D).size : (Vector2)hits[i].bounds.size) - Vector2.one * 0.1f, 0, 35652864);
            }

            if (allHits != null && allHits.Length != 0)
            {
                for (int j = 0; j < allHits.Length; j++)
                {
                    // Hits on go or its children are ignored; the first foreign hit returns true.
                    if (!allHits[j].transform.IsChildOf(go.transform))
                    {
                        PR_Editor.Log("Colls: " + allHits[j].gameObject.name);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private void OnDrawGizmos()
    {
        if (DebugDraw)
        {
            // In debug draw mode, outlines each listed edge-wall cell.
            if (wallsTempList != null && wallsTempList.Count > 0)
            {
                foreach (var item in wallsTempList)
                {
                    Gizmos.DrawWireCube(new Vector3(item.x, item.y), Vector3.one);
                }
            }
        }
    }
}
