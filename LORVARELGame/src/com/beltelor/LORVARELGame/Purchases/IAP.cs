using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Purchases {
  /// <summary>
  /// An in-app product as the game data sets it: for each store its SKUs and its fallback price.
  /// Instances are compared by reference, so every part of the game must use the same object for
  /// one product.
  /// </summary>
  [Serializable]
  public abstract class IAP {
    public enum Store : byte { GooglePlay, Amazon }
    public enum Type : byte { Consumable, NonConsumable, Subscription }

    /// <summary>The SKU a price-testing variant uses instead of the default one.</summary>
    [Serializable]
    public struct VariantSku {
      public string variant, sku;
    }

    /// <summary>
    /// One store's part: the default SKU, the price shown until the store answers, the SKUs
    /// admins buy with, and the SKUs of price-testing variants.
    /// </summary>
    [Serializable]
    public class StoreData {
      [SerializeField] string _sku;
      [SerializeField] int _cents;
      [SerializeField] string[] _adminSkus;
      [SerializeField] VariantSku[] _variantSkus;

      public StoreData(string sku, int cents, string[] adminSkus, VariantSku[] variantSkus) {
        _sku = sku;
        _cents = cents;
        _adminSkus = adminSkus;
        _variantSkus = variantSkus;
      }

      public string sku => _sku;
      public int cents => _cents;
      public IEnumerable<string> adminSkus => _adminSkus.ensureNotNull();
      public IEnumerable<VariantSku> variantSkus => _variantSkus.ensureNotNull();

      public override string ToString() => $"{nameof(StoreData)}[{_sku}, {_cents}c]";
    }

    public struct Price {
      public readonly int cents;
      public Price(int cents) { this.cents = cents; }
      public override string ToString() => $"{nameof(Price)}({cents}c)";
    }

    /// <summary>A SKU this product can be known by in a store.</summary>
    public struct StoreSku {
      public readonly string sku;
      public StoreSku(string sku) { this.sku = sku; }
      public override string ToString() => sku;
    }

    /// <summary>
    /// The SKU queried and bought in this session (store) and the SKU price testing knows the
    /// product by (sweetPricing), which is always the default one.
    /// </summary>
    public struct SessionSku {
      public readonly string store, sweetPricing;

      public SessionSku(string store, string sweetPricing) {
        this.store = store;
        this.sweetPricing = sweetPricing;
      }

      public override string ToString() => store;
    }

    [SerializeField] StoreData _googlePlay, _amazon;

    protected IAP(StoreData googlePlay, StoreData amazon) {
      _googlePlay = googlePlay;
      _amazon = amazon;
    }

    public abstract Type type { get; }

    public StoreData forStore(Store store) {
      switch (store) {
        case Store.GooglePlay: return _googlePlay;
        case Store.Amazon: return _amazon;
        default: throw new ArgumentOutOfRangeException(nameof(store), store, null);
      }
    }

    public Price price(Store store) => new Price(forStore(store).cents);

    /// <summary>
    /// The default SKU, the variant SKUs and, with admin, the admin SKUs; each SKU once.
    /// </summary>
    public IEnumerable<StoreSku> allSkusForStore(Store store, bool admin) {
      var data = forStore(store);
      var skus = new[] {data.sku}.Concat(data.variantSkus.Select(a => a.sku));
      if (admin) skus = skus.Concat(data.adminSkus);
      return skus.Distinct().Select(sku => new StoreSku(sku));
    }

    /// <summary>
    /// The variant's SKU when the variant has one for this product, otherwise the default SKU.
    /// </summary>
    public SessionSku skuForSession(Store store, Option<Variant> variant) {
      var data = forStore(store);
      var sku = variant
        .flatMap(v => F.opt(data.variantSkus.Where(a => a.variant == v.name).Select(a => a.sku).FirstOrDefault()))
        .getOrElse(data.sku);
      return new SessionSku(sku, data.sku);
    }

    /// <summary>Key that stays the same between runs for this product.</summary>
    public string key => $"{_googlePlay.sku}|{_amazon.sku}";

    public override string ToString() => $"{GetType().Name}[{type}, {_googlePlay}, {_amazon}]";
  }

  [Serializable]
  public class ConsumableIAP : IAP {
    public ConsumableIAP(StoreData googlePlay, StoreData amazon) : base(googlePlay, amazon) {}
    public override Type type => Type.Consumable;
  }

  [Serializable]
  public class NonConsumableIAP : IAP {
    public NonConsumableIAP(StoreData googlePlay, StoreData amazon) : base(googlePlay, amazon) {}
    public override Type type => Type.NonConsumable;
  }

  /// <summary>
  /// A pack of the game's currency: amount is the advertised amount, the bonus comes on top of it.
  /// </summary>
  [Serializable]
  public class VirtualCurrencyIAP : ConsumableIAP {
    [SerializeField] int _amount, _bonusAmount;

    public VirtualCurrencyIAP(
      StoreData googlePlay, StoreData amazon, int amount, int bonusAmount
    ) : base(googlePlay, amazon) {
      _amount = amount;
      _bonusAmount = bonusAmount;
    }

    public int amount => _amount;
    public int totalAmount => _amount + _bonusAmount;
  }

  [Serializable]
  public class SubscriptionIAP : IAP {
    public SubscriptionIAP(StoreData googlePlay, StoreData amazon) : base(googlePlay, amazon) {}
    public override Type type => Type.Subscription;
  }

  /// <summary>An IAP of the game data with the id it is listed under.</summary>
  public struct UnvalidatedIAP {
    public readonly string id;
    public readonly IAP iap;

    public UnvalidatedIAP(string id, IAP iap) {
      this.id = id;
      this.iap = iap;
    }

    public override string ToString() => $"{nameof(UnvalidatedIAP)}[{id}: {iap}]";
  }
}
