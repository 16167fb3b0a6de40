// Stand-in for Steamworks.NET's SteamManager and SteamStatsAndAchievements scripts (Steamworks): Initialized stays false, as a desktop build started without the Steam client, so the game runs offline.
using Steamworks;

public class SteamManager : UnityEngine.MonoBehaviour
{
    /// <summary>False: no Steam client runs here; the game's Steam-only paths (achievements) stay off.</summary>
    public static bool Initialized { get { return SteamAPI.IsRunning; } }
}

public static class SteamStatsAndAchievements
{
    public static void UnlockAchievement(string id)
    {
        if (!SteamManager.Initialized) return;
        SteamUserStats.SetAchievement(id);
        SteamUserStats.StoreStats();
    }
}
