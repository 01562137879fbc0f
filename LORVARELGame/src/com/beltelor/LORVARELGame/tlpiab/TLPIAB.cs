using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.tlpiab {
  public static class TLPIAB {
    /// <summary>What the billing needs per platform: on Android, the store's public key.</summary>
    public struct InitData {
      public struct IOS {}

      public struct Android {
        /// <summary>Google Play's licence key; without one the Amazon store is used.</summary>
        public readonly Option<string> publicKey;

        public Android(Option<string> publicKey) { this.publicKey = publicKey; }
      }

      public readonly Either<IOS, Android> os;

      public InitData(Either<IOS, Android> os) { this.os = os; }
    }

    /// <summary>
    /// Starts billing through OpenIAB for the given products; billingSupported of the result
    /// tells when and whether the store can be used.
    /// </summary>
    public static ITLPIAB create(
      LORVARELAnalytics analytics, InitData data, ImmutableArray<IAP> iaps,
      Option<SweetPricingInitialized> sweetPricing, IAP.Store store
    ) => new TLPIABOpenIAB.Initial(analytics, data, iaps, sweetPricing, store);
  }
}
