// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): Activate makes it the
// platform that Social talks to; sign-in succeeds; scores are printed and the best per leaderboard kept.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi {
    public class PlayGamesClientConfiguration {
        public class Builder {
            public PlayGamesClientConfiguration Build () => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames {
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static bool DebugLogEnabled { get; set; }
        private static PlayGamesClientConfiguration configuration;
        private Dictionary<string, long> best = new Dictionary<string, long>();

        public static void InitializeInstance (PlayGamesClientConfiguration config) { configuration = config; }

        public static PlayGamesPlatform Activate () {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => this;
        public bool authenticated { get; private set; }

        /// <summary>
        /// No account screen and no delay: the callback runs inside the call.
        /// </summary>
        public void Authenticate (Action<bool> callback) {
            authenticated = true;
            Console.WriteLine("[play games] signed in");
            callback(true);
        }

        /// <summary>
        /// The kept best lives only in memory and is lost when the program ends.
        /// </summary>
        public void ReportScore (long score, string board, Action<bool> callback) {
            Console.WriteLine("[play games] " + board + ": " + score);
            if (!best.TryGetValue(board, out long old) || score > old)
                best[board] = score;
            callback(true);
        }

        public void ShowLeaderboardUI () {
            Console.WriteLine("[play games] leaderboards");
            foreach (var board in best)
                Console.WriteLine("  " + board.Key + ": " + board.Value);
        }
    }
}
