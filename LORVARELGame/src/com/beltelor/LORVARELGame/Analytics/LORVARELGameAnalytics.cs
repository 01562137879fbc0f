using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics.tlpgame;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.Analytics {
  public static class LORVARELGameAnalytics {
    /// <summary>
    /// The advertising id comes from Google Play services on the device. They are not part of
    /// this build, so the id is not known.
    /// </summary>
    public static readonly Future<Option<AdvertisingIdClientInfo>> androidAdvertisingIdClientInfo =
      Future.successful(F.none<AdvertisingIdClientInfo>());

    /// <summary>
    /// The maker's own analytics service. Every event carries the device's country, the
    /// experiment the player is in (once known) and the screen shown when it was reported.
    /// </summary>
    public static LORVARELAnalytics crunchy(
      Option<GeocodeResult> deviceGeocoding, Future<Option<string>> experimentNameF,
      Fn<CurrentScreenInfo> getCurrentScreenData
    ) => new LogAnalyticsService(
      "crunchy",
      () =>
        $" [country={deviceGeocoding.map(g => g.countryCode)}, " +
        $"experiment={experimentNameF.value.flatten()}, screen={getCurrentScreenData()}]"
    );

    /// <summary>Crunchy and one service per tracking id of the settings.</summary>
    public static LORVARELAnalytics stack(
      Option<GeocodeResult> deviceGeocoding, Future<Option<string>> experimentNameF,
      LORVARELAnalyticsSettings settings, ILog log, Fn<CurrentScreenInfo> getCurrentScreenData
    ) {
      var services =
        ImmutableArray.Create(crunchy(deviceGeocoding, experimentNameF, getCurrentScreenData))
        .AddRange(settings.trackingIds.Select(id =>
          new LogAnalyticsService($"tracking {id}", () => "")
        ));
      var analytics = new LORVARELAnalyticsStack(services);
      if (log.isDebug()) log.debug($"Analytics: {analytics}");
      return analytics;
    }
  }

  public struct AdvertisingIdClientInfo {
    public readonly string id;
    public readonly bool limitAdTrackingEnabled;

    public AdvertisingIdClientInfo(string id, bool limitAdTrackingEnabled) {
      this.id = id;
      this.limitAdTrackingEnabled = limitAdTrackingEnabled;
    }

    public override string ToString() =>
      $"{nameof(AdvertisingIdClientInfo)}[{id}, {nameof(limitAdTrackingEnabled)}={limitAdTrackingEnabled}]";
  }

  public class LORVARELAnalyticsSettings {
    public static readonly LORVARELAnalyticsSettings instance =
      new LORVARELAnalyticsSettings(GeneratedBuildInfo.analyticsIds.ToImmutableArray());

    public readonly ImmutableArray<string> trackingIds;

    public LORVARELAnalyticsSettings(ImmutableArray<string> trackingIds) {
      this.trackingIds = trackingIds;
    }
  }

  /// <summary>The screen shown and, inside it, the part shown when there is one.</summary>
  public struct CurrentScreenInfo {
    public readonly string screen;
    public readonly Option<string> subScreen;

    public CurrentScreenInfo(string screen, Option<string> subScreen) {
      this.screen = screen;
      this.subScreen = subScreen;
    }

    public override string ToString() {
      var s = screen;
      return subScreen.fold(s, sub => $"{s}/{sub}");
    }
  }

  /// <summary>The analytics that level triggers report to; set when the game framework starts.</summary>
  public static class AnalyticsOnTrigger {
    public static LORVARELAnalytics analytics;
  }
}
