using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.tlpiab {
  public interface IAPStateProvider {
    /// <summary>The same state object every time for one IAP.</summary>
    IAPState getState(IAP iap);
  }

  /// <summary>Billing being set up: states are there at once, the store once it is supported.</summary>
  public interface ITLPIAB : IAPStateProvider {
    /// <summary>Completes with the store when billing is supported, with None when it is not.</summary>
    Future<Option<ITLPSupportedIAB>> billingSupported { get; }
  }

  public interface ITLPSupportedIAB : IAPStateProvider {
    IAP.Store store { get; }
    void restorePurchases();
    /// <summary>None when the purchase did not happen (cancelled, failed, ...).</summary>
    Future<Option<PurchaseResult>> purchase(IAP iap);
  }

  public interface ISubscriptionHandler {}
}
