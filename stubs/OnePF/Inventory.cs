// Stand-in for OnePF OpenIAB (OnePF.Inventory): the purchases and SKU details a query returns.
// The stand-in store sells nothing, so its inventories stay empty.
using System.Collections.Generic;
using System.Linq;

namespace OnePF {
  public class Inventory {
    readonly Dictionary<string, Purchase> purchaseMap = new Dictionary<string, Purchase>();
    readonly Dictionary<string, SkuDetails> skuMap = new Dictionary<string, SkuDetails>();

    public List<Purchase> GetAllPurchases() => purchaseMap.Values.ToList();

    public List<SkuDetails> GetAllAvailableSkus() => skuMap.Values.ToList();

    public Purchase GetPurchase(string sku) => purchaseMap.TryGetValue(sku, out var purchase) ? purchase : null;

    public override string ToString() =>
      $"{{purchaseMap:[{string.Join(", ", purchaseMap.Values)}], skuMap:[{string.Join(", ", skuMap.Values)}]}}";
  }
}
