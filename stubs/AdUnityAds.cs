// Stand-in for the Unity Ads video plug-in (AdUnityAds): an ad is always ready,
// plays for about a second of game time and ends Finished.
using UnityEngine;

public static class AdUnityAds {
    public enum EResult {
        Failed,
        Skipped,
        Finished,
    }

    private const float PLAY_TIME = 1f;
    private static float mStartTime = -PLAY_TIME;
    private static EResult mResult = EResult.Failed;

    public static bool IsReadyShowAds() {
        return true;
    }

    public static void ShowAds() {
        Debug.Log("AdUnityAds: playing a video ad");
        mStartTime = Time.time;
        mResult = EResult.Finished;
    }

    public static bool IsShowAds() {
        return Time.time >= mStartTime && Time.time < mStartTime + PLAY_TIME;
    }

    public static EResult GetResult() {
        return mResult;
    }

    // The result when no ad is needed.
    public static void SetResultOK() {
        mResult = EResult.Finished;
    }
}
