namespace com.beltelor.LORVARELGame.data_monetization.genesys_mg {
  /// <summary>Genesys MG's part is off in this build (Parts.genesys_mg), so no data is baked.</summary>
  public struct GenesysMgBakedData {}
}
