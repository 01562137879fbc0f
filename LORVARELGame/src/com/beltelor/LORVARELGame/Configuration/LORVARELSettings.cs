using System;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// Where the framework's services are. Each address comes from an environment variable; unset,
  /// it points at a server on this machine (http://127.0.0.1:8380/&lt;productShortName&gt;/...). A
  /// custom test config baked into GeneratedBuildInfo wins over both.
  /// </summary>
  public static class LORVARELSettings {
    public struct ConfigurationUrls {
      public readonly Url gameCommon, game, lorvarelGame;
      public readonly Option<Url> xpromo;

      public ConfigurationUrls(Url gameCommon, Url game, Url lorvarelGame, Option<Url> xpromo) {
        this.gameCommon = gameCommon;
        this.game = game;
        this.lorvarelGame = lorvarelGame;
        this.xpromo = xpromo;
      }

      public override string ToString() =>
        $"{nameof(ConfigurationUrls)}[{nameof(gameCommon)}: {gameCommon}, {nameof(game)}: {game}, " +
        $"{nameof(lorvarelGame)}: {lorvarelGame}, {nameof(xpromo)}: {xpromo}]";
    }

    public static readonly ConfigurationUrls configurationUrls = new ConfigurationUrls(
      GeneratedBuildInfo.customTestGameCommonConfig.getOrElse(() =>
        setting("LORVAREL_GAME_COMMON_CONFIG_URL", "game-common-config.json")),
      GeneratedBuildInfo.customTestGameConfig.getOrElse(() =>
        setting("LORVAREL_GAME_CONFIG_URL", "game-config.json")),
      GeneratedBuildInfo.customLORVARELGameTestConfig.getOrElse(() =>
        setting("LORVAREL_CONFIG_URL", "lorvarel-game-config.json")),
      GeneratedBuildInfo.customXPromoTestConfig.getOrElse(() =>
        setting("LORVAREL_XPROMO_URL", "xpromo.json")).some()
    );

    /// <summary>Answers with the country of the device's network address.</summary>
    public static readonly Url geocoderUrl = setting("LORVAREL_GEOCODER_URL", "geocode");

    /// <summary>The screen the player is on, for analytics; the loader until a screen is shown.</summary>
    public static string currentScreen = "Loader";

    static Url setting(string environmentVariable, string file) {
      var value = Environment.GetEnvironmentVariable(environmentVariable);
      return new Url(
        string.IsNullOrEmpty(value)
          ? $"http://127.0.0.1:8380/{GeneratedBuildInfo.productShortName}/{file}"
          : value
      );
    }
  }
}
