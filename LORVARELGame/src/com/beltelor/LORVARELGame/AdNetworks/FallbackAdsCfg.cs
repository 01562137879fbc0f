using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Extensions;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// Ad settings used when the LORVARELGame config brings none: the networks to show ads from, in
  /// order. Empty means the ad SDK's own network.
  /// </summary>
  public struct FallbackAdsCfg {
    public static readonly FallbackAdsCfg empty = new FallbackAdsCfg(ImmutableArray<AdNetwork>.Empty);

    public readonly ImmutableArray<AdNetwork> networks;

    public FallbackAdsCfg(ImmutableArray<AdNetwork> networks) { this.networks = networks; }

    public override string ToString() => $"{nameof(FallbackAdsCfg)}[{nameof(networks)}: {networks.mkStringEnum()}]";
  }
}
