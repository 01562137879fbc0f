// Stand-in for OnePF OpenIAB (OnePF.SkuDetails): a SKU's store details with its price. The
// stand-in store reports no prices, so only a test hook makes one.
namespace OnePF {
  public class SkuDetails {
    public string Sku { get; }
    public string Price { get; }

    internal SkuDetails(string sku, string price) {
      Sku = sku;
      Price = price;
    }

    public override string ToString() => $"SKU:{Sku};{Price}";
  }
}
