using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Retry;
using OnePF;
using UnityEngine;
using static com.beltelor.LORVARELLib.Functional.F;
using static com.beltelor.LORVARELLib.Extensions.IEnumerableExts;
using Debug = UnityEngine.Debug;

namespace com.beltelor.LORVARELGame.tlpiab {
  // ReSharper disable FieldCanBeMadeReadOnly.Global
  // ReSharper disable MemberCanBePrivate.Global
  // ReSharper disable ConvertToConstant.Global
  // ReSharper disable UnassignedField.Global

  static class TLPIABOpenIAB {
    /// <summary>
    /// Starts OpenIAB with store options built from the init data, and exposes billingSupported,
    /// which resolves to Some(Supported) or None once OpenIAB reports whether billing works. The
    /// state storage created here is handed to Supported, so state lookups through either object
    /// read the same per-IAP states.
    /// </summary>
    public class Initial : ITLPIAB, IAPStateProvider {
      public const string TAG = "TLPIAB";

      public Future<Option<ITLPSupportedIAB>> billingSupported { get; }
      /// <summary>
      /// Per-IAP state store whose factory wraps each IAP in an IAPStateOpenIAB; it is shared with
      /// the Supported instance created later.
      /// </summary>
      readonly IAPStateStorage<IAPStateOpenIAB> states =
        new IAPStateStorage<IAPStateOpenIAB>(iap => new IAPStateOpenIAB(iap));

      public Initial(
        LORVARELAnalytics analytics, TLPIAB.InitData data, ImmutableArray<IAP> iaps,
        Option<SweetPricingInitialized> sweetPricing, IAP.Store store
      ) {
        // The promise is passed to initListeners, which completes it from whichever OpenIAB
        // billing event arrives first.
        var supported = Future.a<Option<Supported>>(p => initListeners(p, analytics, iaps, sweetPricing, store));
        // Upcasts the inner value so callers see only the ITLPSupportedIAB interface; a None
        // result stays None.
        billingSupported = supported.map(_opt => _opt.map<ITLPSupportedIAB>(iab => iab));

        // OpenIAB debug output is turned on only when the logger itself is at debug level, and is
        // prefixed with the tag.
        OpenIAB.enableDebugLogging(Log.d.isDebug(), $"[{TAG}]");

        var options = dataToOptions(data);
        options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;

        OpenIAB.init(options);
      }

      public IAPState getState(IAP iap) => states.getState(iap);

      /// <summary>
      /// Picks the store by platform. iOS always gets the App Store. Android gets Google Play when
      /// a public key is present, and Amazon otherwise.
      /// </summary>
      static Options dataToOptions(TLPIAB.InitData data) {
        return data.os.fold(
          ios => {
            var options = new Options();
            options.prefferedStoreNames = new[] {"appstore"};
            options.availableStoreNames = new[] {"appstore"};
            return options;
          }, 
          ao => {
            // The loop body returns on its first element, so it acts as a presence check. With a
            // key, Google options carrying that key are returned. With no key, the loop does
            // nothing and control falls through to the Amazon options below.
            foreach (var key in ao.publicKey) {
              var options = new Options();
              options.prefferedStoreNames = new [] {OpenIAB_Android.STORE_GOOGLE};
              options.availableStoreNames = new [] {OpenIAB_Android.STORE_GOOGLE};
              options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, key);
              return options;
            }
            var opts = new Options();
            opts.prefferedStoreNames = new [] {OpenIAB_Android.STORE_AMAZON};
            opts.availableStoreNames = new [] {OpenIAB_Android.STORE_AMAZON};
            return opts;
          }
        );
      }

