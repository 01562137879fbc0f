// Stand-in for OnePF OpenIAB (OnePF.OpenIABEventManager): the object that receives the store's
// answers and raises them as static events. Answers sent by OpenIAB wait for the next Update of
// a live manager, as the store's messages reach Unity a frame later; an answer sent while the
// events are raised waits for the frame after.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF {
  public class OpenIABEventManager : MonoBehaviour {
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<Purchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;
    public static event Action<string> transactionRestoredEvent;

    static readonly Queue<Action> answers = new Queue<Action>();

    internal static void sendBillingSupported() => answers.Enqueue(() => billingSupportedEvent?.Invoke());
    internal static void sendQueryInventorySucceeded(Inventory inventory) =>
      answers.Enqueue(() => queryInventorySucceededEvent?.Invoke(inventory));
    internal static void sendPurchaseSucceeded(Purchase purchase) =>
      answers.Enqueue(() => purchaseSucceededEvent?.Invoke(purchase));
    internal static void sendPurchaseFailed(int errorCode, string error) =>
      answers.Enqueue(() => purchaseFailedEvent?.Invoke(errorCode, error));
    internal static void sendQueryInventoryFailed(string error) =>
      answers.Enqueue(() => queryInventoryFailedEvent?.Invoke(error));
    internal static void sendTransactionRestored(string sku) => answers.Enqueue(() => transactionRestoredEvent?.Invoke(sku));
    internal static void sendConsumePurchaseSucceeded(Purchase purchase) =>
      answers.Enqueue(() => consumePurchaseSucceededEvent?.Invoke(purchase));

    void Awake() {
      // The store addresses its messages to this name, and the manager outlives scene changes.
      gameObject.name = GetType().ToString();
      DontDestroyOnLoad(this);
    }

    void Update() {
      for (var count = answers.Count; count > 0; count--) answers.Dequeue()();
    }
  }
}
