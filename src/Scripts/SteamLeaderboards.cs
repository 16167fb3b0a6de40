/*
 * Shows Steam leaderboards through the LapinerTools Steam and uMyGUI libraries and picks out the
 * current user's entry. UpdateScore maps a level number to a board name, optionally asks for the
 * scores around the user, and opens the steam_leaderboard popup to download that board. Whenever
 * the user's own entry arrives, through either the OnDownloadedScores event subscribed in Start or
 * UpdateScore's callback, it is stored in m_userScore and handed to the popup's userData node. The
 * static playerNumber holds the user's global rank from the last callback that found one.
 */
using LapinerTools.Steam;
using LapinerTools.Steam.UI;
using System.Collections.Generic;
using UnityEngine;

public class SteamLeaderboards : MonoBehaviour
{
    public Sprite[] heroIcons;
    /// <summary>
    /// Both the event handler and UpdateScore's callback write this field. The callback writes it
    /// on whichever SteamLeaderboards FindObjectOfType returns.
    /// </summary>
    public LapinerTools.Steam.Data.LeaderboardsScoreEntry m_userScore;
    /// <summary>
    /// Written only inside UpdateScore's callbacks, and left unchanged when a download has no entry
    /// for the current user.
    /// </summary>
    public static int playerNumber;
    private void Start()
    {
        SteamLeaderboardsMain.Instance.IsDebugLogEnabled = true;
        // This subscription is paired with the removal in OnDestroy.
        SteamLeaderboardsMain.Instance.OnDownloadedScores += OnDownloadedScores;
    }
    void OnEnable()
    {
        // Set again on each enable, so the detail length is in place before any download started
        // while this component is active.
        SteamLeaderboardsMain.Instance.ScoreDownloadDetailsLength = 64;
    }

    void OnDownloadedScores(LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs)
    {
        Debug.Log("count: " + p_leaderboardArgs.Scores.Count);
        // Only the first entry flagged as the current user's is used. If none is flagged,
        // m_userScore keeps its previous value.
        foreach(var score in p_leaderboardArgs.Scores)
        {
            if(score.IsCurrentUserScore)
            {
                m_userScore = score;
                Debug.Log("User stuff:" + m_userScore.ToString());
                Debug.Log("Got details: " + m_userScore.DetailsDownloadedAsString);
                // A SteamLeaderboardsPopup must exist in the scene; otherwise FindObjectOfType
                // returns null and this call throws.
                FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(m_userScore);
                break;
            }
        }
    }
    void OnDestroy()
    {
        // Instance is read only when IsInstanceSet is true, so the handler is removed from a live
        // instance only.
        if (SteamLeaderboardsMain.IsInstanceSet == true)
        {
            SteamLeaderboardsMain.Instance.OnDownloadedScores -= OnDownloadedScores;
        }
    }

