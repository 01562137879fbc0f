/*
 * Shows interstitial and rewarded ads through the static AdSource. The constructor requests one ad
 * of each kind. After each show closes, it requests the same kind again and only then runs the
 * caller's callback. The chosen network is used only in log messages: the first configured
 * network, or the SDK's own network name when none is configured.
 */
using System.Collections.Immutable;
using AdSdk;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// LORVARELAds on the ad SDK: loads one ad of each kind, and loads the next one after each show.
  /// </summary>
  public class SdkLORVARELAds : LORVARELAds {
    readonly AdNetwork network;
    readonly ILog log;
    readonly IRxRef<bool> _rewardedAdAvailable;
    public IRxVal<bool> rewardedAdAvailable => _rewardedAdAvailable;

    public SdkLORVARELAds(ImmutableArray<AdNetwork> networks, AdTargetingData targeting, ILog log) {
      network = networks.IsEmpty ? new AdNetwork(AdSource.networkName) : networks[0];
      this.log = log;
      if (log.isInfo()) log.info($"[{nameof(SdkLORVARELAds)}] init: {network}, {targeting}");
      AdSource.load(AdKind.Interstitial);
      AdSource.load(AdKind.RewardedVideo);
      // Captured once here; in this class it is refreshed only when a rewarded video closes, not
      // when a load finishes.
      _rewardedAdAvailable = RxRef.a(AdSource.hasAd(AdKind.RewardedVideo));
    }

    public Option<ShowRewardedResult> showRewarded(string placement) {
      // No ready ad gives None at once, so the caller learns nothing will be shown and no future
      // is created.
      if (!AdSource.hasAd(AdKind.RewardedVideo)) return F.none<ShowRewardedResult>();
      return new ShowRewardedResult(Future.a<bool>(p => show(AdKind.RewardedVideo, placement, watched => {
        _rewardedAdAvailable.value = AdSource.hasAd(AdKind.RewardedVideo);
        p.complete(watched);
      }))).some();
    }

    public Option<Future<Unit>> showInterstitial(string placement) {
      if (!AdSource.hasAd(AdKind.Interstitial)) return F.none<Future<Unit>>();
      return Future.a<Unit>(p => show(AdKind.Interstitial, placement, _ => p.complete(F.unit))).some();
    }

    void show(AdKind kind, string placement, Act<bool> onClosed) {
      if (log.isDebug()) log.debug($"[{nameof(SdkLORVARELAds)}] showing {kind} from {network} at {placement}");
      AdSource.show(kind, placement, watched => {
        // The reload is requested before onClosed, so the availability read in showRewarded's
        // callback comes after the new request.
        AdSource.load(kind);
        onClosed(watched);
      });
    }
  }
}
