// Stand-in for LapinerTools.Steam.Data leaderboard types (LapinerTools Steam Workshop/Leaderboards): a score entry and the downloaded-scores arguments.
using System.Collections.Generic;
using System.Text;

namespace LapinerTools.Steam.Data
{
    public class LeaderboardsScoreEntry
    {
        public string LeaderboardName;
        public string UserName;
        public int Score;
        public int GlobalRank;
        public bool IsCurrentUserScore;
        public int[] DetailsDownloaded;

        /// <summary>The details as text, as the game stored a string packed in the ints (one character per int).</summary>
        public string DetailsDownloadedAsString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (DetailsDownloaded != null) foreach (int c in DetailsDownloaded) if (c != 0) sb.Append((char)c);
                return sb.ToString();
            }
        }

        public override string ToString()
        {
            return "#" + GlobalRank + " " + UserName + " " + Score + " (" + LeaderboardName + ")";
        }
    }

    public class LeaderboardsDownloadedScoresEventArgs
    {
        public string LeaderboardName { get; private set; }
        public List<LeaderboardsScoreEntry> Scores { get; private set; }

        public LeaderboardsDownloadedScoresEventArgs(string leaderboardName, List<LeaderboardsScoreEntry> scores)
        {
            LeaderboardName = leaderboardName;
            Scores = scores;
        }
    }
}
