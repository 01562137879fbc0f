using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// The framework's own config (the LORVARELGame config). Every key is optional; a missing one
  /// leaves the game's fallback in force.
  /// </summary>
  public class LORVARELConfig {
    /// <summary>Used when no config text could be fetched, read from the cache or parsed.</summary>
    public static readonly LORVARELConfig defaults = new LORVARELConfig(F.none<ImmutableArray<AdNetwork>>());

    /// <summary>"ad-networks": the networks to show ads from, in order.</summary>
    public readonly Option<ImmutableArray<AdNetwork>> adNetworks;

    public LORVARELConfig(Option<ImmutableArray<AdNetwork>> adNetworks) {
      this.adNetworks = adNetworks;
    }

    static readonly Config.Parser<Option<ImmutableList<string>>> optionImmutableListStringParser =
      Config.opt(Config.immutableListParser(Config.stringParser));

    public static readonly Config.Parser<LORVARELConfig> parser =
      Config.configParser.flatMapTry((path, cfg) => new LORVARELConfig(
        cfg.get("ad-networks", optionImmutableListStringParser)
          .map(names => names.Select(name => new AdNetwork(name)).ToImmutableArray())
      ));

    public override string ToString() =>
      $"{nameof(LORVARELConfig)}[{nameof(adNetworks)}: {adNetworks.map(a => a.mkStringEnum())}]";
  }
}
