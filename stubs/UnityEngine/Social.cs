// Stand-in for the Unity engine (not available here): Social and SocialPlatforms.ILocalUser as a local sign-in service that keeps reported scores and progress.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null) callback(true);
            }
        }

        static LocalUser s_User = new LocalUser();
        static readonly List<string> s_Boards = new List<string>();
        static readonly Dictionary<string, long> s_Scores = new Dictionary<string, long>();
        static readonly Dictionary<string, double> s_Progress = new Dictionary<string, double>();

        internal static void ResetState()
        {
            s_User = new LocalUser();
            s_Boards.Clear();
            s_Scores.Clear();
            s_Progress.Clear();
        }

        public static ILocalUser localUser { get { return s_User; } }

        /// <summary>Keeps the best score per board and answers true.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            board = board ?? "";
            long old;
            if (!s_Scores.TryGetValue(board, out old)) { s_Boards.Add(board); s_Scores[board] = score; }
            else if (score > old) s_Scores[board] = score;
            if (callback != null) callback(true);
        }

        /// <summary>Keeps the highest progress per achievement and answers true.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievementID = achievementID ?? "";
            double old;
            if (!s_Progress.TryGetValue(achievementID, out old) || progress > old) s_Progress[achievementID] = progress;
            if (callback != null) callback(true);
        }

        /// <summary>Prints "[leaderboard] BOARD SCORE", one line per board in first-report order.</summary>
        public static void ShowLeaderboardUI()
        {
            foreach (var b in s_Boards)
                Console.WriteLine("[leaderboard] " + b + " " + s_Scores[b].ToString(CultureInfo.InvariantCulture));
        }
    }
}
