using System;
using System.Collections;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.caching;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>
  /// Loads the configs at start-up: the game common config, the game config, the LORVARELGame
  /// config and the xpromo list. Each is fetched over HTTP; what arrives is cached, and the cache
  /// stands in while a fetch is not back. Where neither is there, the defaults the game passes to
  /// parseConfigs are used.
  /// </summary>
  public static class LORVARELGameLoader {
    public static readonly Duration
      DEFAULT_WAIT_FOR_BACKGROUND_FETCH_FOR_CACHING = Duration.fromSeconds(20),
      DEFAULT_WAIT_FOR_CONFIGS_NOT_CACHED = Duration.fromSeconds(5),
      DEFAULT_WAIT_FOR_CONFIGS_CACHED = Duration.fromSeconds(1);

    /// <summary>A cache written by another version of the app is not used.</summary>
    static readonly CfgVer cfgVer = new CfgVer(GeneratedBuildInfo.bundleVersion.ToString());

    class CacheOps : LORVARELCacheOpsBase<ConfigJsonWithURLAndCfgVer> {
      public static readonly CacheOps instance = new CacheOps();
      public override ISerializedRW<ConfigJsonWithURLAndCfgVer> serializedRW =>
        ConfigJsonWithURLAndCfgVer.serializedRW;
    }

    /// <summary>One config being fetched, with what the game had of it before the fetch.</summary>
    internal class FetchingConfig {
      public readonly string name;
      public readonly ConfigFetcher.UrlWithContext url;
      /// <summary>The text at hand at start: given by the game, else from the cache.</summary>
      public readonly Option<string> immediate;
      /// <summary>The fetched text, None when the fetch failed.</summary>
      public readonly Future<Option<string>> fetched;

      public FetchingConfig(
        string name, ConfigFetcher.UrlWithContext url, Option<string> given, Duration timeout,
        Option<GeocodeResult> deviceGeocoding, ILog log
      ) {
        this.name = name;
        this.url = url;
        var blob = new FileCachedBlob(Path.Combine(Application.persistentDataPath, "lorvarel-configs", $"{name}.bin"));
        var cached = CacheOps.instance.read(blob, log)
          .filter(c => c.version == cfgVer && c.configJson.url.url == url.url)
          .map(c => c.configJson.json);
        immediate = given | cached;
        if (log.isDebug())
          log.debug($"[{nameof(LORVARELGameLoader)}] {name}: fetching {url}, at hand: {immediate.isSome}");
        fetched = ConfigFetcher.fetch(url.urlWithContext, timeout).map(result => {
          foreach (var json in result.value) {
            CacheOps.instance.store(blob, new ConfigJsonWithURLAndCfgVer(
              new ConfigJsonWithURL(json, url), cfgVer, deviceGeocoding
            ), log);
          }
          foreach (var e in result.exception) {
            if (log.isWarn()) log.warn($"[{nameof(LORVARELGameLoader)}] {name}: fetch failed: {e.Message}");
          }
          return result.value;
        });
      }

      /// <summary>The fetched text if it is back, else the one at hand.</summary>
      public Option<string> current => fetched.value.flatten() | immediate;

      public Option<A> parse<A>(Config.Parser<A> parser, ILog log) {
        foreach (var json in current) {
          var parsed = Config.parseJson(json, parser);
          foreach (var e in parsed.leftValue) {
            if (log.isWarn()) log.warn($"[{nameof(LORVARELGameLoader)}] {name}: can't parse: {e}");
          }
          return parsed.rightValue;
        }
        return F.none<A>();
      }
    }

    /// <summary>
    /// Starts fetching every config at once. The fetches go on after the loader stops waiting for
    /// them (for waitForBackgroundFetchForCaching), so that what comes late is cached for the next
    /// start.
    /// </summary>
    public static StartFetchConfigsStage startFetchConfigs(
      Duration waitForBackgroundFetchForCaching,
      Option<GeocodeResult> deviceGeocoding,
      Option<Age> age,
      ImmediateConfigsData<ImmediateConfigData> immediateConfigs,
      Option<Url> lorvarelGameUrl,
      Option<Url> xpromoUrl,
      LORVARELAnalytics analytics,
      ILog log
    ) {
      FetchingConfig fetch(string name, Url url, Option<ImmediateConfigData> given) => new FetchingConfig(
        name, withContext(url, deviceGeocoding, age), given.map(_ => _.json),
        waitForBackgroundFetchForCaching, deviceGeocoding, log
      );
      var urls = LORVARELSettings.configurationUrls;
      return new StartFetchConfigsStage(
        fetch("game-common-config", urls.gameCommon, immediateConfigs.gameCommon),
        fetch("game-config", urls.game, immediateConfigs.game),
        lorvarelGameUrl.map(url => fetch("lorvarel-game-config", url, F.none<ImmediateConfigData>())),
        xpromoUrl.map(url => fetch("xpromo", url, F.none<ImmediateConfigData>())),
        deviceGeocoding
      );
    }

    /// <summary>The address with the app, its version and what is known of the player as query parameters.</summary>
    static ConfigFetcher.UrlWithContext withContext(Url url, Option<GeocodeResult> deviceGeocoding, Option<Age> age) {
      var query =
        $"bundle={Uri.EscapeDataString(GeneratedBuildInfo.bundleIdentifier)}" +
        $"&version={Uri.EscapeDataString(GeneratedBuildInfo.bundleVersion.ToString())}" +
        deviceGeocoding.fold("", g => $"&country={Uri.EscapeDataString(g.countryCode ?? "")}") +
        age.fold("", a => $"&age={a.years}");
      return new ConfigFetcher.UrlWithContext(
        url, new Url($"{url.url}{(url.url.Contains("?") ? "&" : "?")}{query}")
      );
    }

    public class StartFetchConfigsStage {
      readonly FetchingConfig gameCommon, game;
      readonly Option<FetchingConfig> lorvarelGame, xpromo;
      readonly Option<GeocodeResult> deviceGeocoding;

      internal StartFetchConfigsStage(
        FetchingConfig gameCommon, FetchingConfig game,
        Option<FetchingConfig> lorvarelGame, Option<FetchingConfig> xpromo,
        Option<GeocodeResult> deviceGeocoding
      ) {
        this.gameCommon = gameCommon;
        this.game = game;
        this.lorvarelGame = lorvarelGame;
        this.xpromo = xpromo;
        this.deviceGeocoding = deviceGeocoding;
      }

      ImmutableArray<FetchingConfig> needed =>
        lorvarelGame.fold(ImmutableArray.Create(gameCommon, game), c => ImmutableArray.Create(gameCommon, game, c));

      /// <summary>
      /// Waits until the configs the game needs are fetched, or until configFetchMaxTime (given
      /// whether every one of them is at hand already) has passed since startTime.
      /// </summary>
      public IEnumerator waitForImmediateCfgEnumerator(
        Duration startTime, Fn<bool, Duration> configFetchMaxTime, LORVARELAnalytics analytics, ILog log
      ) {
        var hasCached = needed.All(c => c.immediate.isSome);
        var maxTime = configFetchMaxTime(hasCached);
        while (
          !needed.All(c => c.fetched.isCompleted) &&
          Time.realtimeSinceStartup - startTime.seconds < maxTime.seconds
        ) yield return null;
        if (log.isInfo()) log.info(
          $"[{nameof(LORVARELGameLoader)}] configs: " +
          string.Join(", ", needed.Select(c =>
            $"{c.name}={(c.fetched.value.flatten().isSome ? "fetched" : c.immediate.isSome ? "cached" : "none")}"
          )) +
          $", waited up to {maxTime.seconds}s ({nameof(hasCached)}={hasCached})"
        );
      }

      /// <summary>
      /// Parses the game configs from what is there now, each falling back to its default. The
      /// LORVARELGame config is parsed when its subsystem starts.
      /// </summary>
      public IParseConfigsStageResult<A, B> parseConfigs<A, B>(
        Config.Parser<A> gameCommonParser, A defaultGameCommon,
        Config.Parser<B> gameParser, B defaultGame,
        string bundleIdentifier, LORVARELAnalytics analytics, ILog log, FallbackAdsCfg fallbackAds,
        ITiming timing
      ) {
        timing.openScope(gameCommon.name);
        var gameCommonCfg = gameCommon.parse(gameCommonParser, log).getOrElse(defaultGameCommon);
        timing.closeScope();
        timing.openScope(game.name);
        var gameCfg = game.parse(gameParser, log).getOrElse(defaultGame);
        timing.closeScope();
        foreach (var x in xpromo) logXPromo(x, bundleIdentifier, log);

        var lorvarelCfgSubsystem = new DelayedInitSubsystem<LORVARELConfig>(() =>
          lorvarelGame.flatMap(c => c.parse(LORVARELConfig.parser, log)).getOrElse(LORVARELConfig.defaults)
        );
        return new ParseConfigsStageResult<A, B>(gameCommonCfg, gameCfg, lorvarelCfgSubsystem, fallbackAds);
      }

      /// <summary>Logs the xpromo buttons this app would show: other apps, allowed here.</summary>
      void logXPromo(FetchingConfig x, string bundleIdentifier, ILog log) {
        var url = x.url.url.url;
        var baseUrl = new Url(url.Substring(0, url.LastIndexOf('/') + 1));
        var country = deviceGeocoding.map(g => g.countryCode);
        foreach (var buttons in x.parse(
          Config.configParser.flatMapTry((path, cfg) => cfg.getList("apps", XPromoGridButtonSettings.parser(baseUrl))),
          log
        )) {
          var shown = buttons.Where(b =>
            b.bundleIdentifier != bundleIdentifier &&
            b.appWhitelist.fold(true, l => l.Contains(bundleIdentifier)) &&
            b.countryWhitelist.fold(true, l => country.exists(l.Contains))
          ).ToImmutableArray();
          if (log.isInfo()) log.info($"[{nameof(LORVARELGameLoader)}] xpromo: {shown.Length} of {buttons.Count} apps");
        }
      }
    }

    public interface IParseConfigsStageResult<A, B> {
      A gameCommonConfig { get; }
      B gameConfig { get; }
      ITryInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem { get; }

      /// <summary>
      /// The ads subsystem: on start it takes the editor ads when given, else the ad SDK with the
      /// networks of the LORVARELGame config (or of the fallback ads config). initNow starts it at
      /// once.
      /// </summary>
      IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(
        LORVARELGame tlpgame, ITiming timing, Option<LORVARELAds> editorAds, AdTargetingData targeting,
        ILog log, LORVARELAnalytics analytics, bool initNow
      );
    }

    class ParseConfigsStageResult<A, B> : IParseConfigsStageResult<A, B> {
      readonly FallbackAdsCfg fallbackAds;
      public A gameCommonConfig { get; }
      public B gameConfig { get; }
      public ITryInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem { get; }

      public ParseConfigsStageResult(
        A gameCommonConfig, B gameConfig, ITryInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem,
        FallbackAdsCfg fallbackAds
      ) {
        this.gameCommonConfig = gameCommonConfig;
        this.gameConfig = gameConfig;
        this.lorvarelCfgSubsystem = lorvarelCfgSubsystem;
        this.fallbackAds = fallbackAds;
      }

      public IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(
        LORVARELGame tlpgame, ITiming timing, Option<LORVARELAds> editorAds, AdTargetingData targeting,
        ILog log, LORVARELAnalytics analytics, bool initNow
      ) {
        var ads = new DelayedInitSubsystem<LORVARELAds>(() => {
          timing.openScope(nameof(LORVARELAds));
          var networks = lorvarelCfgSubsystem.future.value
            .flatMap(cfg => cfg.adNetworks)
            .getOrElse(fallbackAds.networks);
          var created = editorAds.getOrElse(() => new SdkLORVARELAds(networks, targeting, log));
          timing.closeScope();
          return created;
        });
        if (initNow) ads.tryInit();
        return ads;
      }
    }
  }
}
