using com.beltelor.LORVARELLib.Logger.Reporting.SentryAPI;

namespace com.beltelor.LORVARELGame.Vendor {
  /// <summary>Where crash reports of this build go.</summary>
  public struct SentryBakedData {
    public readonly DSN dsn;
    public SentryBakedData(DSN dsn) { this.dsn = dsn; }
  }
}
