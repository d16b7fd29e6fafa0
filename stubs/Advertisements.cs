// Stand-in for Unity Ads (UnityEngine.Advertisements): there is no ad network here, so an ad is always
// ready and every ad reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;
        public static void Show(string placementId, ShowOptions options) => options.resultCallback(ShowResult.Finished);
    }
}