      /// <summary>
      /// Each handler first removes both handlers and then completes the promise. Because of this,
      /// only the first billing event completes it, and later events find no listener.
      /// </summary>
      void initListeners(
        Promise<Option<Supported>> billingSupported,
        LORVARELAnalytics analytics, ImmutableArray<IAP> iaps,
        Option<SweetPricingInitialized> sweetPricing, IAP.Store store
      ) {
        // Declared as null first because the handlers call it and it removes the handlers. It is
        // assigned before the handlers are subscribed, so it is set by the time either one runs.
        Action unsubscribe = null;
        Action onBillingSupported = () => {
          unsubscribe();
          if (Log.d.isInfo()) Log.d.info($"[{TAG}] Billing is supported.");
          billingSupported.complete(new Supported(analytics, iaps, states, sweetPricing, store).some());
        };
        Action<string> onBillingNotSupported = error => {
          unsubscribe();
          if (Log.d.isInfo()) Log.d.info($"[{TAG}] Billing is not supported: {error}");
          billingSupported.complete(none<Supported>());
        };
        unsubscribe = () => {
          OpenIABEventManager.billingSupportedEvent -= onBillingSupported;
          OpenIABEventManager.billingNotSupportedEvent -= onBillingNotSupported;
        };
        // Handlers are attached before the event manager component is created on a new GameObject
        // just below.
        OpenIABEventManager.billingSupportedEvent += onBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent += onBillingNotSupported;

        // There should be one of these, so this should work well enough.
        new GameObject().AddComponent<OpenIABEventManager>();
      }
    }

    /// <summary>
    /// Backs billing once it is supported. The constructor starts an inventory fetch, which fills
    /// purchased flags and store prices in the shared states. Purchases and consumptions each go
    /// through a queue created with a limit of 1. OpenIAB's events are global and carry nothing
    /// tying them to a request, so each event is taken as the answer to the single request in
    /// flight.
    /// </summary>
    class Supported : ITLPSupportedIAB, IAPStateProvider {
      const string TAG = "TLPIAB";

      readonly ASyncNAtATimeQueue<IAP, Option<PurchaseResult>> purchaseProductQueue;

      /// <summary>
      /// Consumes one purchase at a time. The result is None on success and Some(error) on failure.
      /// The succeeded event's purchase is not compared with the queued one, so the limit of 1 is
      /// what pairs them.
      /// </summary>
      readonly ASyncNAtATimeQueue<Purchase, Option<ErrorMsg>> consumeQueue = 
        ASyncNAtATimeQueue.a<Purchase, Option<ErrorMsg>>((purchase, promise) => {
          // Declared before assignment because unsubscribe and the handlers reference each other.
          Action<Purchase> onSuccess = null;
          Action<string> onError = null;
          Action unsubscribe = () => {
            OpenIABEventManager.consumePurchaseSucceededEvent -= onSuccess;
            OpenIABEventManager.consumePurchaseFailedEvent -= onError;
          };
          onSuccess = _purchase => {
            unsubscribe();
            promise.tryComplete(Option<ErrorMsg>.None);
          };
          onError = error => {
            unsubscribe();
            if (Log.d.isWarn()) Log.d.warn($"Failed consumption of {purchase}: {error}");
            promise.tryComplete(some(new ErrorMsg(error)));
          };

          OpenIABEventManager.consumePurchaseSucceededEvent += onSuccess;
          OpenIABEventManager.consumePurchaseFailedEvent += onError;

          OpenIAB.consumeProduct(purchase);
        }, 1);

      public IAP.Store store { get; }
      readonly IAPStateStorage<IAPStateOpenIAB> states;
      readonly Option<SweetPricingInitialized> sweetPricingOpt;

      /// <summary>
      /// Completes once the initial inventory query succeeds. The "item already owned" purchase
      /// path reads it to find the existing purchase.
      /// </summary>
      readonly Future<Inventory> inventoryF;

      public Supported(
        LORVARELAnalytics analytics, ImmutableArray<IAP> iaps,
        IAPStateStorage<IAPStateOpenIAB> states, Option<SweetPricingInitialized> sweetPricingOpt,
        IAP.Store store
      ) {
        this.store = store;
        this.states = states;
        this.sweetPricingOpt = sweetPricingOpt;

        inventoryF = fetchInventory(
          analytics, iaps, sweetPricingOpt.map(a => a.variant), states, store
        );
        purchaseProductQueue = createPurchaseProductQueue(analytics, store);
      }

      public IAPState getState(IAP iap) => states.getState(iap);

      public void trackStoreView() => sweetPricingOpt.trackStoreView();

      /// <summary>
      /// Only a PurchaseState of 0 counts as purchased. Any other value is treated as not owned.
      /// </summary>
      static bool isPurchased(Purchase purchase) => purchase.PurchaseState == 0;

      public void restorePurchases() => OpenIAB.restoreTransactions();

