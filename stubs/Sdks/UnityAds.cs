// Stand-in for Unity Ads 1.x (UnityEngine.Advertisements): no ad is ever ready.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed = 0,
        Skipped = 1,
        Finished = 2
    }

    public class ShowOptions
    {
        public bool pause { get; set; }
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool ready;

        public static string GameId;
        public static bool TestMode;
        public static bool PrecacheAllowed;

        /// <summary>
        /// Always true here; the real property is true only on platforms the ad service runs on.
        /// </summary>
        public static bool isSupported { get { return true; } }

        public static bool allowPrecache { set { PrecacheAllowed = value; } }

        public static void Initialize(string appId, bool testMode)
        {
            GameId = appId;
            TestMode = testMode;
        }

        public static bool isReady()
        {
            return ready;
        }

        // No player here: a ready ad plays to its end at once.
        public static void Show(string zoneId, ShowOptions options)
        {
            ShowResult result = ready ? ShowResult.Finished : ShowResult.Failed;
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }

        public static void ResetForTest()
        {
            ready = false;
            GameId = null;
            TestMode = false;
            PrecacheAllowed = false;
        }
    }
}
