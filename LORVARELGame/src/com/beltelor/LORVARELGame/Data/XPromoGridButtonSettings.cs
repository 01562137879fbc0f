/*
 * Holds one cross-promotion grid button's data as read-only values and builds it from
 * configuration. The static parser takes a base URL and returns a Config parser that reads text
 * and URL keys, a list of promo pictures and four Option-wrapped keys from a config object, then
 * passes them all to the constructor. The two static option parsers are built once and shared by
 * every parse.
 */
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Data {
  public struct XPromoGridButtonSettings {
    public readonly Url iconUrl;
    public readonly Url gameUrl;
    public readonly string description;
    public readonly string name;
    public readonly string tagLine;
    public readonly string bundleIdentifier;
    public readonly ImmutableArray<PromoImageUrls> promoImageUrls;
    /// <summary>
    /// Both whitelists are Option-wrapped because they are read with the Config.opt-based list
    /// parser defined below.
    /// </summary>
    public readonly Option<ImmutableList<string>> countryWhitelist;
    public readonly Option<ImmutableList<string>> appWhitelist;
    public readonly Option<Url> trackingIconView;
    public readonly Option<Url> trackingIconClick;

    public XPromoGridButtonSettings(
      ImmutableArray<PromoImageUrls> promoImageUrls, Url iconUrl,
      string description, string name, string tagLine, string bundleIdentifier,
      Url gameUrl, Option<ImmutableList<string>> countryWhitelist, Option<ImmutableList<string>> appWhitelist,
      Option<Url> trackingIconView, Option<Url> trackingIconClick
    ) {
      this.promoImageUrls = promoImageUrls;
      this.iconUrl = iconUrl;
      this.description = description;
      this.name = name;
      this.tagLine = tagLine;
      this.gameUrl = gameUrl;
      this.bundleIdentifier = bundleIdentifier;
      this.countryWhitelist = countryWhitelist;
      this.appWhitelist = appWhitelist;
      this.trackingIconView = trackingIconView;
      this.trackingIconClick = trackingIconClick;
    }

    /// <summary>
    /// Writes the fields as a bracketed "key: value" list; promo image URLs are joined with
    /// mkStringEnum.
    /// </summary>
    public override string ToString() {
      return
        $"{GetType().Name}[{nameof(iconUrl)}: {iconUrl}, " +
        $"{nameof(description)}: {description}, {nameof(name)}: {name}, {nameof(tagLine)}: {tagLine}, " +
        $"{nameof(gameUrl)}: {gameUrl}, {nameof(bundleIdentifier)}: {bundleIdentifier}, " +
        $"{nameof(promoImageUrls)}: {promoImageUrls.mkStringEnum()}, {nameof(countryWhitelist)}: {countryWhitelist}, " +
        $"{nameof(trackingIconView)}: {trackingIconView}, {nameof(trackingIconClick)}: {trackingIconClick}" +
        "]";
    }

    /// <summary>
    /// Wraps the plain URL parser with Config.opt and is used for both tracking URL keys.
    /// </summary>
    static readonly Config.Parser<Option<Url>> optionUrlParser =
      Config.opt(Config.urlParser);

    static readonly Config.Parser<Option<ImmutableList<string>>> optionImmutableListStringParser =
      Config.opt(Config.immutableListParser(Config.stringParser));

    /// <summary>
    /// This method only forwards baseUrl to the promo picture parser; the other keys are parsed
    /// without it.
    /// </summary>
    public static Config.Parser<XPromoGridButtonSettings> parser(Url baseUrl) {
      return Config.configParser.flatMapTry((path, cfg) => {
        var name = cfg.getString("name");
        // The icon is read with the URI-escaped URL parser, while the game link under key "url"
        // uses the plain URL parser.
        var appIcon = cfg.get("icon", Config.uriEscapedUrlParser);
        var description = cfg.getString("description");
        var tagline = cfg.getString("tag-line");
        var packageName = cfg.getString("pkg");
        var gameUrl = cfg.get("url", Config.urlParser);
        return new XPromoGridButtonSettings(
          cfg.getList("promo-pics", PromoImageUrls.parser(baseUrl)).ToImmutableArray(),
          appIcon, description, name, tagline, packageName, gameUrl,
          cfg.get("country-whitelist", optionImmutableListStringParser),
          cfg.get("app-whitelist", optionImmutableListStringParser),
          cfg.get("tracking-url-icon-view", optionUrlParser),
          cfg.get("tracking-url-icon-click", optionUrlParser)
        );
      });
    }
  }
}