      public Future<Option<PurchaseResult>> purchase(IAP iap) => purchaseProductQueue.enqueue(iap);

      /// <summary>
      /// Queries the inventory for the current session's SKUs, retrying certain failures. On
      /// success, it writes purchased states and prices into states and completes the returned
      /// future.
      /// </summary>
      static Future<Inventory> fetchInventory(
        LORVARELAnalytics analytics, ImmutableArray<IAP> iaps, Option<Variant> spVariant,
        IAPStateStorage<IAPStateOpenIAB> states, IAP.Store store
      ) {
        var f = Future.async<Inventory>(out var promise);

        Action unsubscribe = null;

        // Prepare data
        var storeSkusForEachIap = iaps.toDict(
          _ => _, a => a.allSkusForStore(store, admin: true).ToImmutableList()
        );

        // Flattened into a store-SKU-string to IAP lookup, so that events, which carry only SKU
        // strings, can be resolved to an IAP.
        var storeSkuToIap =
          storeSkusForEachIap
            .SelectMany(kv => kv.Value, (kv, sku) => F.kv(sku.sku, kv.Key))
            .toDict();

        // Only one SKU per IAP is queried: the one chosen for this session's sweet pricing
        // variant. The lookup above still covers all SKUs, so purchases made under other variants
        // map back to their IAP.
        var storeSkusThatWillBeQueried =
          storeSkusForEachIap.Select(a => a.Key.skuForSession(store, spVariant).store).ToArray();

        if (Log.d.isVerbose()) {
          Log.d.verbose($"[{TAG}] {nameof(storeSkusThatWillBeQueried)}: {storeSkusThatWillBeQueried.mkStringEnum(", ", "[", "]")}");
          Log.d.verbose($"[{TAG}] {nameof(storeSkuToIap)}: {storeSkuToIap.mkString('\n')}");
        }

        // Retry logic
        Action queryInventory = () => OpenIAB.queryInventory(storeSkusThatWillBeQueried);
        // Removes both query handlers before registering, so a later query event cannot register
        // the inventory again.
        Action<Inventory> onSuccess = inventory => {
          unsubscribe();
          if (Log.d.isVerbose()) Log.d.verbose($"[{TAG}] {nameof(inventory)}: {inventory}");
          registerInventory(inventory, storeSkuToIap, states);
          promise.complete(inventory);
        };
        // Due to Google's terrible architecture, trying to send this
        // message sometimes fails
        // http://stackoverflow.com/questions/20311678/
        //   an-error-occurred-while-executing-doinbackground-android-in-app-billing
        var retry = new Retry<string>(
          count: 5, delayS: 2, action: queryInventory,
          doAfterRetried: msg => {
            // Runs once the retries are used up (5 attempts, 2 s apart, in realtime). It removes
            // the query handlers and reports the last message to analytics.
            unsubscribe();
            analytics.report(new AE_TLPIAB_QuerySKUsError(msg));
            if (Log.d.isInfo()) Log.d.info(msg);
          },
          timeScale: TimeScale.Realtime
        );
        // Only the two response strings below are retried. Any other failure is logged and the
        // handlers are removed without a retry. failMsg is a function so the SKU list is formatted
        // only when it is used.
        Action<string> onFailure = error => {
          Fn<string> failMsg = () => 
            $"Querying for skus {storeSkusThatWillBeQueried.asDebugString()} failed with {error}";
          // Retry this stupid message
          // Google is Google.
          if (
            // window onto BFSA wasn't established
            error.Contains("(response: 6:Error)") ||
            // store is not connected emulator (?)
            error.Contains("(response: -1001:Remote exception during initialization)")
          ) {
            // Hands the failure to Retry, which either reruns queryInventory after the delay or,
            // once the count is spent, calls doAfterRetried.
            retry.failure(failMsg);
          } else {
            Log.d.error(failMsg());
            unsubscribe();
          }
        };
        // Assigned after the handlers that call it but before they are subscribed below.
        unsubscribe = () => {
          OpenIABEventManager.queryInventorySucceededEvent -= onSuccess;
          OpenIABEventManager.queryInventoryFailedEvent -= onFailure;
        };

        // Subscribe and start state tracking
        OpenIABEventManager.transactionRestoredEvent += sku => {
          const string evName = nameof(OpenIABEventManager.transactionRestoredEvent);
          // This restore handler is not removed by unsubscribe, so restores keep marking IAPs as
          // purchased even after the inventory has been fetched. SKUs missing from the lookup are
          // only warned about.
          var optIAP = storeSkuToIap.get(sku);
          if (optIAP.isSome) {
            var iap = optIAP.get;
            states.getState(iap).setPurchased();
          } else {
            if (Log.d.isWarn()) Log.d.warn($"SKU '{sku}' was restored via {evName}, " +
              $"but it could not be found in store sku -> iap map");
          }
        };
        OpenIABEventManager.queryInventorySucceededEvent += onSuccess;
        OpenIABEventManager.queryInventoryFailedEvent += onFailure;
        // Handlers are all attached before the first query is sent.
        retry.start();

        return f;
      }

