// Stand-in for OnePF OpenIAB (OnePF.SkuDetails): a SKU's store details with its price. The
// stand-in store reports no prices, so none is ever made.
namespace OnePF {
  public class SkuDetails {
    public string Sku { get; }
    public string Price { get; }

    public override string ToString() => $"SKU:{Sku};{Price}";
  }
}
