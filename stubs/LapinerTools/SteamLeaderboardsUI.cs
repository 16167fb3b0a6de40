// Stand-in for LapinerTools.Steam.UI leaderboard UI (LapinerTools Steam Workshop/Leaderboards): the leaderboard popup, its list and the player's own entry node.
using System.Collections.Generic;
using LapinerTools.Steam.Data;
using LapinerTools.uMyGUI;
using UnityEngine;
using UnityEngine.UI;

namespace LapinerTools.Steam.UI
{
    public class SteamLeaderboardsPopup : uMyGUI_Popup
    {
        public SteamLeaderboardsUI LeaderboardUI;
        public SteamLeaderboardsScoreEntryNode userData;

        void Awake()
        {
            if (!LeaderboardUI) LeaderboardUI = GetComponentInChildren<SteamLeaderboardsUI>() ?? gameObject.AddComponent<SteamLeaderboardsUI>();
            if (!userData) userData = GetComponentInChildren<SteamLeaderboardsScoreEntryNode>() ?? gameObject.AddComponent<SteamLeaderboardsScoreEntryNode>();
        }
    }

    /// <summary>The list of a board's scores, filled when its download answers.</summary>
    public class SteamLeaderboardsUI : MonoBehaviour
    {
        public string LeaderboardName;
        public int ScoreCount = 10;
        public List<LeaderboardsScoreEntry> Entries = new List<LeaderboardsScoreEntry>();

        public void DownloadScores(string leaderboardName)
        {
            LeaderboardName = leaderboardName;
            SteamLeaderboardsMain.Instance.DownloadScores(leaderboardName, 1, ScoreCount, args =>
            {
                if (this && args.LeaderboardName == LeaderboardName) Entries = args.Scores;
            });
        }
    }

    /// <summary>One score shown in the tree browser: rank, name and score texts.</summary>
    public class SteamLeaderboardsScoreEntryNode : MonoBehaviour
    {
        public Text RankText;
        public Text NameText;
        public Text ScoreText;
        public LeaderboardsScoreEntry Entry;

        public void uMyGUI_TreeBrowser_InitNode(object data)
        {
            Entry = data as LeaderboardsScoreEntry;
            if (Entry == null) return;
            if (RankText) RankText.text = Entry.GlobalRank.ToString();
            if (NameText) NameText.text = Entry.UserName;
            if (ScoreText) ScoreText.text = Entry.Score.ToString();
        }
    }
}
