/*
 * Decides once, on first use, whether subscription handlers can be built: only Android builds
 * whose store list includes Google Play get a factory that makes SubscriptionHandlerAndroid, and
 * every other case gets None.
 */
using com.beltelor.LORVARELGame.Purchases;
using static com.beltelor.LORVARELGame.Purchases.IAP;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.tlpiab
{
  public static class SubscriptionHandler
  {
    public delegate ISubscriptionHandler Factory(
      ITLPSupportedIAB iab, SubscriptionIAP iap
    );

    /// <summary>
    /// Set only in the static constructor, so callers must handle None before building a handler.
    /// </summary>
    public static readonly Option<Factory> factory;

    static SubscriptionHandler() {
      // Both checks must pass, so a Google Play build run outside Android still gets no factory.
      if (
        UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android &&
        GeneratedBuildInfo.iapStore.exists(Store.GooglePlay)
      ) {
        factory = new Factory((iab, iap) => new SubscriptionHandlerAndroid(iab, iap)).some();
      } else {
        factory = Option<Factory>.None;
      }
    }
  }
}
