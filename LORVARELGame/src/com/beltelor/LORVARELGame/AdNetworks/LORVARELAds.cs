using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// The game's ads. A show call gives None when no ad is ready, otherwise tells when the ad
  /// closes.
  /// </summary>
  public interface LORVARELAds {
    IRxVal<bool> rewardedAdAvailable { get; }
    Option<ShowRewardedResult> showRewarded(string placement);
    Option<Future<Unit>> showInterstitial(string placement);
  }

  public struct ShowRewardedResult {
    /// <summary>
    /// Completes when the video closes: true only when it was watched to the end, which earns the
    /// reward.
    /// </summary>
    public readonly Future<bool> videoWatched;

    public ShowRewardedResult(Future<bool> videoWatched) { this.videoWatched = videoWatched; }

    public override string ToString() => $"{nameof(ShowRewardedResult)}[{nameof(videoWatched)}: {videoWatched}]";
  }
}
