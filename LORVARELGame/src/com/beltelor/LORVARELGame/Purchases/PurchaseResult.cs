using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Purchases {
  /// <summary>
  /// A purchase the store confirmed. consume uses it up, so a consumable can be bought again;
  /// the future gives the error when consuming failed.
  /// </summary>
  public interface PurchaseResult {
    Future<Option<ErrorMsg>> consume();
  }

  public class PurchaseResultLambda : PurchaseResult {
    readonly Fn<Future<Option<ErrorMsg>>> _consume;

    public PurchaseResultLambda(Fn<Future<Option<ErrorMsg>>> consume) { _consume = consume; }

    public Future<Option<ErrorMsg>> consume() => _consume();
  }

  public struct ErrorMsg : IEquatable<ErrorMsg> {
    public readonly string message;

    public ErrorMsg(string message) { this.message = message; }

    public bool Equals(ErrorMsg other) => string.Equals(message, other.message);
    public override bool Equals(object obj) => obj is ErrorMsg && Equals((ErrorMsg) obj);
    public override int GetHashCode() => message != null ? message.GetHashCode() : 0;
    public override string ToString() => $"{nameof(ErrorMsg)}({message})";
  }

  /// <summary>The price as the store shows it, already formatted in the player's currency.</summary>
  public struct StorePrice {
    public readonly string price;

    public StorePrice(string price) { this.price = price; }

    public override string ToString() => $"{nameof(StorePrice)}({price})";
  }

  public struct IAPPurchaseDetails {
    public readonly string sku, token;

    public IAPPurchaseDetails(string sku, string token) {
      this.sku = sku;
      this.token = token;
    }

    public override string ToString() => $"{nameof(IAPPurchaseDetails)}[{nameof(sku)}: {sku}, {nameof(token)}: {token}]";
  }
}
