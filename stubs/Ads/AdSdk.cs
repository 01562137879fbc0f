// Stand-in for the ad networks and the beltarix SDK: a plain ad source that has an ad once loaded,
// logs that it was shown and reports it completed at once.
using System;
using UnityEngine;

namespace AdSdk {
  public enum AdKind { Interstitial, RewardedVideo }

  public static class AdSource {
    public const string networkName = "AdSdk";

    static bool interstitialLoaded, videoLoaded;

    public static void load(AdKind kind) {
      if (kind == AdKind.Interstitial) interstitialLoaded = true;
      else videoLoaded = true;
      Debug.Log($"[{networkName}] ad loaded: {kind}");
    }

    public static bool hasAd(AdKind kind) =>
      kind == AdKind.Interstitial ? interstitialLoaded : videoLoaded;

    /// <summary>
    /// Shows the loaded ad (it is used up) and calls onClosed with whether it was watched to the
    /// end. Without a loaded ad nothing is shown and onClosed gets false.
    /// </summary>
    public static void show(AdKind kind, string placement, Action<bool> onClosed) {
      if (!hasAd(kind)) {
        Debug.Log($"[{networkName}] no ad to show: {kind} at {placement}");
        onClosed(false);
        return;
      }
      if (kind == AdKind.Interstitial) interstitialLoaded = false;
      else videoLoaded = false;
      Debug.Log($"[{networkName}] ad shown: {kind} at {placement}");
      onClosed(true);
    }
  }
}
