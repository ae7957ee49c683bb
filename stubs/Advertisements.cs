// Stand-in for Unity Ads (UnityEngine.Advertisements): prints what would be on the screen.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static bool isInitialized { get; private set; }
        public static void Initialize (string gameId) { isInitialized = true; }
        public static bool IsReady () => isInitialized;
        public static void Show () => Console.WriteLine("[ads] interstitial shown");

        /// <summary>The ad is watched to the end once the service is initialized.</summary>
        public static void Show (string placementId, ShowOptions showOptions) {
            Console.WriteLine("[ads] " + placementId + " shown");
            showOptions?.resultCallback?.Invoke(isInitialized ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
