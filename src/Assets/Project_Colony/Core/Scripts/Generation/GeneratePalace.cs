/*
 * Builds a palace-style floor by chaining room prefabs through their doors, then places the player
 * and the stairs. Generate resets the map and calls GenerateRooms, which seeds one room near the
 * map centre and repeatedly asks TryGenerateNeighbour to attach new rooms to a randomly chosen
 * existing one. Each accepted placement goes through GenerateRoom, which links both rooms as
 * neighbours, carves a corridor and door with CreateDoor, and paints the new room's area as floor.
 * tempPalaceRooms (placed instances) and the inherited rooms list (their Room rectangles) are
 * appended in step, so equal indices describe the same room. After the layout is done, Generate
 * hides wall pieces on sides that gained a door and picks the start and stairs rooms.
 */
using System.Collections.Generic;
using UnityEngine;
using static Floor;

public class GeneratePalace : Generation {
    /// <summary>
    /// Side of a source room to grow from; _None takes 0, so North to West are 1 to 4.
    /// </summary>
    private enum Directions {
        _None = 0,
        North,
        Est,
        South,
        West
    };

    /// <summary>
    /// Prefab templates to copy; their DoorNorth/DoorEst/DoorSouth/DoorWest values are offsets
    /// along the room edge, with -1 meaning no door on that side.
    /// </summary>
    public PalaceRoom[] palaceRooms;
    /// <summary>
    /// Instances created during this generation, kept in the same order as rooms so
    /// tempPalaceRooms[i].room is rooms[i].
    /// </summary>
    List<PalaceRoom> tempPalaceRooms;
    public GameObject doorPrefab;
    public bool debug;
    float timer;

    /// <summary>
    /// Order matters: the layout must exist before the floor is normalised and built, and the start
    /// and stairs search needs every room placed and linked.
    /// </summary>
    public void Generate() {
        timer = Time.time;
        // Comparing to false uses Unity's object bool test, so a missing or destroyed manager is
        // fetched again from this object.
        if (GenerManager == false) {
            GenerManager = GetComponent<GenerationManager>();
        }
        GeneratePalaceVoid();

        floor.NormalizeMap();
        BuildFloor(floor, false);
        BuildDecorations(false);

        int startId = -1, endId = -1;
        float distance = 0;
        for (int i = 0; i < tempPalaceRooms.Count; i++) {
            // Rooms that opt in deactivate the objects listed for each side that has a neighbour,
            // for example wall pieces covering an unused doorway.
            if (tempPalaceRooms[i].useDirectionDisabling) {
                if (tempPalaceRooms[i].disable_IfDoorNorth.Length > 0 && tempPalaceRooms[i].neighbr_N != null) {
                    for (int d = 0; d < tempPalaceRooms[i].disable_IfDoorNorth.Length; d++) {
                        tempPalaceRooms[i].disable_IfDoorNorth[d].SetActive(false);
                    }
                }
                if (tempPalaceRooms[i].disable_IfDoorEst.Length > 0 && tempPalaceRooms[i].neighbr_E != null) {
                    for (int d = 0; d < tempPalaceRooms[i].disable_IfDoorEst.Length; d++) {
                        tempPalaceRooms[i].disable_IfDoorEst[d].SetActive(false);
                    }
                }
                if (tempPalaceRooms[i].disable_IfDoorSouth.Length > 0 && tempPalaceRooms[i].neighbr_S != null) {
                    for (int d = 0; d < tempPalaceRooms[i].disable_IfDoorSouth.Length; d++) {
                        tempPalaceRooms[i].disable_IfDoorSouth[d].SetActive(false);
                    }
                }
                if (tempPalaceRooms[i].disable_IfDoorWest.Length > 0 && tempPalaceRooms[i].neighbr_W != null) {
                    for (int d = 0; d < tempPalaceRooms[i].disable_IfDoorWest.Length; d++) {
                        tempPalaceRooms[i].disable_IfDoorWest[d].SetActive(false);
                    }
                }
            }

            // The first room allowed as start becomes startId; i is reset so rooms before it are
            // rescanned as stairs candidates, and because the loop then increments, the rescan
            // resumes at index 1.
            if (tempPalaceRooms[i].canBeStartRoom && startId == -1) {
                startId = i;
                i = 0;
            } else if (startId >= 0 && tempPalaceRooms[i].canBeStairsRoom) {
                // Keeps the stairs-capable room whose centre is farthest from the start centre;
                // with distance starting at 0 and a strict comparison, a room at the very same
                // centre never wins.
                if (Vector2.Distance(tempPalaceRooms[startId].room.Center, tempPalaceRooms[i].room.Center) > distance) {
                    distance = Vector2.Distance(tempPalaceRooms[startId].room.Center, tempPalaceRooms[i].room.Center);
                    endId = i;
                }
            }
        }

        // Both startId and endId must have been set by the scan above; positions are the room's
        // x1/y1 corner plus the prefab's local offsets.
        CreateCharacter(new Vector3(tempPalaceRooms[startId].room.x1 + tempPalaceRooms[startId].StartPosition.x,
            tempPalaceRooms[startId].room.y1 + tempPalaceRooms[startId].StartPosition.y, 0), true);
        Instantiate(stairs, new Vector3(tempPalaceRooms[endId].room.x1 + tempPalaceRooms[endId].StairsPosition.x,
            tempPalaceRooms[endId].room.y1 + tempPalaceRooms[endId].StairsPosition.y, 0), Quaternion.identity, transform);
        Invoke("UpdateSFSS", .05f); //обновление мебели в комнате для их сортировки, должно происходить после генерации комнат
    }

