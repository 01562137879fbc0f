/// <summary>
/// Lists one fixed on/off flag for each third-party integration or internal module in the build.
/// Each flag is a get-only static property set once by its initializer, so it cannot change at
/// runtime. Flags for integrations that have settings in AppPartCodeGenerated match whether that
/// class holds a value. For example, sentry is true and its Sentry entry is present, while rocq is
/// false and Rocq is None.
/// </summary>
public static class Parts {
    public static bool adbuddiz { get; } = true;
    public static bool adcolony { get; } = true;
    public static bool admob { get; } = true;
    public static bool aerserv { get; } = true;
    public static bool amazon { get; } = true;
    public static bool ampiri { get; } = false;
    public static bool applovin { get; } = true;
    public static bool appnext { get; } = true;
    public static bool appodeal { get; } = false;
    public static bool beltarix { get; } = true;
    public static bool chartboost { get; } = true;
    public static bool cuebiq { get; } = true;
    public static bool epom { get; } = true;
    public static bool firebase { get; } = true;
    /// <summary>
    /// False, matching FlurryAnalytics being None in AppPartCodeGenerated.
    /// </summary>
    public static bool flurry_analytics { get; } = false;
    public static bool fyber { get; } = false;
    public static bool genesys_mg { get; } = false;
    public static bool giftiz { get; } = false;
    /// <summary>
    /// True, matching GooglePlayServices, which holds a Unit value rather than None.
    /// </summary>
    public static bool google_play_services { get; } = true;
    public static bool greedygame { get; } = false;
    public static bool info_overlay { get; } = true;
    public static bool inlocomedia { get; } = true;
    public static bool inmobi { get; } = true;
    public static bool inneractive { get; } = true;
    public static bool ironsource_mediation { get; } = false;
    public static bool kidoz { get; } = true;
    public static bool loopme { get; } = true;
    public static bool marsmedia { get; } = true;
    public static bool mobfox { get; } = true;
    public static bool mopub { get; } = true;
    public static bool nazara { get; } = false;
    public static bool ogury { get; } = true;
    public static bool one_audience { get; } = true;
    /// <summary>
    /// openiab and prime_iap are both on, alongside the GooglePlay value of iapStore in
    /// GeneratedBuildInfo.
    /// </summary>
    public static bool openiab { get; } = true;
    public static bool packetzoom { get; } = false;
    public static bool prime31_menuitem { get; } = true;
    public static bool prime_iap { get; } = true;
    public static bool revmob { get; } = true;
    public static bool rocq { get; } = false;
    public static bool sentry { get; } = true;
    public static bool skydeo { get; } = true;
    public static bool smaato { get; } = true;
    public static bool superawesome { get; } = true;
    public static bool supersonic { get; } = true;
    public static bool sweet_pricing { get; } = true;
    public static bool tlpgame { get; } = true;
    public static bool tlpgame_ads { get; } = true;
    public static bool tlpgame_config { get; } = true;
    public static bool tlpgame_extended_application { get; } = true;
    public static bool twine { get; } = false;
    public static bool unityads { get; } = true;
    public static bool ut_notifications { get; } = false;
    /// <summary>
    /// The flags are kept in alphabetical order, which ends with youappi.
    /// </summary>
    public static bool youappi { get; } = true;
}
