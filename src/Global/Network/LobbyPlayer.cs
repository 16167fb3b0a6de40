/*
 * Networked lobby entry for one player, bound to a row in the room UI. On attach it creates the
 * row, connects state-change callbacks to that row's labels, icon, colour and ready mark, and on
 * the owner fills state from FileBasedPrefs. A coroutine then waits for DungeonNetworkManager,
 * registers in its lobby list, and once every connection has a row, picks the colour again and
 * sets initialed, which makes this player's colour visible to others' colour checks. FixedUpdate
 * separately keeps the player listed in GameManager.playersInfoList. The host can kick the owner
 * through an entity event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Bolt;
using Bolt.Matchmaking;

public class LobbyPlayer : EntityEventListener<IPlayerInfo>
{
    public PlayerContainer PC;
    public int GetIndex
    {
        get
        {
            if (!entity.IsAttached)
            {
                // -1 marks a detached entity; playerColor also falls back to this value.
                return -1;
            }
            return state.Index;
        }
    }

    public CharacterPhotonController NetCharacter;

    public int playerColor
    {
        get
        {
            if (!entity.IsAttached)
            {
                return GetIndex;
            }
            return state.ColorIndex;
        }
    }
    public bool added = false;
    public bool initialed = false;

    private void FixedUpdate()
    {
        // Clearing added while there is no NetCharacter makes the registration check run again on
        // each fixed step.
        if (NetCharacter == null)
        {
            added = false;
        }

        if (!added)
        {
            if (GameManager.Instance)
            {
                if (entity.IsAttached && !GameManager.Instance.playersInfoList.Contains(this))
                {
                    GameManager.Instance.playersInfoList.Add(this);
                    added = true;

                    if (NetCharacter)
                    {
                        NetCharacter.LoadColors();
                    }

                    if (entity.IsOwner)
                    {
                        // The owner's ready flag is cleared when it first registers with
                        // GameManager.
                        state.Ready = false;
                    }
                }
            }
        }
    }

    public override void Attached()
    {
        PC = NetworkConnectManager.Instance.AddPlayerInRoom(entity).GetComponent<PlayerContainer>();

        state.AddCallback("Nickname", () =>
        {
            // Shows the index as 1-based, so Index 0 appears as "[1]".
            PC.Title.text = "[" + (state.Index + 1).ToString() + "]  " + Crosstales.BWF.BWFManager.ReplaceAll(state.Nickname);
        });

        state.AddCallback("ColorIndex", () =>
        {
            ChangeColor();
        });

        state.AddCallback("ClassIndex", () =>
        {
            PC.charIcon.sprite = NetworkConnectManager.Instance.charIcons[state.ClassIndex];
        });

        state.AddCallback("BaseLvl", () =>
        {
            PC.lvl_Base.text = state.BaseLvl.ToString();
        });

        state.AddCallback("CharacterLvl", () =>
        {
            PC.lvl.text = state.CharacterLvl.ToString();
        });

        state.AddCallback("Index", () =>
        {
            NetworkConnectManager.Instance.InRoomUpdatePlayerList(BoltMatchmaking.CurrentSession);
        });

        state.AddCallback("Ready", OnReady);

        if (entity.IsOwner)
        {
            state.ColorIndex = LobbyManager.CheckSelectedColor(entity, state.ColorIndex);

            // Profile fields are filled only while Index is still 0; Index becomes
            // ConnectionsCurrent - 1, e.g. 2 when three connections exist.
            if (state.Index == 0)
            {
                state.Nickname = FileBasedPrefs.GetString("playerName", GameManager.charClass(FileBasedPrefs.GetInt("curChar", 0)));
                // The host starts ready; clients start not ready.
                state.Ready = BoltNetwork.IsServer;
                state.BaseLvl = FileBasedPrefs.GetInt("guildLvl", 1);
                state.CharacterLvl = FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0).ToString(), 0);
                state.IsHost = BoltNetwork.IsServer;
                state.Index = BoltMatchmaking.CurrentSession.ConnectionsCurrent - 1;
            }
            state.ClassIndex = FileBasedPrefs.GetInt("curChar", 0);
        }

        if (NetworkConnectManager.Instance && BoltMatchmaking.CurrentSession.ConnectionsCurrent > 0)
        {
            NetworkConnectManager.Instance.InRoomUpdatePlayerList(BoltMatchmaking.CurrentSession);
        }

        StartCoroutine(WaitLobbyManager());
    }

    public void OnReady()
    {
        if (NetworkConnectManager.Instance && PC)
        {
            PC.ChangeReadyState(state.Ready);

            if (BoltNetwork.IsServer)
            {
                NetworkConnectManager.Instance.InRoomUpdatePlayerList(BoltMatchmaking.CurrentSession);
            }
        }
        Debug.Log("READY - " + (NetCharacter ? NetCharacter.name : "character is null ") + " Ready : " + state.Ready);
    }

    IEnumerator WaitLobbyManager()
    {
        while (!DungeonNetworkManager.Instance)
        {
            yield return new WaitForFixedUpdate();
        }

        if (!DungeonNetworkManager.Instance.lobbyPlayers.Contains(this))
        {
            DungeonNetworkManager.Instance.lobbyPlayers.Add(this);
        }

        OnReady();
        if (entity.IsOwner)
        {
            // Waits until a row exists for every current connection, so the second colour check
            // sees the players that joined earlier.
            while (NetworkConnectManager.Instance.AllPlayers.Count < BoltMatchmaking.CurrentSession.ConnectionsCurrent)
            {
                yield return new WaitForFixedUpdate();
            }

            state.ColorIndex = LobbyManager.CheckSelectedColor(entity, state.ColorIndex);
        }
        // Set last, so this player's colour is ignored by others' checks until it has settled.
        initialed = true;
    }

    public void UpdHostState()
    {
    }

    public void ChangeColor()
    {
        PC.SelectColor(playerColor, true);
    }

    public override void Detached()
    {
        base.Detached();
        Debug.Log("Player detached...");
        if (BoltNetwork.IsConnected && BoltMatchmaking.CurrentSession != null)
        {
            // Only remote copies remove the room row; the owner's own detach leaves the UI alone.
            if (!entity.IsOwner)
            {
                if (NetworkConnectManager.Instance)
                {
                    NetworkConnectManager.Instance.RemovePlayerInRoom(entity);
                    NetworkConnectManager.Instance.InRoomUpdatePlayerList(BoltMatchmaking.CurrentSession);
                }
            }
        }
    }

    public void SendKickPlayerEvent(bool serverDisconnect)
    {
        if (gameObject && BoltNetwork.IsServer)
        {
            // Sent only by the host, and delivered only to the entity's owner.
            var evnt = LobbyEvent_KickPlayer.Create(entity, EntityTargets.OnlyOwner);
            evnt.ServerDisconnect = serverDisconnect;
            evnt.Send();
        }
    }

    public override void OnEvent(LobbyEvent_KickPlayer evnt)
    {
        if(BoltNetwork.IsClient && BoltNetwork.IsConnected && BoltMatchmaking.CurrentSession != null)
        {
            if (entity.IsOwner)
            {
                if ((NetworkConnectManager.Instance) && NetworkConnectManager.Instance.RoomContainer.activeInHierarchy)
                {
                    // If the room screen is open, the client is set to reconnect as a client after
                    // disconnecting and is shown a message that depends on ServerDisconnect.
                    NetworkConnectManager.Instance.afterDisconnectProcess = NetworkConnectManager.AfterDisconnectProcess.ConnectAsClient;
                    NetworkConnectManager.Instance.ShowWarning(evnt.ServerDisconnect ? "Хост покинул комнату" : "Хост отключил вас", NetworkConnectManager.WarningTypes._none);
                }

                BoltNetwork.Shutdown();
            } 
        }
    }
}
