/*
 * Keeps dungeon floors and spawn positions in step between the Bolt host and its clients, and
 * relays shared rewards and popups between peers. When a remote connection finishes loading a
 * dungeon scene, the host sets the floor depth, waits briefly, then streams the serialized floor
 * map to that connection over the "dungeon" channel and broadcasts the cached spawn position.
 * Clients rebuild the floor from any stream data they receive. CachedSpawnPosition is shared
 * static state: the local scene load sets it, spawn events overwrite it, and the host reads it
 * when announcing spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Bolt;
using UdpKit;
using UnityEngine.SceneManagement;

[BoltGlobalBehaviour]
public class GlobalEventListener_Dungeon : GlobalEventListener
{
    /// <summary>
    /// Vector2.zero means "no custom spawn point"; receivers ignore zero positions.
    /// </summary>
    static public Vector2 CachedSpawnPosition = Vector2.zero;
    private string dung;

    public static UdpChannelName dungeon;
    string sceneName;

    public override void BoltStartBegin()
    {
        base.BoltStartBegin();
        // Created during Bolt startup so later StreamBytes calls have this reliable channel to
        // send on.
        dungeon = BoltNetwork.CreateStreamChannel("dungeon", UdpChannelMode.Reliable, 99);
    }

    public override void SceneLoadRemoteDone(BoltConnection connection)
    {
        // Runs on the host each time a remote connection finishes loading; static locations get no
        // floor sync.
        if (BoltNetwork.IsConnected && BoltNetwork.IsServer)
        {
            sceneName = SceneManager.GetActiveScene().name;
            // Floor only for dungeons, not in "HUB" location
            if ((sceneName != "world") && (!LobbyManager.CheckStaticLocation(sceneName)))
            {
                StartCoroutine(WaitWhilePlayerWillMoved(connection));
            }
                  
        }
    }

    /// <summary>
    /// Runs on every peer after its own scene load; only the host also pins other heroes to itself
    /// and flags the dungeon state.
    /// </summary>
    public override void SceneLoadLocalDone(string scene)
    {
        if (BoltNetwork.IsConnected)
        {
            sceneName = SceneManager.GetActiveScene().name;

            if (!LobbyManager.CheckStaticLocation(scene))
            {
                // Static scenes are never saved as the "loc" preference, so it keeps the last
                // generated dungeon.
                FileBasedPrefs.SetString("loc", scene);
            }

            if (GameManager.Instance && GameManager.Instance.GetComponentInChildren<GenerationManager>().useCustomCP)
            {
                CachedSpawnPosition = GameManager.Instance.GetComponentInChildren<GenerationManager>().customCharacterPosition;

                if (GameManager.Instance.Player_Mine(true))
                {
                    GameManager.Instance.Player_Mine(true).transform.position = CachedSpawnPosition;
                    CameraController.Instance.transform.position = CachedSpawnPosition;
                }
            } else
            {
                // Reset so a spawn point from an earlier scene is not announced for this one.
                CachedSpawnPosition = Vector2.zero;
            }

            if (BoltNetwork.IsServer && GameManager.Instance)
            {
                foreach (var hero in GameManager.Instance.Players_Other())
                {
                    // Assumes the host's own player exists, since its transform is read without a
                    // null check.
                    hero.WaitHost(GameManager.Instance.Player_Mine(true).transform);
                }

                if (DungeonNetworkManager.Instance)
                {
                    DungeonNetworkManager.Instance.ChangeDungState(true);
                }
            }
        }
    }

    /// <summary>
    /// Host-side sequence for one newly loaded connection: set floor depth, pause 0.2 s real time,
    /// stream the map to that connection only, then broadcast the spawn position to all other
    /// peers.
    /// </summary>
    public IEnumerator WaitWhilePlayerWillMoved(BoltConnection connection)
    {
       if (BoltNetwork.IsServer)
        {
            // Dung only for PAK levels
            if (!LobbyManager.CheckStaticLocation())
            {
                DungeonNetworkManager.Instance.ChangeNetworkFloorDeep(GameManager.Instance.curDungLvl);
                yield return new WaitForSecondsRealtime(0.2f);

                // The host sends its existing map; it does not generate a new floor for itself.
                byte[] dungMap = GenerationManager.Instance.GEN.floor.GetBoolMap.SerializeToByteArray();
                connection.StreamBytes(dungeon, dungMap);
                // NO REGENERATE SELF SERVER
            }
            
            SendPlayerSpawnPosition(CachedSpawnPosition);

        }
    }

    
    public override void StreamDataReceived(BoltConnection connection, UdpStreamData data)
    {
        if (BoltNetwork.IsClient)
        {
            // Every incoming stream on a client is treated as a floor map, whatever channel it
            // came on.
            GenerationManager.Instance.GEN.SetFloorFromServer(data.Data);
        }
    }

    #region event senders

    /// <summary>
    /// Sums CharacterLvl over all player-info entities; a positive calcBaseLvl also adds BaseLvl /
    /// calcBaseLvl with integer division. Example, calcBaseLvl 3 and players (5, base 10) and (7,
    /// base 4): 5+3 + 7+1 = 16.
    /// </summary>
    public static int GetGlobalLvl(int calcBaseLvl = 0)
    {
        var calcGlobalLvl = 0;
        foreach (var entity in BoltNetwork.Entities)
        {
            if (entity.StateIs<IPlayerInfo>())
            {
                calcGlobalLvl += entity.GetState<IPlayerInfo>().CharacterLvl;
                if (calcBaseLvl > 0)
                {
                    calcGlobalLvl += (int)entity.GetState<IPlayerInfo>().BaseLvl / calcBaseLvl;
                }
            }
        }
        return calcGlobalLvl;
    }


    public static void SendEvent_ForceDungRequest()
    {
        if (BoltNetwork.IsConnected)
        {
            if (BoltNetwork.IsClient)
            {
                // Only clients ask; the host answers by streaming the floor to every connection.
                var evnt = GlobalEvent_ForceDungRequest.Create();
                evnt.Send();
            }
        }
    }


    /// <summary>
    /// The four money senders share one event type and each sets a single field, so the receiver
    /// applies only fields above zero.
    /// </summary>
    public static void SendEvent_GetGold(int value)
    {
        var evnt = GlobalEvent_GetMoney.Create(GlobalTargets.Others);
        evnt.ValueGold = value;
        evnt.Send();
    }
    public static void SendEvent_GetGems(int value)
    {
        var evnt = GlobalEvent_GetMoney.Create(GlobalTargets.Others);
        evnt.ValueGems = value;
        evnt.Send();
    }

    public static void SendEvent_GetHP(int value)
    {
        var evnt = GlobalEvent_GetMoney.Create(GlobalTargets.Others);
        evnt.GetHeal = value;
        evnt.Send();
    }
    public static void SendEvent_GetMP(int value)
    {
        var evnt = GlobalEvent_GetMoney.Create(GlobalTargets.Others);
        evnt.GetMana = value;
        evnt.Send();
    }

    public static void SendEvent_GetXP(int value)
    {
        var evnt = GlobalEvent_GetXP.Create(GlobalTargets.Others);
        evnt.Value = value;
        evnt.Send();
    }

    public static void SendEvent_ShowPopup(Vector2 worldPosition, string textDef, string textTrans, Color c)
    {
        if (BoltNetwork.IsConnected)
        {
            // Only textDef is sent; textTrans is not put on the event.
            var evnt = Event_ShowPopup.Create(GlobalTargets.Others);
            evnt.Position = worldPosition;
            evnt.PopupText = textDef;
            evnt.Color = c;
            evnt.Send();
        }
    }

    public static void SendPlayerSpawnPosition(Vector2 position)
    {
        if (BoltNetwork.IsConnected)
        {
            var evnt = GlobalEvent_PlayerSpawn.Create(GlobalTargets.Others);
            evnt.Position = (Vector3)position;
            evnt.Send();
        }
    }

    public static void SendPlayerSpawnEntity(BoltEntity character)
    {
        if (BoltNetwork.IsConnected)
        {
            // Sets only Character, not Position, so receivers skip the spawn unless Position is
            // nonzero.
            var evnt = GlobalEvent_PlayerSpawn.Create(GlobalTargets.Others);
            evnt.Character = character;
            evnt.Send();
        }
    }


    #endregion

    #region event catchers

    public override void OnEvent(GlobalEvent_ForceDungRequest evnt)
    {
        if (BoltNetwork.IsServer)
        {
            foreach (var bolt in BoltNetwork.Connections)
            {
                // Reserialized for each connection and sent to all of them, not just the
                // requester.
                byte[] dungMap = GenerationManager.Instance.GEN.floor.GetBoolMap.SerializeToByteArray();
                bolt.StreamBytes(dungeon, dungMap);
            }
        }
    }

    public override void OnEvent(GlobalEvent_ForceDungSend evnt)
    {
        if (BoltNetwork.IsClient)
        {

        }
    }

    public override void OnEvent(GlobalEvent_PlayerSpawn evnt)
    {
        // Host ignores spawn events; clients create a character only for positions sent by another
        // peer.
        if (!BoltNetwork.IsServer)
        {
            if (!evnt.FromSelf)
            {
                if (evnt.Position != Vector3.zero)
                {
                    GenerationManager.Instance.GEN.CreateCharacter(evnt.Position, true);
                }
            }
            

            if (evnt.Position != Vector3.zero)
            {
                CachedSpawnPosition = evnt.Position;
            }
        }
    }

    /// <summary>
    /// After 0.5 s real time, turns on physics for the character's Rigidbody2D and makes it
    /// dynamic.
    /// </summary>
    public IEnumerator ActivatePlayer(BoltEntity character)
    {
        yield return new WaitForSecondsRealtime(0.5f);

        character.GetComponent<Rigidbody2D>().simulated = true;
        character.GetComponent<Rigidbody2D>().isKinematic = false;
    }
    
    public override void OnEvent(GlobalEvent_GetMoney evnt)
    {
        if (!evnt.FromSelf)
        {
            // Gold
            if (evnt.ValueGold > 0)
            {
                GameManager.Instance.AddMoney(evnt.ValueGold, ignoreMax: true);
            }
            // Gems
            if (evnt.ValueGems > 0)
            {
                GameManager.Instance.AddCrystall(evnt.ValueGems, true);
            }
            // Heal
            if (evnt.GetHeal > 0)
            {
                GameManager.Instance.HealMe(evnt.GetHeal);
            }
            // Mana
            if (evnt.GetMana > 0)
            {
                GameManager.Instance.HealMeMana(evnt.GetMana);
            }
        }
    }

    public override void OnEvent(GlobalEvent_GetXP evnt)
    {
        if (!evnt.FromSelf)
        {
            if (GameManager.Instance.Player_Mine(true))
            {
                // XP is halved while the local player is dead; 25 XP becomes (int)12.5 = 12.
                GameManager.Instance.Player_Mine(true).AddXP((int)(evnt.Value * (GameManager.Instance.Player_Mine(true).alive ? 1f : 0.5f)), true, evnt.XpSource);
            }
        }
    }

    public override void OnEvent(Event_ShowPopup evnt)
    {
        if (PopupTextManager.Instance)
        {
            // Popups from this peer are skipped, so only other peers' popups are shown.
            if (!evnt.FromSelf)
            {
                var pText = evnt.PopupText;
                PopupTextManager.Instance.CreatePopupText_WorldPosition(evnt.Position, pText, evnt.Color);
            }
        }
    }
    #endregion
}