      /// <summary>
      /// Purchases are recorded first, then prices. Both use the same SKU to IAP lookup.
      /// </summary>
      static void registerInventory(
        Inventory inventory, Dictionary<string, IAP> storeSkuToIAP, 
        IAPStateStorage<IAPStateOpenIAB> states
      ) {
        setPurchasedStates(inventory.GetAllPurchases(), storeSkuToIAP, states);
        setIAPPrices(inventory.GetAllAvailableSkus(), storeSkuToIAP, states);
      }

      static void setPurchasedStates(
        ICollection<Purchase> purchases, IDictionary<string, IAP> storeSkuToIAP, 
        IAPStateStorage<IAPStateOpenIAB> states
      ) {
        // Groups purchases by their resolved IAP. Every purchase whose SKU is missing from the
        // lookup falls into the single None group.
        var locations = purchases.GroupBy(a => storeSkuToIAP.get(a.Sku));
        if (Log.d.isVerbose())
          Log.d.verbose($"[{TAG}] Purchased products from initial inventory: {purchases.mkString("\n")}");
        foreach (var group in locations) {
          if (group.Key.isSome) {
            var iap = group.Key.__unsafeGetValue;
            // The first purchase in the group with state 0 supplies the details. For example,
            // purchases in states 1 then 0 give the second purchase's SKU and token. If none has
            // state 0, None is passed.
            var purchaseDetails = 
              group.Where(isPurchased).collectFirst(p => some(new IAPPurchaseDetails(p.Sku, p.Token)));
            states.getState(iap).setPurchasedWithDetails(purchaseDetails);
          }
          else {
            // Unmapped purchases are reported only when they are actually purchased. Unmapped
            // entries in other states are ignored.
            foreach (var purchase in group) {
              if (isPurchased(purchase)) {
                Log.d.error($"Store SKU '{purchase.Sku}' was previously purchased, but we can't find an IAP " +
                                $"to map it to!");
              }
            }
          }
        }
      }

      /// <summary>
      /// Each IAP's store price promise can be completed only once. If two returned SKUs map to the
      /// same IAP, the first price wins and the second logs an error.
      /// </summary>
      static void setIAPPrices(
        IEnumerable<SkuDetails> skuDetailses, Dictionary<string, IAP> storeSkuToIAP,
        IAPStateStorage<IAPStateOpenIAB> states
      ) {
        foreach (var details in skuDetailses) {
          var sku = details.Sku;

          var iapOpt = storeSkuToIAP.get(sku);
          if (iapOpt.isSome) {
            var iap = iapOpt.get;

            var state = states.getState(iap);
            var storePrice = new StorePrice(details.Price);
            if (!state.storePricePromise.tryComplete(storePrice)) {
              Log.d.error(
                $"Details for SKU '{sku}' mapped to {iap}/{storePrice}, but its store price was already " +
                $"set to {state.storePrice}!"
              );
            }
          }
          else {
            Log.d.error($"Details for sku '{sku}' were fetched, but we could not map this SKU to an IAP!");
          }
        }
      }

      /// <summary>
      /// Consumption is deferred: calling consume on the result enqueues the purchase on the
      /// one-at-a-time consume queue.
      /// </summary>
      PurchaseResult purchaseToResult(Purchase purchase) =>
        new PurchaseResultLambda(() => consumeQueue.enqueue(purchase));

