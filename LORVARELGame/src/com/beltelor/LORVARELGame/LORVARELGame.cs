using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Android;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;

namespace com.beltelor.LORVARELGame {
  /// <summary>The framework as the game holds it once it is initialized.</summary>
  public class LORVARELGame {
    public readonly LORVARELAnalytics analytics;

    public LORVARELGame(
      bool isTestMode, Future<LORVARELConfig> lorvarelConfig, LORVARELAnalytics analytics,
      LORVARELAnalyticsSettings analyticsSettings, Option<ITiming> timing
    ) {
      foreach (var t in timing) t.openScope(nameof(LORVARELGame));
      this.analytics = analytics;
      if (Log.d.isInfo()) Log.d.info($"[{nameof(LORVARELGame)}] init, {nameof(isTestMode)}={isTestMode}");
      lorvarelConfig.onComplete(cfg => {
        if (Log.d.isInfo()) Log.d.info($"[{nameof(LORVARELGame)}] config: {cfg}");
      });
      foreach (var t in timing) t.closeScope();
    }

    /// <summary>
    /// The first step of the app, before the consent and age gates. Nothing is asked of the
    /// player here, so it completes at once.
    /// </summary>
    public static Future<Unit> gameStart(
      LORVARELAnalytics analytics, Option<AndroidPermissionAskerExplanations> permissionExplanations
    ) {
      if (Log.d.isInfo())
        Log.d.info($"[{nameof(LORVARELGame)}] game start, permission explanations: {permissionExplanations}");
      return Future.successful(F.unit);
    }
  }
}