    private void GeneratePalaceVoid() {
        // The map is 8 tiles larger than the requested size in each axis, for example width 50
        // gives sizeX 58.
        sizeX = (int)GenerManager.width + 8;
        sizeY = (int)GenerManager.height + 8;
        if (GameManager.Instance.WG == null) {
            GameManager.Instance.WG = GameManager.Instance.GetComponent<WorldGrid>();
        }
        GameManager.Instance.WG.InitGrid(sizeX, sizeY);
        floor = new Floor(sizeX, sizeY);
        floor.ClearMap();
        // Clearing rooms is what keeps it index-aligned with the new tempPalaceRooms list created
        // in GenerateRooms.
        rooms.Clear();
        GenerateRooms();
    }

    private void GenerateRooms() {
        int limit = 0;
        tempPalaceRooms = new List<PalaceRoom>();
        // Stops once roomsCount rooms exist or after 150 iterations that added nothing, so a
        // layout with no free space cannot loop forever.
        while (tempPalaceRooms.Count < GenerManager.roomsCount && limit < 150) {
            // Picks an existing room to grow from; with no rooms yet Random.Range(0, 0) returns 0
            // and the seed branch below takes over.
            int pickedRoom = Random.Range(0, tempPalaceRooms.Count);
            if (debug) {
                Debug.Log("index: " + pickedRoom + ", rooms count: " + tempPalaceRooms.Count);
            }
            bool success = false; //успешно ли была создана комната рядом
            if (rooms.Count == 0) { //создание первой комнаты (в центре карты)
                pickedRoom = Random.Range(0, palaceRooms.Length);
                GameObject newRoom = Instantiate(palaceRooms[pickedRoom].gameObject, transform); //создание комнаты из префаба
                tempPalaceRooms.Add(newRoom.GetComponent<PalaceRoom>());
                // Integer Random.Range excludes its upper bound, so the offset is -5 to 4 and the
                // coordinate lands 4 below to 5 above the middle, for example 25 to 34 when sizeX
                // is 58.
                Vector2Int center = new Vector2Int(sizeX / 2 - Random.Range(-5, 5), (sizeY / 2) - Random.Range(-5, 5));
                Room tempRoom = new Room(center.x, palaceRooms[pickedRoom].sizeX, center.y, palaceRooms[pickedRoom].sizeY);
                floor.FillArea(tempRoom.x1, tempRoom.x2 - tempRoom.x1,
                    tempRoom.y1, tempRoom.y2 - tempRoom.y1, TileTypes.floor);
                rooms.Add(tempRoom);
                // The seed is the only instance, so it becomes the room to expand in this same
                // iteration.
                pickedRoom = 0;
                tempPalaceRooms[pickedRoom].room = tempRoom;
                PlaceRoom(tempPalaceRooms[pickedRoom].gameObject, tempRoom);
            }
            // Each open door side with no neighbour gets one attempt; success is overwritten by
            // every call, so it ends up holding only the last attempted side's result, and stays
            // false when no side was tried.
            if (tempPalaceRooms[pickedRoom].DoorNorth > -1 && tempPalaceRooms[pickedRoom].neighbr_N == null) {
                TryGenerateNeighbour(tempPalaceRooms[pickedRoom], Directions.North, out success); //создание комнаты к Северу от защищаемой
            }
            if (tempPalaceRooms[pickedRoom].DoorEst > -1 && tempPalaceRooms[pickedRoom].neighbr_E == null) {
                TryGenerateNeighbour(tempPalaceRooms[pickedRoom], Directions.Est, out success); //создание комнаты к Востоку от защищаемой
            }
            if (tempPalaceRooms[pickedRoom].DoorSouth > -1 && tempPalaceRooms[pickedRoom].neighbr_S == null) {
                TryGenerateNeighbour(tempPalaceRooms[pickedRoom], Directions.South, out success); //создание комнаты к Югу от защищаемой
            }
            if (tempPalaceRooms[pickedRoom].DoorWest > -1 && tempPalaceRooms[pickedRoom].neighbr_W == null) {
                TryGenerateNeighbour(tempPalaceRooms[pickedRoom], Directions.West, out success); //создание комнаты к Западу от защищаемой
            }

            if (debug) {
                Debug.Log("rooms count: " + tempPalaceRooms.Count + "(max: " + GenerManager.roomsCount + "), fails: " + limit);
            }
            if (!success) {
                limit++;
            }
            if (limit >= 150) {
                break;
            }
        }
    }

