namespace com.beltelor.LORVARELGame.FlurryAnalytics {
  /// <summary>Flurry's part is off in this build (Parts.flurry_analytics), so no data is baked.</summary>
  public struct FlurryAnalyticsBakedData {}
}
