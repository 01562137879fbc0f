using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// An offerwall of one network. Left: the game draws and drives it; Right: the network's SDK
  /// shows it itself.
  /// </summary>
  public struct LorvarelOfferwall {
    public readonly AdNetwork network;
    public readonly Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns;

    public LorvarelOfferwall(AdNetwork network, Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns) {
      this.network = network;
      this.fns = fns;
    }

    public override string ToString() => $"{nameof(LorvarelOfferwall)}[{network}, {fns}]";
  }

  /// <summary>Marks an offerwall that the game handles.</summary>
  public struct GameHandledOfferwallFns {}

  /// <summary>Marks an offerwall that the network's SDK handles.</summary>
  public struct SdkHandledOfferwallFns {}
}
