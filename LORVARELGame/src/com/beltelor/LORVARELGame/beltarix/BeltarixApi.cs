using AdSdk;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.beltarix {
  /// <summary>The beltarix ad SDK as the game sees it.</summary>
  public interface IBeltarixApi {
    IRxVal<bool> videoAvailable { get; }
    bool isVideoAvailable();
    /// <summary>Shows a rewarded video; completes when it closes.</summary>
    Future<BeltarixApi.AdClosed> showVideo();
    /// <summary>Shows an interstitial; completes when it closes.</summary>
    Future<BeltarixApi.AdClosed> showAd();
  }

  /// <summary>
  /// The beltarix SDK on the ad SDK: one video and one interstitial are kept loaded, and the next
  /// one is loaded after each show.
  /// </summary>
  public class BeltarixApi : IBeltarixApi {
    public enum AdCloseReason { Completed, Skipped }

    public struct AdClosed {
      public readonly AdCloseReason reason;
      /// <summary>True when the ad could not be shown.</summary>
      public readonly bool errorInBetween;
      public readonly string adNetwork;

      public AdClosed(AdCloseReason reason, bool errorInBetween, string adNetwork) {
        this.reason = reason;
        this.errorInBetween = errorInBetween;
        this.adNetwork = adNetwork;
      }

      public override string ToString() =>
        $"{nameof(AdClosed)}[{nameof(reason)}: {reason}, {nameof(errorInBetween)}: {errorInBetween}, " +
        $"{nameof(adNetwork)}: {adNetwork}]";
    }

    /// <summary>Starts the SDK; completes with the API once it is ready.</summary>
    public static Future<Option<IBeltarixApi>> init(bool isFirstSession) {
      if (Log.d.isInfo()) Log.d.info($"[{nameof(BeltarixApi)}] init, {nameof(isFirstSession)}={isFirstSession}");
      return Future.successful(F.some<IBeltarixApi>(new BeltarixApi()));
    }

    readonly IRxRef<bool> _videoAvailable;
    public IRxVal<bool> videoAvailable => _videoAvailable;

    BeltarixApi() {
      AdSource.load(AdKind.RewardedVideo);
      AdSource.load(AdKind.Interstitial);
      _videoAvailable = RxRef.a(AdSource.hasAd(AdKind.RewardedVideo));
    }

    public bool isVideoAvailable() => AdSource.hasAd(AdKind.RewardedVideo);

    public Future<AdClosed> showVideo() => show(AdKind.RewardedVideo, "beltarix video");
    public Future<AdClosed> showAd() => show(AdKind.Interstitial, "beltarix interstitial");

    Future<AdClosed> show(AdKind kind, string placement) => Future.a<AdClosed>(p => {
      var hadAd = AdSource.hasAd(kind);
      AdSource.show(kind, placement, watched => {
        AdSource.load(kind);
        _videoAvailable.value = AdSource.hasAd(AdKind.RewardedVideo);
        p.complete(new AdClosed(
          watched ? AdCloseReason.Completed : AdCloseReason.Skipped, !hadAd, AdSource.networkName
        ));
      });
    });
  }
}
