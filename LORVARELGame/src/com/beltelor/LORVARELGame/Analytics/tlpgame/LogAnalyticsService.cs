using com.beltelor.LORVARELGame.Analytics.events;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Analytics.tlpgame {
  /// <summary>
  /// One analytics service of the stack. The services' servers are not rebuilt here, so a report
  /// goes to the log: the service's name, the event with its parameters and what the service adds
  /// to every event.
  /// </summary>
  public class LogAnalyticsService : LORVARELAnalytics {
    public readonly string service;
    readonly Fn<string> addedToEvents;

    public LogAnalyticsService(string service, Fn<string> addedToEvents) {
      this.service = service;
      this.addedToEvents = addedToEvents;
    }

    public void report(AnalyticsEvent evt) =>
      UnityEngine.Debug.Log($"[Analytics {service}] {evt}{addedToEvents()}");

    public override string ToString() => $"{nameof(LogAnalyticsService)}({service})";
  }
}
