// Stand-ins for the services the game calls: touch input (namespace Lean), analytics
// (GoogleAnalyticsV3), the ad network (AdsScript), Google Play Games sign-in and leaderboards
// (LeaderBoardHandler) and the screenshot share sheet (ShareUtils). Each keeps its state and logs
// what it is asked to do.
using System;
using UnityEngine;

namespace Lean
{
    public class LeanFinger
    {
        public Vector2 SwipeDelta, StartScreenPosition;
    }

    public static class LeanTouch
    {
        // The host raises it for a swipe.
        public static Action<LeanFinger> OnFingerSwipe;
    }
}

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogScreen(string title) { Debug.Log("[Analytics] screen " + title); }

    public void LogEvent(string category, string action, string label, long value)
    {
        Debug.Log("[Analytics] event " + category + "/" + action + "/" + label + "/" + value);
    }
}

public class AdsScript : MonoBehaviour
{
    bool bannerLoaded, interstitialLoaded;

    public void LoadAds()
    {
        bannerLoaded = interstitialLoaded = true;
        Debug.Log("[Ads] banner and interstitial loaded");
    }

    public void ShowBanner() { Debug.Log(bannerLoaded ? "[Ads] banner shown" : "[Ads] no banner to show"); }
    public void HideBanner() { Debug.Log("[Ads] banner hidden"); }

    public void ShowInterstitial()
    {
        Debug.Log(interstitialLoaded ? "[Ads] interstitial shown" : "[Ads] no interstitial to show");
        interstitialLoaded = false;
    }

    public bool IsInterstetialLoaded() { return interstitialLoaded; }

    public void LoadInterstetial()
    {
        interstitialLoaded = true;
        Debug.Log("[Ads] interstitial loaded");
    }

    public void clearAllAds()
    {
        bannerLoaded = interstitialLoaded = false;
        Debug.Log("[Ads] all ads cleared");
    }
}

public class LeaderBoardHandler
{
    public static LeaderBoardHandler Instance = new LeaderBoardHandler();

    // A signed-in player.
    public bool IsLoggedIn { get { return true; } }

    public void ReportProgress(int level, int episode) { Debug.Log("[Leaderboard] progress: level " + level + " of episode " + episode); }
    public void ReportScore(int id, float score) { Debug.Log("[Leaderboard] score " + score + " on board " + id); }
    public void ReportScoreProgress(float totalScore) { Debug.Log("[Leaderboard] total score " + totalScore); }
}

public class ShareUtils : MonoBehaviour
{
    public void ScreenshotEncodeAndShare(int score, bool withImage) { Debug.Log("[Share] screenshot shared with score " + score); }
}