      /// <summary>
      /// An instance method because the handlers read states, sweetPricingOpt and inventoryF at
      /// purchase time.
      /// </summary>
      ASyncNAtATimeQueue<IAP, Option<PurchaseResult>> createPurchaseProductQueue(
        LORVARELAnalytics analytics, IAP.Store store
      ) =>
        ASyncNAtATimeQueue.a<IAP, Option<PurchaseResult>>((iap, promise) => {
          // The SKU depends on the sweet pricing variant. Its store id is sent to OpenIAB, and its
          // sweet pricing id is used for tracking.
          var sku = iap.skuForSession(store, sweetPricingOpt.map(a => a.variant));
          Action unsubscribe = null;

          Action<Purchase> onSuccess = purchase => {
            // Details are attached only when the purchase state is 0. Otherwise the state receives
            // None.
            states.getState(iap).setPurchasedWithDetails(
              isPurchased(purchase).opt(
                new IAPPurchaseDetails(purchase.Sku, purchase.Token)
              )
            );
            sweetPricingOpt.trackPurchase(sku.sweetPricing, purchase.OriginalJson, purchase.Signature);

            unsubscribe();

            analytics.report(new AE_TLPIAB_Purchase(sku.store, Option<AE_TLPIAB_Purchase.Error>.None));

            var result = purchaseToResult(purchase);
            // On Amazon, anything other than a non-consumable is consumed right away. Elsewhere,
            // consumption is left to whoever receives the result.
            if (iap.type != IAP.Type.NonConsumable && store == IAP.Store.Amazon) {
              result.consume();
            }

            promise.complete(result.some());
          };

          // Classifies the error code. Every branch completes the promise, which releases the
          // queue for the next purchase.
          Action<int, string> onFailure = (errorNo, errorMsg) => {
            unsubscribe();

            var msg = $"Purchasing {sku} failed with {errorMsg} ({errorNo})";
            analytics.report(new AE_TLPIAB_Purchase(sku.store, some(new AE_TLPIAB_Purchase.Error(errorNo, errorMsg))));
            /*
              https://developer.android.com/reference/com/amazon/inapp/purchasing/PurchaseResponse.PurchaseRequestStatus.html
              http://answers.unity3d.com/questions/1058871/loading-product-information-from-google-play-failt.html
             */
            if (
              // Duplicated requests
              errorNo == -1005 ||
              // Service disconnected
              errorNo == -1002 ||
              // Network connection is down
              errorNo == -1003 ||
              // User canceled
              errorNo == 6
            ) {
              // These are expected outcomes, so the result is None with no error log.
              promise.complete(none<PurchaseResult>());
            }
            // Item already owned
            else if (errorNo == 7) {
              // Code 7 (already owned): if the inventory has arrived, its purchase for this SKU is
              // returned as a normal result so the caller can consume it. Before the inventory
              // arrives, value is None and the result is None.
              if (inventoryF.value.isSome) {
                var inventory = inventoryF.value.get;
                var foundPurchase = opt(inventory.GetPurchase(sku.store));
                foundPurchase.voidFold(
                  () => {
                    if (Log.d.isWarn()) Log.d.warn($"Store returned that '{sku}' is already purchased, but we couldn't find it " +
                                    "in the retrieved inventory!");
                    promise.complete(none<PurchaseResult>());
                  },
                  purchase => promise.complete(some(purchaseToResult(purchase)))
                );
              }
              else {
                if (Log.d.isInfo()) Log.d.info($"{msg} (inventory not fetched yet, returning None)");
                promise.complete(none<PurchaseResult>());
              }
            }
            else {
              // Any unlisted code is logged as an exception and yields None.
              Log.d.error(new Exception(msg));
              promise.complete(none<PurchaseResult>());
            }
          };

          unsubscribe = () => {
            OpenIABEventManager.purchaseSucceededEvent -= onSuccess;
            OpenIABEventManager.purchaseFailedEvent -= onFailure;
          };

          OpenIABEventManager.purchaseSucceededEvent += onSuccess;
          OpenIABEventManager.purchaseFailedEvent += onFailure;

          // Subscriptions and one-off products use different OpenIAB calls. Both send an empty
          // string as the second argument.
          if (iap.type == IAP.Type.Subscription)
            OpenIAB.purchaseSubscription(sku.store, "");
          else
            OpenIAB.purchaseProduct(sku.store, "");
        }, 1);
    }
  }
}