    private void TryGenerateNeighbour(PalaceRoom sourceRoom, Directions targetDirection, out bool success) {
        // Corridor length between rooms: 0 with 30% chance, otherwise 2 with 80% (56% overall) or
        // 3 (14% overall).
        GenerManager.roomsOffset = (Random.value < .3f) ? (0) : ((Random.value < .8f) ? (2) : (3)); //дорожка между комнатами
        int limit = 0;
        Vector2Int pos = new Vector2Int();
        // Sweeps all prefabs repeatedly; limit grows after each full sweep and is checked after
        // every candidate, so the call gives up during the sixteenth sweep, after fifteen full
        // passes plus one candidate.
        while (true) {
            for (int i = 0; i < palaceRooms.Length; i ++) {
                if (debug) {
                    Debug.Log("try connect " + sourceRoom + " with " + palaceRooms[i] + "...");
                }
                switch (targetDirection) {
                    case Directions.North:
                        // Aligns the candidate's south door with the source's north door: with x1
                        // 20, DoorNorth 3 and candidate DoorSouth 1, pos.x is 22 and the candidate
                        // door sits at column 23, the same as 20 + 3.
                        pos.x = sourceRoom.room.x1 + sourceRoom.DoorNorth - palaceRooms[i].DoorSouth;
                        pos.y = sourceRoom.room.y2 + 1 + GenerManager.roomsOffset;
                        // A candidate is considered only when CheckFieldFloor returns false for
                        // its footprint with margin argument 1, and then accepted with only 10%
                        // chance, which spreads picks across prefabs.
                        if (!floor.CheckFieldFloor(pos.x, pos.y, palaceRooms[i].sizeX, palaceRooms[i].sizeY, 1)) {
                            if (palaceRooms[i].DoorSouth > -1 && Random.value < .1f) {
                                if (debug) {
                                    Debug.Log("Is " + (pos.x + palaceRooms[i].sizeX - 1) + ":" + (pos.y + palaceRooms[i].sizeY - 1) + " a floor?.");
                                }
                                GenerateRoom(pos, sourceRoom, palaceRooms[i], sourceRoom.room, targetDirection);
                                success = true;
                                return;
                            }
                        }
                        break;
                    case Directions.Est:
                        pos.x = sourceRoom.room.x2 + 1 + GenerManager.roomsOffset;
                        pos.y = sourceRoom.room.y1 + sourceRoom.DoorEst - palaceRooms[i].DoorWest;
                        if (!floor.CheckFieldFloor(pos.x, pos.y, palaceRooms[i].sizeX, palaceRooms[i].sizeY, 1)) {
                            // East placement also requires source x2 plus the candidate width to
                            // stay below map width minus 1.
                            if (sourceRoom.room.x2 + palaceRooms[i].sizeX < sizeX - 1) {
                                if (palaceRooms[i].DoorWest > -1 && Random.value < .1f) {
                                    if (debug) {
                                        Debug.Log("Is " + (pos.x + palaceRooms[i].sizeX - 1) + ":" + (pos.y + palaceRooms[i].sizeY - 1) + " a floor?.");
                                    }
                                    GenerateRoom(pos, sourceRoom, palaceRooms[i], sourceRoom.room, targetDirection);
                                    success = true;
                                    return;
                                }
                            }
                        }
                        break;
                    case Directions.South:
                        pos.x = sourceRoom.room.x1 + sourceRoom.DoorSouth - palaceRooms[i].DoorNorth;
                        // The new room sits below the source: its top edge leaves one tile plus
                        // roomsOffset before the source's y1.
                        pos.y = sourceRoom.room.y1 - palaceRooms[i].sizeY - 1 - GenerManager.roomsOffset;
                        if (!floor.CheckFieldFloor(pos.x, pos.y, palaceRooms[i].sizeX, palaceRooms[i].sizeY, 1)) {
                            // South placement adds a bound on source y2 plus candidate height
                            // against map height minus 1.
                            if (sourceRoom.room.y2 + palaceRooms[i].sizeY < sizeY - 1) {
                                if (palaceRooms[i].DoorNorth > -1 && Random.value < .1f) {
                                    if (debug) {
                                        Debug.Log("Is " + (pos.x + palaceRooms[i].sizeX - 1) + ":" + (pos.y + palaceRooms[i].sizeY - 1) + " a floor?.");
                                    }
                                    GenerateRoom(pos, sourceRoom, palaceRooms[i], sourceRoom.room, targetDirection);
                                    success = true;
                                    return;
                                }
                            }
                        }
                        break;
                    case Directions.West:
                        // Mirror of the south case along x: the candidate's right edge leaves one
                        // tile plus roomsOffset before the source's x1.
                        pos.x = sourceRoom.room.x1 - palaceRooms[i].sizeX - 1 - GenerManager.roomsOffset;
                        pos.y = sourceRoom.room.y1 + sourceRoom.DoorWest - palaceRooms[i].DoorEst;
                        if (!floor.CheckFieldFloor(pos.x, pos.y, palaceRooms[i].sizeX, palaceRooms[i].sizeY, 1)) {
                            if (palaceRooms[i].DoorEst > -1 && Random.value < .1f) {
                                if (debug) {
                                    Debug.Log("Is " + (pos.x + palaceRooms[i].sizeX - 1) + ":" + (pos.y + palaceRooms[i].sizeY - 1) + " a floor?.");
                                }
                                GenerateRoom(pos, sourceRoom, palaceRooms[i], sourceRoom.room, targetDirection);
                                success = true;
                                return;
                            }
                        }
                        break;
                }
                if (limit >= 15) {
                    success = false;
                    return;
                }
                if (debug) {
                    Debug.Log("Connecting " + sourceRoom + " with " + palaceRooms[i] + " was failed.");
                }
            }
            limit++;
        }
    }

