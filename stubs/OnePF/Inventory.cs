// Stand-in for OnePF OpenIAB (OnePF.Inventory): the purchases and SKU details a query returns.
// The stand-in store sells nothing, so its inventories stay empty unless a test hook fills one.
using System.Collections.Generic;
using System.Linq;

namespace OnePF {
  public class Inventory {
    readonly Dictionary<string, Purchase> purchaseMap = new Dictionary<string, Purchase>();
    readonly Dictionary<string, SkuDetails> skuMap = new Dictionary<string, SkuDetails>();

    public List<Purchase> GetAllPurchases() => purchaseMap.Values.ToList();

    public List<SkuDetails> GetAllAvailableSkus() => skuMap.Values.ToList();

    public Purchase GetPurchase(string sku) => purchaseMap.TryGetValue(sku, out var purchase) ? purchase : null;

    /// <summary>TEST HOOK: the inventory also holds a purchase of the SKU.</summary>
    public Inventory testHookPurchase(string sku) {
      purchaseMap[sku] = new Purchase(sku, "test-hook-" + sku, 0, "{}", "");
      return this;
    }

    /// <summary>TEST HOOK: the inventory also holds the SKU's details with this price.</summary>
    public Inventory testHookPrice(string sku, string price) {
      skuMap[sku] = new SkuDetails(sku, price);
      return this;
    }

    public override string ToString() =>
      $"{{purchaseMap:[{string.Join(", ", purchaseMap.Values)}], skuMap:[{string.Join(", ", skuMap.Values)}]}}";
  }
}
