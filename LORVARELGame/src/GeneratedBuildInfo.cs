/// <summary>
/// Holds fixed values that describe this build: product names, bundle identifier, config and
/// promotion addresses, analytics and store keys, bundle version and target store. Every field is
/// static readonly, so it is set once when the class is first used and cannot be reassigned.
/// Optional addresses and keys are wrapped in Option, where None means no value is supplied.
/// </summary>
public static class GeneratedBuildInfo {
    public static readonly string productName = "Gummy Bear";
    public static readonly string productShortName = "gummybear";
    public static readonly string bundleIdentifier = "com.beltelor.gummybear";
    public static readonly string jsonName = "configs";
    public static readonly string noAdsChartboostAppId = "";
    public static readonly string noAdsChartboostAppSecret = "";
    /// <summary>
    /// All five custom config and URL fields from here on are None, so this build sets no custom or
    /// test config address.
    /// </summary>
    public static readonly com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>
      customTestGameCommonConfig = com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>.None;
    public static readonly com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>
      customTestGameConfig = com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>.None;
    public static readonly com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>
      customLORVARELGameTestConfig = com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>.None;
    public static readonly com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>
      customCrunchyUrl = com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>.None;
    public static readonly com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>
      customXPromoTestConfig = com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>.None;
    /// <summary>
    /// Unlike the custom fields, the cross-promotion and more-games addresses are present, each
    /// wrapping a Url built from a fixed string.
    /// </summary>
    public static readonly com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>
      xpromoUrl = new com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>(new com.beltelor.LORVARELLib.Data.Url("http://beltelor.com/git-files/xpromo/google-play-v2/xpromo.json"));
    public static readonly com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>
      moreGamesUrl = new com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELLib.Data.Url>(new com.beltelor.LORVARELLib.Data.Url("https://play.google.com/store/apps/developer?id=Sample+Game+Studio"));
    public static readonly string[] analyticsIds = new string[] { "YOUR_ANALYTICS_TRACKING_ID" };
    public static readonly com.beltelor.LORVARELLib.Functional.Option<string>
      androidPublicKey = new com.beltelor.LORVARELLib.Functional.Option<string>("YOUR_GOOGLE_PLAY_LICENSE_KEY");
    /// <summary>
    /// Built from three unsigned components, here 1, 8 and 0, plus a separator character '.'.
    /// </summary>
    public static readonly com.beltelor.LORVARELLib.Data.VersionNumber
      bundleVersion = new com.beltelor.LORVARELLib.Data.VersionNumber(1u, 8u, 0u, '.');
    public static readonly com.beltelor.LORVARELLib.Functional.Option<string>
      gameVariantName = com.beltelor.LORVARELLib.Functional.Option<string>.None;
    /// <summary>
    /// This Android flag pairs with iapStore below, which is set to the Google Play store.
    /// </summary>
    public static readonly bool buildTargetAndroid = true;
    public static readonly com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELGame.Purchases.IAP.Store>
      iapStore = new com.beltelor.LORVARELLib.Functional.Option<com.beltelor.LORVARELGame.Purchases.IAP.Store>(com.beltelor.LORVARELGame.Purchases.IAP.Store.GooglePlay);
}
