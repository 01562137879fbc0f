using System.Collections.Generic;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.tlpiab {
  /// <summary>What is known about one IAP: whether it is purchased and its price in the store.</summary>
  public abstract class IAPState {
    public readonly IAP iap;
    readonly IRxRef<bool> purchased = RxRef.a(false);

    /// <summary>Set when the store reported a purchase in the purchased state.</summary>
    public Option<IAPPurchaseDetails> purchaseDetails { get; private set; }

    protected IAPState(IAP iap) { this.iap = iap; }

    /// <summary>Completes once the store reports the price; never without a store.</summary>
    public abstract Future<StorePrice> storePrice { get; }

    public IRxVal<bool> isPurchasedBool() => purchased;

    /// <summary>A restored purchase comes without details; details known before are kept.</summary>
    public void setPurchased() => purchased.value = true;

    /// <summary>Purchased exactly when details are given.</summary>
    public void setPurchasedWithDetails(Option<IAPPurchaseDetails> details) {
      purchaseDetails = details;
      purchased.value = details.isSome;
    }

    public override string ToString() =>
      $"{GetType().Name}[{iap}, purchased={purchased.value}, {purchaseDetails}, {storePrice}]";
  }

  public class IAPStateOpenIAB : IAPState {
    /// <summary>Completed by the inventory query with the price of the IAP's SKU.</summary>
    public readonly Promise<StorePrice> storePricePromise;
    public override Future<StorePrice> storePrice { get; }

    public IAPStateOpenIAB(IAP iap) : base(iap) {
      storePrice = Future.async(out storePricePromise);
    }
  }

  /// <summary>
  /// Creates one state per IAP on first use. Whether an IAP is purchased is kept in the player
  /// prefs, so a purchase counts in later runs even before (or without) the store answering.
  /// </summary>
  public class IAPStateStorage<S> where S : IAPState {
    readonly Fn<IAP, S> create;
    readonly Dictionary<IAP, S> states = new Dictionary<IAP, S>();

    public IAPStateStorage(Fn<IAP, S> create) { this.create = create; }

    public S getState(IAP iap) {
      if (states.TryGetValue(iap, out var existing)) return existing;

      var state = create(iap);
      var purchasedPV = PrefVal.player.boolean($"iap-purchased-{iap.key}", false);
      // The stored flag goes in first; subscribing then writes back every later change.
      if (purchasedPV.value) state.setPurchased();
      state.isPurchasedBool().subscribe(purchased => purchasedPV.value = purchased);
      states.Add(iap, state);
      return state;
    }
  }
}
