/*
 * Holds the game's single ad source as an Either. The left side is a delayed-init LORVARELAds
 * subsystem; the right side is an optional beltarix API. Each property projects one side and gives
 * none when the other side is held. init tries to start the left side when it supports trying. The
 * FKRs subclass accepts more dependencies but passes only the ad source to the base.
 */
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Models;
using Assets.Code.Screens;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Init {
  /// <summary>The ad sources the game shows ads from: the beltarix SDK or LORVARELAds.</summary>
  public abstract class AdsInitPart {
    readonly Either<IDelayedInitSubsystem<LORVARELAds>, Option<IBeltarixApi>> adsSystem;

    protected AdsInitPart(Either<IDelayedInitSubsystem<LORVARELAds>, Option<IBeltarixApi>> adsSystem) {
      this.adsSystem = adsSystem;
    }

    /// <summary>
    /// With a right value, this returns that option itself, which may still be none.
    /// </summary>
    public Option<IBeltarixApi> beltarixAds => adsSystem.fold(_ => F.none<IBeltarixApi>(), api => api);

    /// <summary>None until the LORVARELAds subsystem has started.</summary>
    public Option<LORVARELAds> lorvarelAds => adsSystem.fold(d => d.future.value, _ => F.none<LORVARELAds>());

    /// <summary>Starts the LORVARELAds subsystem if it has not started yet.</summary>
    public virtual void init() {
      // leftValue yields the subsystem only when the Either is left. A subsystem that isn't an
      // ITryInitSubsystem is left untouched here.
      foreach (var delayed in adsSystem.leftValue) {
        var tryInit = delayed as ITryInitSubsystem<LORVARELAds>;
        if (tryInit != null) tryInit.tryInit();
      }
      if (Log.d.isInfo()) Log.d.info($"{GetType().Name}: beltarix={beltarixAds}, lorvarelAds={lorvarelAds}");
    }
  }

  public class AdsInitPartFKRs : AdsInitPart {
    public AdsInitPartFKRs(
      OfferwallButtonPositions offerwall, ImmutableArray<WorldModel> wModels, LORVARELAnalytics analytics,
      Option<ITLPIAB> iab, Future<LORVARELConfig> lorvarelConfig,
      Option<GreedyGameLORVARELManager> greedyGameManager,
      Either<IDelayedInitSubsystem<LORVARELAds>, Option<IBeltarixApi>> adsSystem
    ) : base(adsSystem) { }
  }
}