    private void GenerateRoom(Vector2Int pos, PalaceRoom sourceRoom, PalaceRoom targetRoom, Room sourceData, Directions targetDirection) {
        if (debug) {
            Debug.Log(targetRoom.ToString());
        }
        // Instantiated from the template; the template itself is never linked, only the new
        // instance.
        GameObject newRoom = Instantiate(targetRoom.gameObject, transform); //создание комнаты из префаба
        if (debug) {
            Debug.Log(newRoom.ToString());
        }
        tempPalaceRooms.Add(newRoom.GetComponent<PalaceRoom>());
        if (debug) {
            Debug.Log(tempPalaceRooms[tempPalaceRooms.Count - 1].ToString());
        }
        switch (targetDirection) {
            case Directions.North:
                // Links are set on both rooms so neither side is offered for expansion again and
                // Generate can read them when disabling wall pieces.
                sourceRoom.neighbr_N = tempPalaceRooms[tempPalaceRooms.Count - 1];
                tempPalaceRooms[tempPalaceRooms.Count - 1].neighbr_S = sourceRoom;
                //сдвиг относительно защищаемой комнаты
                if (debug) {
                    Debug.Log("source: " + sourceRoom.sizeX + ", pos: " + pos + ", souce room - " + sourceData.x1 + ":" + sourceData.y1 + "; sourceRoom.DoorSouth: " + sourceRoom.DoorSouth);
                }
                CreateDoor(new Vector2Int(sourceData.x1 + sourceRoom.DoorNorth, sourceData.y2),
                    new Vector2Int(sourceData.x1 + sourceRoom.DoorNorth, sourceData.y2 + GenerManager.roomsOffset), (rooms.Count < 5) ? (1) : (.3f), true);
                break;
            case Directions.Est:
                sourceRoom.neighbr_E = tempPalaceRooms[tempPalaceRooms.Count - 1];
                tempPalaceRooms[tempPalaceRooms.Count - 1].neighbr_W = sourceRoom;
                //сдвиг относительно защищаемой комнаты
                CreateDoor(new Vector2Int(sourceData.x2, sourceData.y1 + sourceRoom.DoorEst),
                    new Vector2Int(sourceData.x2 + GenerManager.roomsOffset, sourceData.y1 + sourceRoom.DoorEst), (rooms.Count < 5) ? (1) : (.3f), false);
                break;
            case Directions.South:
                sourceRoom.neighbr_S = tempPalaceRooms[tempPalaceRooms.Count - 1];
                tempPalaceRooms[tempPalaceRooms.Count - 1].neighbr_N = sourceRoom;
                //сдвиг относительно защищаемой комнаты
                CreateDoor(new Vector2Int(sourceData.x1 + sourceRoom.DoorSouth, sourceData.y1 - 1),
                    new Vector2Int(sourceData.x1 + sourceRoom.DoorSouth, sourceData.y1 - 1 - GenerManager.roomsOffset), (rooms.Count < 5) ? (1) : (.3f), true);
                break;
            case Directions.West:
                sourceRoom.neighbr_W = tempPalaceRooms[tempPalaceRooms.Count - 1];
                tempPalaceRooms[tempPalaceRooms.Count - 1].neighbr_E = sourceRoom;
                //сдвиг относительно защищаемой комнаты
                CreateDoor(new Vector2Int(sourceData.x1 - 1, sourceData.y1 + sourceRoom.DoorWest),
                    new Vector2Int(sourceData.x1 - 1 - GenerManager.roomsOffset, sourceData.y1 + sourceRoom.DoorWest), (rooms.Count < 5) ? (1) : (.3f), false);
                break;
        }

        // The Room rectangle is built from pos and the template size; it is recorded and painted
        // as floor after the corridor, so the new area is marked before the next CheckFieldFloor
        // query.
        Room tempRoom = new Room(pos.x, targetRoom.sizeX, pos.y, targetRoom.sizeY); //класс "комната" для процедурной генерации
        tempPalaceRooms[tempPalaceRooms.Count - 1].room = tempRoom;
        rooms.Add(tempRoom);
        PlaceRoom(tempPalaceRooms[tempPalaceRooms.Count - 1].gameObject, tempPalaceRooms[tempPalaceRooms.Count - 1].room);
        floor.FillArea(tempRoom.x1, tempRoom.x2 - tempRoom.x1,
            tempRoom.y1, tempRoom.y2 - tempRoom.y1, TileTypes.floor);
    }

