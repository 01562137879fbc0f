// Stand-in for OnePF OpenIAB (OnePF.Purchase): one purchase as the store reports it. A
// PurchaseState of 0 means purchased.
namespace OnePF {
  public class Purchase {
    public string Sku { get; }
    public string Token { get; }
    public int PurchaseState { get; }
    public string OriginalJson { get; }
    public string Signature { get; }

    internal Purchase(string sku, string token, int purchaseState, string originalJson, string signature) {
      Sku = sku;
      Token = token;
      PurchaseState = purchaseState;
      OriginalJson = originalJson;
      Signature = signature;
    }

    public override string ToString() => $"SKU:{Sku};{OriginalJson}";
  }
}