    /// <summary>
    /// Static, so callers need no reference. The score argument picks the board: 1 loc_crypt1, 2
    /// loc_catacombs, 5 loc_prison, 7 loc_tomb, 9 loc_garden, 12 loc_borderlands, 14 loc_grotto.
    /// Any other value does nothing. loadUser controls only the around-user request; the popup
    /// opens and downloads its board in every matched case.
    /// </summary>
    public static void UpdateScore(int score, bool loadUser = true)
    {
        switch (score)
        {
            // After the optional request, the popup registered as steam_leaderboard must be a
            // SteamLeaderboardsPopup. Otherwise the as cast yields null and the DownloadScores
            // call throws.
            case 1:
                // The around-user request passes 12 as its range, and the lambda runs when those
                // scores arrive.
                if (loadUser)
                    SteamLeaderboardsMain.Instance.DownloadScoresAroundUser("loc_crypt1", 12, (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) =>
                    {
                        // The loading popup is hidden on every callback, whether or not the user's
                        // entry is found.
                        LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (var entry in p_leaderboardArgs.Scores)
                        {
                            // Only the first current-user entry is taken; the break stops the loop
                            // there.
                            if (entry.IsCurrentUserScore)
                            {
                                FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                                playerNumber = entry.GlobalRank;
                                // Both components are looked up again at callback time, so they
                                // must exist in the scene when the scores arrive, not only when
                                // UpdateScore is called.
                                FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                                break;
                            }
                        }
                    });
                
                (LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard") as SteamLeaderboardsPopup).LeaderboardUI.DownloadScores("loc_crypt1");
                break;

            // Same flow as case 1, using loc_catacombs for both the user request and the popup
            // download.
            case 2:
                // Without loadUser, the loading popup is not hidden here, and m_userScore and
                // playerNumber keep their earlier values.
                if (loadUser)
                    SteamLeaderboardsMain.Instance.DownloadScoresAroundUser("loc_catacombs", 12, (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) =>
                    {
                        LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (var entry in p_leaderboardArgs.Scores)
                        {
                            if (entry.IsCurrentUserScore)
                            {
                                FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                                playerNumber = entry.GlobalRank;
                                FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                                break;
                            }
                        }
                    });

                (LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard") as SteamLeaderboardsPopup).LeaderboardUI.DownloadScores("loc_catacombs");
                break;
            // Case 5 uses loc_prison. Numbers between the matched cases, such as 3, 4 or 6, fall
            // through the switch with no effect.
            case 5:
                if (loadUser)
                    SteamLeaderboardsMain.Instance.DownloadScoresAroundUser("loc_prison", 12, (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) =>
                    {
                        LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (var entry in p_leaderboardArgs.Scores)
                        {
                            if (entry.IsCurrentUserScore)
                            {
                                FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                                playerNumber = entry.GlobalRank;
                                FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                                break;
                            }
                        }
                    });

                (LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard") as SteamLeaderboardsPopup).LeaderboardUI.DownloadScores("loc_prison");
                break;
            // Case 7 uses loc_tomb for both calls.
            case 7:
                if (loadUser)
                    SteamLeaderboardsMain.Instance.DownloadScoresAroundUser("loc_tomb", 12, (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) =>
                    {
                        LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (var entry in p_leaderboardArgs.Scores)
                        {
                            if (entry.IsCurrentUserScore)
                            {
                                FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                                playerNumber = entry.GlobalRank;
                                FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                                break;
                            }
                        }
                    });

                (LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard") as SteamLeaderboardsPopup).LeaderboardUI.DownloadScores("loc_tomb");
                break;
            // Case 9 uses loc_garden for both calls.
            case 9:
                if (loadUser)
                    SteamLeaderboardsMain.Instance.DownloadScoresAroundUser("loc_garden", 12, (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) =>
                    {
                        LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (var entry in p_leaderboardArgs.Scores)
                        {
                            if (entry.IsCurrentUserScore)
                            {
                                FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                                playerNumber = entry.GlobalRank;
                                FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                                break;
                            }
                        }
                    });

                (LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard") as SteamLeaderboardsPopup).LeaderboardUI.DownloadScores("loc_garden");
                break;
            // Case 12 uses loc_borderlands for both calls.
            case 12:
                if (loadUser)
                    SteamLeaderboardsMain.Instance.DownloadScoresAroundUser("loc_borderlands", 12, (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) =>
                    {
                        LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (var entry in p_leaderboardArgs.Scores)
                        {
                            if (entry.IsCurrentUserScore)
                            {
                                FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                                playerNumber = entry.GlobalRank;
                                FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                                break;
                            }
                        }
                    });

                (LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard") as SteamLeaderboardsPopup).LeaderboardUI.DownloadScores("loc_borderlands");
                break;
            // Case 14 uses loc_grotto. The board name must match in both calls, because the user's
            // entry and the popup's list are fetched by separate requests.
            case 14:
                if(loadUser)
                    SteamLeaderboardsMain.Instance.DownloadScoresAroundUser("loc_grotto", 12, (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) =>
                    {
                        LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (var entry in p_leaderboardArgs.Scores)
                        {
                            if (entry.IsCurrentUserScore)
                            {
                                FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                                playerNumber = entry.GlobalRank;
                                FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                                break;
                            }
                        }
                    });

                (LapinerTools.uMyGUI.uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard") as SteamLeaderboardsPopup).LeaderboardUI.DownloadScores("loc_grotto");
                break;
        }
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so this 0.1 second wait still passes while
    /// the game is paused.
    /// </summary>
    System.Collections.IEnumerator ShowScore(int score, bool loadUser)
    {
        yield return new WaitForSecondsRealtime(0.1f);
    }
    private static List<string> logs = new List<string>();
}
