using com.beltelor.LORVARELGame.Purchases;

namespace com.beltelor.LORVARELGame.tlpiab {
  /// <summary>Subscription of a Google Play build on Android, tracked through the billing state.</summary>
  public class SubscriptionHandlerAndroid : ISubscriptionHandler {
    public readonly SubscriptionIAP iap;
    public readonly IAPState state;

    public SubscriptionHandlerAndroid(ITLPSupportedIAB iab, SubscriptionIAP iap) {
      this.iap = iap;
      state = iab.getState(iap);
    }
  }
}
