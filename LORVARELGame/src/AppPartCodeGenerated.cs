/*
 * Holds one read-only optional value per integration. A present Option turns that integration on
 * and carries its keys and identifiers, while None leaves it off. Entries typed Option<Unit> carry
 * no data, so only their presence matters. Each entry's presence here matches the same-named flag
 * in Parts, so the two classes must be changed together.
 */
using System;
using com.beltelor.LORVARELGame.data_monetization.genesys_mg;
using com.beltelor.LORVARELGame.data_monetization.one_audience;
using com.beltelor.LORVARELGame.data_monetization.skydeo;
using com.beltelor.LORVARELGame.data_monetization.twine;
using com.beltelor.LORVARELGame.FlurryAnalytics;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.utilities.packetzoom;
using com.beltelor.LORVARELGame.Vendor;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger.Reporting;
using com.beltelor.LORVARELLib.Logger.Reporting.SentryAPI;

public static class AppPartCodeGenerated {
    public static readonly Option<Unit> GooglePlayServices = new Option<Unit>(default(Unit));
    public static readonly Option<Unit> OGury = new Option<Unit>(default(Unit));
    public static readonly Option<Unit> Rocq = Option<Unit>.None;
    public static readonly Option<FlurryAnalyticsBakedData> FlurryAnalytics = Option<FlurryAnalyticsBakedData>.None;
    public static readonly Option<OneAudienceBakedData> OneAudience = new Option<OneAudienceBakedData>(new OneAudienceBakedData("YOUR_ONEAUDIENCE_APP_KEY"));
    /// <summary>
    /// Takes two strings, a publisher id and then a secret, in that order.
    /// </summary>
    public static readonly Option<SkydeoBakedData> Skydeo = new Option<SkydeoBakedData>(new SkydeoBakedData(
      "YOUR_SKYDEO_PUBLISHER_ID", "YOUR_SKYDEO_SECRET"
    ));
    public static readonly Option<PacketZoomBakedData> PacketZoom = Option<PacketZoomBakedData>.None;
    public static readonly Option<TwineBakedData> Twine = Option<TwineBakedData>.None;
    public static readonly Option<Unit> Nazara = Option<Unit>.None;
    /// <summary>
    /// The DSN holds the endpoint Uri, the project id and a public/secret key pair. The project id
    /// appears both in the Uri path and as its own argument, so the two must be kept in step.
    /// </summary>
    public static readonly Option<SentryBakedData> Sentry = new Option<SentryBakedData>(new SentryBakedData(
      new DSN(
        new Uri("https://sentry.io/api/YOUR_SENTRY_PROJECT_ID/store/"),
        "YOUR_SENTRY_PROJECT_ID",
        new ApiKeys(
          "YOUR_SENTRY_PUBLIC_KEY",
          "YOUR_SENTRY_SECRET_KEY"
        )
      )
    ));
    public static readonly Option<SweetPricingBakedData> SweetPricing = new Option<SweetPricingBakedData>(new SweetPricingBakedData(
      new AppKey("YOUR_SWEETPRICING_APP_KEY"), new StoreId(18)
    ));
    public static readonly Option<GenesysMgBakedData> GenesysMG = Option<GenesysMgBakedData>.None;
}
