namespace Assets.Code.Init {
  /// <summary>Loading stages in the order they run; the loader bar has one step per value.</summary>
  public enum InitStageName {
    StartFetchConfigs,
    MiscInit,
    WaitingForConfigs,
    ParsingGameConfig,
    InitLORVARELGame,
    ModelsInit,
    BatchInit,
    LORVARELAdsInit,
    MainInitAds,
    MainInitScreens,
    MainInitPurchases,
    MainInitRest,
    GC
  }
}