    /// <summary>
    /// Carves a straight corridor from start to end inclusive and places zero, one or two doors;
    /// horizontal is true for north and south links and rotates doors by -90 degrees.
    /// </summary>
    private void CreateDoor(Vector2Int start, Vector2Int end, float chanceToClosed, bool horizontal) {
        Debug.Log("horizontal: " + horizontal + ", start: " + start + ", end: " + end);
        if (!horizontal) {
            // Mathf.Sign returns 1 for zero, so when start equals end the loop still runs exactly
            // once and carves one tile.
            for (int x1 = start.x; x1 != end.x + (int)Mathf.Sign(end.x - start.x); x1 += (int)Mathf.Sign(end.x - start.x)) {
                floor.SetTile(x1, start.y, TileTypes.floor);
            }
        }
        else {
            for (int y1 = start.y; y1 != end.y + (int)Mathf.Sign(end.y - start.y); y1 += (int)Mathf.Sign(end.y - start.y)) {
                floor.SetTile(start.x, y1, TileTypes.floor);
            }
        }

        // A zero-length corridor gets one door at that tile, skipped with 20% chance once more
        // than 5 rooms exist.
        if (start == end) {
            if (tempPalaceRooms.Count > 5 && Random.value >= .8f) {
                return;
            }
            GameObject g = Instantiate(doorPrefab, new Vector3(start.x, start.y, 0), Quaternion.Euler(0, 0, (horizontal) ? (-90) : (0)), transform); //создание двери
            g.GetComponent<UO_Door>().needKey = false;
            // OnUse is triggered with probability 1 minus chanceToClosed.
            if (Random.value > chanceToClosed) {
                g.GetComponent<UO_Door>().OnUse();
            }
        }
        else if (Random.value < .4f) {
            if (tempPalaceRooms.Count <= 5 || Random.value < .7f) {
                GameObject g = Instantiate(doorPrefab, new Vector3(start.x, start.y, 0), Quaternion.Euler(0, 0, (horizontal) ? (-90) : (0)), transform); //создание двери
                g.GetComponent<UO_Door>().needKey = false;
                if (Random.value > chanceToClosed) {
                    g.GetComponent<UO_Door>().OnUse();
                }
            }
            if (Random.value < .4f) {
                GameObject g = Instantiate(doorPrefab, new Vector3(end.x, end.y, 0), Quaternion.Euler(0, 0, (horizontal) ? (-90) : (0)), transform); //создание двери
                g.GetComponent<UO_Door>().needKey = false;
                if (Random.value > chanceToClosed) {
                    g.GetComponent<UO_Door>().OnUse();
                }
            }
        }
        else {
            if (tempPalaceRooms.Count > 5 && Random.value >= .8f) {
                return;
            }

            // Otherwise one door goes at the integer midpoint, for example y from 10 to 13 gives
            // 11, and is skipped with 20% chance beyond 5 rooms.
            GameObject g = Instantiate(doorPrefab, new Vector3((start.x + end.x) / 2, (start.y + end.y) / 2, 0), Quaternion.Euler(0, 0, (horizontal) ? (-90) : (0)), transform); //создание двери
            g.GetComponent<UO_Door>().needKey = false;
            if (Random.value > chanceToClosed) {
                g.GetComponent<UO_Door>().OnUse();
            }
        }
    }

