using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.sweet_pricing {
  public struct AppKey {
    public readonly string key;
    public AppKey(string key) { this.key = key; }
    public override string ToString() => $"{nameof(AppKey)}({key})";
  }

  public struct StoreId {
    public readonly int id;
    public StoreId(int id) { this.id = id; }
    public override string ToString() => $"{nameof(StoreId)}({id})";
  }

  /// <summary>The price-testing service's credentials, baked into the build.</summary>
  public struct SweetPricingBakedData {
    public readonly AppKey appKey;
    public readonly StoreId storeId;

    public SweetPricingBakedData(AppKey appKey, StoreId storeId) {
      this.appKey = appKey;
      this.storeId = storeId;
    }
  }

  /// <summary>A group of players price testing shows the same prices to.</summary>
  public struct Variant {
    public readonly string name;
    public Variant(string name) { this.name = name; }
    public override string ToString() => $"{nameof(Variant)}({name})";
  }

  /// <summary>
  /// Price testing once it told which variant this player is in. The service is not rebuilt
  /// here, so what would be sent to it goes to the log.
  /// </summary>
  public class SweetPricingInitialized {
    public readonly Variant variant;

    public SweetPricingInitialized(Variant variant) { this.variant = variant; }

    public void trackStoreView() => Debug.Log($"[SweetPricing] store view, {variant}");

    public void trackPurchase(string sku, string receipt, string signature) =>
      Debug.Log($"[SweetPricing] purchase of '{sku}', {variant}");
  }

  public static class SweetPricingInitializedExts {
    public static void trackStoreView(this Option<SweetPricingInitialized> opt) {
      foreach (var sp in opt) sp.trackStoreView();
    }

    public static void trackPurchase(
      this Option<SweetPricingInitialized> opt, string sku, string receipt, string signature
    ) {
      foreach (var sp in opt) sp.trackPurchase(sku, receipt, signature);
    }
  }
}
