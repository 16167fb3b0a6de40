// Stand-in for LapinerTools.Steam.SteamLeaderboardsMain (LapinerTools Steam Workshop/Leaderboards): leaderboards kept in a file under Application.persistentDataPath; downloads answer on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using LapinerTools.Steam.Data;
using UnityEngine;

namespace LapinerTools.Steam
{
    public class SteamLeaderboardsMain : MonoBehaviour
    {
        const string FileName = "steam_leaderboards.json";

        static SteamLeaderboardsMain s_Instance;
        readonly List<Action> m_Pending = new List<Action>();

        public static SteamLeaderboardsMain Instance
        {
            get
            {
                if (!s_Instance)
                {
                    GameObject go = new GameObject("SteamLeaderboardsMain");
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<SteamLeaderboardsMain>();
                }
                return s_Instance;
            }
        }

        public static bool IsInstanceSet { get { return s_Instance; } }

        public bool IsDebugLogEnabled;
        public int ScoreDownloadDetailsLength;
        public event Action<LeaderboardsDownloadedScoresEventArgs> OnDownloadedScores;

        /// <summary>The local player's name on the boards.</summary>
        public string CurrentUserName { get { return Environment.UserName; } }

        public class Row
        {
            public string UserName { get; set; }
            public int Score { get; set; }
            public int[] Details { get; set; }
        }

        void Update()
        {
            Action[] pending = m_Pending.ToArray();
            m_Pending.Clear();
            foreach (Action a in pending) a();
        }

        /// <summary>Keeps the local player's best score on the board.</summary>
        public void UploadScore(string leaderboardName, int score, int[] details = null)
        {
            Dictionary<string, List<Row>> boards = Load();
            List<Row> rows;
            if (!boards.TryGetValue(leaderboardName, out rows)) boards[leaderboardName] = rows = new List<Row>();
            // Rows are matched by the OS user name, so players sharing an account name share a
            // row; Steam matches entries by Steam account.
            Row mine = rows.Find(r => r.UserName == CurrentUserName);
            if (mine == null) rows.Add(mine = new Row { UserName = CurrentUserName, Score = int.MinValue });
            if (score > mine.Score)
            {
                mine.Score = score;
                // Details of any length are kept here, whereas Steam accepts at most 64 detail
                // ints per entry.
                mine.Details = details;
            }
            Save(boards);
            if (IsDebugLogEnabled) Debug.Log("SteamLeaderboardsMain: " + leaderboardName + " score " + mine.Score);
        }

        /// <summary>Scores from rank (1-based) on, range of them.</summary>
        public void DownloadScores(string leaderboardName, int rangeStart = 1, int rangeEnd = 10, Action<LeaderboardsDownloadedScoresEventArgs> callback = null)
        {
            List<Row> rows = Sorted(leaderboardName);
            Answer(leaderboardName, rows, Math.Max(0, rangeStart - 1), Math.Min(rows.Count - 1, rangeEnd - 1), callback);
        }

        /// <summary>The scores around the local player's (range above and below); the top of the board when the player has none.</summary>
        public void DownloadScoresAroundUser(string leaderboardName, int range, Action<LeaderboardsDownloadedScoresEventArgs> callback = null)
        {
            List<Row> rows = Sorted(leaderboardName);
            int mine = rows.FindIndex(r => r.UserName == CurrentUserName);
            if (mine < 0) Answer(leaderboardName, rows, 0, Math.Min(rows.Count, range) - 1, callback);
            else Answer(leaderboardName, rows, Math.Max(0, mine - range), Math.Min(rows.Count - 1, mine + range), callback);
        }

        void Answer(string leaderboardName, List<Row> rows, int from, int to, Action<LeaderboardsDownloadedScoresEventArgs> callback)
        {
            List<LeaderboardsScoreEntry> entries = new List<LeaderboardsScoreEntry>();
            for (int i = from; i <= to && i < rows.Count; i++)
            {
                int[] details = rows[i].Details ?? new int[0];
                if (ScoreDownloadDetailsLength >= 0 && details.Length > ScoreDownloadDetailsLength) Array.Resize(ref details, ScoreDownloadDetailsLength);
                entries.Add(new LeaderboardsScoreEntry
                {
                    LeaderboardName = leaderboardName,
                    UserName = rows[i].UserName,
                    Score = rows[i].Score,
                    GlobalRank = i + 1,
                    IsCurrentUserScore = rows[i].UserName == CurrentUserName,
                    DetailsDownloaded = details
                });
            }
            LeaderboardsDownloadedScoresEventArgs args = new LeaderboardsDownloadedScoresEventArgs(leaderboardName, entries);
            m_Pending.Add(() =>
            {
                if (IsDebugLogEnabled) Debug.Log("SteamLeaderboardsMain: downloaded " + entries.Count + " scores of " + leaderboardName);
                if (callback != null) callback(args);
                if (OnDownloadedScores != null) OnDownloadedScores(args);
            });
        }

        List<Row> Sorted(string leaderboardName)
        {
            List<Row> rows;
            if (!Load().TryGetValue(leaderboardName, out rows)) rows = new List<Row>();
            // The highest score always comes first here, whereas a Steam board can be set to sort
            // lowest first.
            rows.Sort((a, b) => b.Score.CompareTo(a.Score));
            return rows;
        }

        static string StorePath() { return Path.Combine(Application.persistentDataPath, FileName); }

        static Dictionary<string, List<Row>> Load()
        {
            if (!File.Exists(StorePath())) return new Dictionary<string, List<Row>>();
            try { return JsonSerializer.Deserialize<Dictionary<string, List<Row>>>(File.ReadAllText(StorePath())) ?? new Dictionary<string, List<Row>>(); }
            catch (Exception) { return new Dictionary<string, List<Row>>(); }
        }

        static void Save(Dictionary<string, List<Row>> boards)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(StorePath(), JsonSerializer.Serialize(boards));
        }
    }
}
