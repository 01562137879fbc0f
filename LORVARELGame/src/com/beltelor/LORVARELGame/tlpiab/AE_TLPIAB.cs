/*
 * Two analytics events for the billing code: one holds the error text of a failed inventory query,
 * the other a finished purchase's SKU, its success and, on failure, the store's error number and
 * message.
 */
using com.beltelor.LORVARELGame.Analytics.events;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.tlpiab {
  /// <summary>The inventory query failed even after its retries.</summary>
  public class AE_TLPIAB_QuerySKUsError : AnalyticsEvent {
    public AE_TLPIAB_QuerySKUsError(string error) : base(
      "tlpiab_query_skus_error", p("error", error)
    ) {}
  }

  /// <summary>A purchase finished, with the store's error when it failed.</summary>
  public class AE_TLPIAB_Purchase : AnalyticsEvent {
    public struct Error {
      public readonly int errorNo;
      public readonly string errorMsg;

      public Error(int errorNo, string errorMsg) {
        this.errorNo = errorNo;
        this.errorMsg = errorMsg;
      }
    }

    /// <summary>
    /// success is true exactly when error is None, and error_no and error_msg are then None as
    /// well.
    /// </summary>
    public AE_TLPIAB_Purchase(string sku, Option<Error> error) : base(
      "tlpiab_purchase",
      p("sku", sku),
      p("success", error.isNone),
      p("error_no", error.map(e => e.errorNo)),
      p("error_msg", error.map(e => e.errorMsg))
    ) {}
  }
}