    /// <summary>
    /// Makes a copy of the room at the world origin and returns its PalaceRoom; the debug text
    /// reports a half-tile offset of (0.5, 0.5) when both centre coordinates are whole numbers,
    /// otherwise (0.5, 0).
    /// </summary>
    private PalaceRoom BuildEnvironment(PalaceRoom r) {
        if (debug) {
            Debug.Log("room (center: " + r.room.Center + ") has a " + ((((r.room.centerX % 1f == 0f && r.room.centerY % 1f == 0f) ? (Vector2.one) : (Vector2.right)) * 0.5f).ToString()) + " offset");
        }
        return Instantiate(r.gameObject, Vector2.zero, Quaternion.identity, transform).GetComponent<PalaceRoom>();
    }

    private void PlaceRoom(GameObject go, Room room) {
        // Shifts by half a tile on each axis, for example a centre of (30, 20) becomes (29.5,
        // 19.5).
        go.transform.position = room.Center - Vector2.one * 0.5f; //ставит комнату по центру
    }

    void OnGUI() {
        if (debug && rooms.Count > 0) {
            for (int i = 0; i < rooms.Count; i++) {
                // Labels stack 37 pixels apart; the text labelled width and height prints x2 and
                // y2.
                GUI.Label(new Rect(10, 37 * i, 300, 35), "rooms [" + i + "] (x1: " + rooms[i].x1 + ", width: " + rooms[i].x2 + ", y1: " + rooms[i].y1 + ", height: " + rooms[i].y2);
            }
        }
    }
}
