/*
 * Classifies scenes as fixed locations by matching a set list of names, and picks a lobby colour
 * that no other initialized lobby player holds. The component is a singleton kept across scene
 * loads; the static helpers use it to store the colours found for others, and read
 * DungeonNetworkManager's lobby player list.
 */
using System.Collections.Generic;
using UnityEngine;
using Bolt;

public class LobbyManager : MonoBehaviour
{
    public static LobbyManager Instance;

    [Header("Lobby Configuration")]
    [SerializeField] private int minPlayers = 2;
    [SerializeField] private int maxPlayers = 4;

    public List<Color32> colors = new List<Color32>();
    public List<int> otherPlayersColors = new List<int>();

    public static bool CheckStaticLocation(string sceneID)
    {
        return (string.Equals(sceneID, "world") || string.Equals(sceneID, "_treasury1") || string.Equals(sceneID, "_shop")
            || string.Equals(sceneID, "_miniBoss_JACK_Hunter") || string.Equals(sceneID, "_miniBoss_JACK") || string.Equals(sceneID, "_miniBoss_BUTCHER")
            || string.Equals(sceneID, "_ambush") || string.Equals(sceneID, "_ambush2")
            );
    }

    public static bool CheckStaticLocation()
    {
        return CheckStaticLocation(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    public void Awake()
    {
        // A newer instance destroys the older one's GameObject rather than itself.
        if (Instance != null && Instance != this)
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }


    /// <summary>
    /// Owner-only: steps the index up until it differs from every other player's colour, restarting
    /// the scan after each bump. Example: others [3,4], index 3 gives 4, then 5. A result of 12 or
    /// above restarts from 0. Non-owners just get the clamped index.
    /// </summary>
    public static int CheckSelectedColor(BoltEntity entity, int index)
    {
        index = Mathf.Clamp(index, 0, 12);
        if (Instance)
        {
            if (entity.IsOwner)
            {
                Instance.otherPlayersColors.Clear();
                Instance.otherPlayersColors = GetOtherPlayersColor(entity);
                var foundedCount = Instance.otherPlayersColors.Count;
                Debug.Log("Founded count: " + foundedCount);
                for (var i=0; i < foundedCount; i++)
                {
                    if (index == Instance.otherPlayersColors[i])
                    {
                        Debug.Log("[CheckSelectedColor] current index " + index + " is equals for player number " + i + " index (" + Instance.otherPlayersColors[i] + ")");
                        index++;
                        // recheck the new index against every player
                        i = -1;
                    }
                }

                // if index > possible, reset to start
                if (index >= 12)
                {
                    Debug.Log("CheckSelectedColor FROM CheckSelectedColor (reset)");
                    return CheckSelectedColor(entity, 0);
                }
            }
            
        }
        Debug.Log("CheckSelectedColor : return " + index);
        return index;
    }

    /// <summary>
    /// Returns how many player-info entities come before the matching attached entity; if none
    /// matches, returns the total count.
    /// </summary>
    public static int GetEntityIndex(BoltEntity entity)
    {
        var index = 0;
        foreach (var existPlayer in BoltNetwork.Entities)
        {
            if (existPlayer.StateIs<IPlayerInfo>())
            {
                if (existPlayer.IsAttached && existPlayer.NetworkId == entity.NetworkId)
                    break;

                index++;
            }
        }
        return index;
    }


    /// <summary>
    /// Only attached, initialized players other than exceptEntity count; the index counter is used
    /// only in the log text.
    /// </summary>
    public static List<int> GetOtherPlayersColor(BoltEntity exceptEntity)
    {
        var playersColors = new List<int>();

        var index = 0;

        if (DungeonNetworkManager.Instance)
        {
            foreach (var existPlayer in DungeonNetworkManager.Instance.lobbyPlayers)
            {
                if (existPlayer && existPlayer.entity)
                {
                    if (existPlayer.entity.IsAttached && (existPlayer.entity.NetworkId != exceptEntity.NetworkId) && existPlayer.initialed)
                    {
                        Debug.Log("OtherPlayersColors [" + index + "]: " + existPlayer.state.ColorIndex);
                        playersColors.Add(existPlayer.state.ColorIndex);
                    }
                }

                index++;
            }
        }

        return playersColors;
    }
}
