// Stand-in for OnePF OpenIAB (OnePF.OpenIAB), the in-app billing library. No store runs here:
// billing is supported, the inventory holds no purchases and no prices, every purchase fails
// unpaid (the user-cancelled answer), restore restores nothing, consume succeeds. Every answer
// arrives later through OpenIABEventManager, as the store's messages do. Only a test's own call
// to testHookNextPurchaseSucceeds lets one purchase succeed.
using System;
using System.Text.Json;
using UnityEngine;

namespace OnePF {
  public static class OpenIAB {
    // The answer Google Play gives through OpenIAB when the purchase flow ends unpaid.
    const int USER_CANCELLED = -1005;
    const string USER_CANCELLED_MESSAGE = "User canceled. (response: -1005:User cancelled)";

    static bool debugLogging;
    static string debugTag;
    static bool nextPurchaseSucceeds;
    static int? nextPurchaseError;
    static Inventory nextInventory;
    static readonly System.Collections.Generic.Queue<string> inventoryFailures = new System.Collections.Generic.Queue<string>();
    static string[] restorable = new string[0];

    public static void enableDebugLogging(bool enabled, string tag) {
      debugLogging = enabled;
      debugTag = tag;
    }

    public static void init(Options options) {
      log($"init, preferred stores: {string.Join(", ", options.prefferedStoreNames)}; billing is supported");
      OpenIABEventManager.sendBillingSupported();
    }

    public static void queryInventory(string[] skus) {
      if (inventoryFailures.Count > 0) {
        OpenIABEventManager.sendQueryInventoryFailed(inventoryFailures.Dequeue());
        return;
      }
      log($"queryInventory({string.Join(", ", skus)}): no purchases, no prices");
      OpenIABEventManager.sendQueryInventorySucceeded(nextInventory ?? new Inventory());
      nextInventory = null;
    }

    public static void purchaseProduct(string sku, string developerPayload) => purchase(sku, developerPayload);

    public static void purchaseSubscription(string sku, string developerPayload) => purchase(sku, developerPayload);

    public static void consumeProduct(Purchase purchase) {
      log($"consumeProduct({purchase.Sku}): consumed");
      OpenIABEventManager.sendConsumePurchaseSucceeded(purchase);
    }

    public static void restoreTransactions() {
      log("restoreTransactions: nothing to restore");
      foreach (var sku in restorable) OpenIABEventManager.sendTransactionRestored(sku);
      restorable = new string[0];
    }

    /// <summary>
    /// TEST HOOK, for tests only: no game code and no start program calls it. The next purchase
    /// (product or subscription) succeeds as if paid, with a purchase of the requested SKU.
    /// </summary>
    public static void testHookNextPurchaseSucceeds() => nextPurchaseSucceeds = true;

    // TEST HOOKS, for tests only like the one above: the next purchase fails with this error
    // code; the next inventory queries fail with these messages, then one answers this
    // inventory; the next restore restores these SKUs.
    public static void testHookNextPurchaseFails(int errorCode) => nextPurchaseError = errorCode;
    public static void testHookInventory(Inventory inventory, params string[] failuresFirst) {
      nextInventory = inventory;
      foreach (var f in failuresFirst) inventoryFailures.Enqueue(f);
    }
    public static void testHookRestores(params string[] skus) => restorable = skus;

    static void purchase(string sku, string developerPayload) {
      if (nextPurchaseError is int code) {
        nextPurchaseError = null;
        OpenIABEventManager.sendPurchaseFailed(code, $"test hook error (response: {code})");
      }
      else if (nextPurchaseSucceeds) {
        nextPurchaseSucceeds = false;
        var token = $"test-hook-{Guid.NewGuid():N}";
        var json = JsonSerializer.Serialize(new {
          productId = sku, purchaseState = 0, developerPayload, purchaseToken = token
        });
        log($"purchase({sku}): succeeded through the test hook");
        OpenIABEventManager.sendPurchaseSucceeded(new Purchase(sku, token, 0, json, ""));
      }
      else {
        log($"purchase({sku}): not paid");
        OpenIABEventManager.sendPurchaseFailed(USER_CANCELLED, USER_CANCELLED_MESSAGE);
      }
    }

    static void log(string msg) {
      if (debugLogging) Debug.Log($"{debugTag} {msg}");
    }
  }
}
