using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics.events;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.Analytics {
  public interface LORVARELAnalytics {
    void report(AnalyticsEvent evt);
  }

  /// <summary>Reports every event to each of its services, in order.</summary>
  public class LORVARELAnalyticsStack : LORVARELAnalytics {
    public readonly ImmutableArray<LORVARELAnalytics> services;

    public LORVARELAnalyticsStack(ImmutableArray<LORVARELAnalytics> services) {
      this.services = services;
    }

    public void report(AnalyticsEvent evt) {
      foreach (var service in services) service.report(evt);
    }

    public override string ToString() =>
      $"{nameof(LORVARELAnalyticsStack)}[{string.Join(", ", services.Select(s => s.ToString()))}]";
  }

  /// <summary>
  /// The stack for testing builds: every event goes to the given log, and to crunchy when a
  /// crunchy service is given.
  /// </summary>
  public class LORVARELAnalyticsStackDevel : LORVARELAnalytics {
    readonly Option<LORVARELAnalytics> crunchy;
    readonly ILog log;

    public LORVARELAnalyticsStackDevel(Option<LORVARELAnalytics> crunchy, ILog log) {
      this.crunchy = crunchy;
      this.log = log;
    }

    public void report(AnalyticsEvent evt) {
      if (log.isInfo()) log.info($"[{nameof(LORVARELAnalyticsStackDevel)}] {evt}");
      foreach (var c in crunchy) c.report(evt);
    }
  }
}
