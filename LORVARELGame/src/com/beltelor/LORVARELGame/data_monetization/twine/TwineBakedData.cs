namespace com.beltelor.LORVARELGame.data_monetization.twine {
  /// <summary>Twine's part is off in this build (Parts.twine), so no data is baked.</summary>
  public struct TwineBakedData {}
}
