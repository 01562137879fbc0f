/*
 * Wires store purchases once billing answers. When the store reports support, the no-ads button
 * and each NoAdsScreen's buy button start purchaseItem for the no-ads product, and each of those
 * screens shows its price. Separately, it watches every value from disableAdsRefs: the unlock-all
 * flag and, when there is a store, the no-ads purchase state. The first time any of them turns
 * true, the no-ads objects are hidden. purchaseItem can first pass through a parental gate, then
 * asks the store to buy, marks the user as paying and consumes consumables before completing.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>Store purchases: billing setup, buying an item and hiding the no-ads objects.</summary>
  public abstract class PurchasesInitPart {
    protected readonly ScreenController sc;
    protected readonly LORVARELAnalytics analytics;
    protected readonly Option<ITLPIAB> lorvarelIabOpt;
    /// <summary>Purchases ask a grown-up first where the store requires it for kids' apps.</summary>
    public static bool useParentalGate => Application.platform == RuntimePlatform.IPhonePlayer;

    readonly ImmutableArray<CarsSkinModel> cModels;
    readonly ImmutableArray<WorldModel> wModels;
    readonly ScreensBinding screens;
    readonly UIClickForwarder noAds;
    readonly IRxRef<bool> unlockedAll;
    readonly GameIAPs iaps;
    protected readonly DialogFactory dialogFactory;
    readonly ImmutableArray<ItemUnlockScreen> unlockScreens;
    readonly ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens;

    protected PurchasesInitPart(
      ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels, Future<LORVARELAds> adsF,
      ScreensBinding screens, GameIAPs iaps, Option<ITLPIAB> iabOpt, ScreensInitPart screensPart,
      UIClickForwarder noAds, IRxRef<bool> unlockedAll, ImmutableArray<ItemUnlockScreen> unlockScreens,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, LORVARELAnalytics analytics,
      DialogFactory dialogFactory, Future<Unit> noAdsDisabled
    ) {
      this.cModels = cModels;
      this.wModels = wModels;
      this.screens = screens;
      lorvarelIabOpt = iabOpt;
      // The screen controller comes from the screens part, so that part must be built before this
      // one.
      sc = screensPart.sc;
      // Back ends an open parental gate before it reaches the screens.
      sc.subscribeBackCheck(ParentalGate.handleBack);
      this.noAds = noAds;
      this.unlockedAll = unlockedAll;
      this.unlockScreens = unlockScreens;
      this.buyWholeGameScreens = buyWholeGameScreens;
      this.analytics = analytics;
      this.iaps = iaps;
      this.dialogFactory = dialogFactory;
    }

    /// <summary>
    /// iOS gets empty store settings. Every other platform is treated as Android and gets the
    /// public key from the generated build info.
    /// </summary>
    public static TLPIAB.InitData iabOptions() => new TLPIAB.InitData(
      Application.platform == RuntimePlatform.IPhonePlayer
        ? new Either<TLPIAB.InitData.IOS, TLPIAB.InitData.Android>(new TLPIAB.InitData.IOS())
        : F.right<TLPIAB.InitData.IOS, TLPIAB.InitData.Android>(
          new TLPIAB.InitData.Android(GeneratedBuildInfo.androidPublicKey)
        )
    );

    public virtual void init() {
      // Without a store nothing is subscribed, and a billing answer of none also wires nothing.
      foreach (var iab in lorvarelIabOpt)
        iab.billingSupported.onComplete(supportedOpt => {
          foreach (var supported in supportedOpt)
            onBillingSupported(supported, cModels, wModels, unlockScreens, buyWholeGameScreens, noAds, analytics);
        });

      // Once anything that removes ads is bought, the no-ads offers are hidden for good.
      var adsDisabled = false;
      foreach (var disabled in disableAdsRefs())
        disabled.subscribe(d => {
          // adsDisabled is shared by all the subscriptions, so the hiding runs once even if
          // several values turn true. A false value does nothing, and the objects stay hidden if a
          // value later turns back to false.
          if (!d || adsDisabled) return;
          adsDisabled = true;
          noAds.gameObject.SetActive(false);
          screens.worldSelect.disableNoAds();
          foreach (var screen in unlockScreens) screen.disableNoAds();
        });
    }

    protected virtual void onBillingSupported(
      ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels,
      ImmutableArray<ItemUnlockScreen> unlockScreens, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      UIClickForwarder noAds, LORVARELAnalytics analytics
    ) {
      if (Log.d.isInfo()) Log.d.info($"Billing supported, store: {iab.store}");
      // A local function, so that the main button and every no-ads screen buy in the same way.
      void buyNoAds() => purchaseItem(sc, useParentalGate, analytics, iab, iaps.noAds, screens, dialogFactory);
      noAds.onClick.subscribe(_ => buyNoAds());
      foreach (var screen in unlockScreens) {
        // Only NoAdsScreen instances are wired; other unlock screens are passed over.
        if (!(screen is NoAdsScreen)) continue;
        // The buy button shows once the store gives the price.
        screen.setItemPrice(iab.getState(iaps.noAds));
        screen.buyOneItem.onClick.subscribe(_ => buyNoAds());
      }
    }

    /// <summary>Values that turn true when ads are to be removed.</summary>
    protected virtual IEnumerable<IRxVal<bool>> disableAdsRefs() {
      yield return unlockedAll;
      // The purchase state is yielded only when a store exists.
      foreach (var iab in lorvarelIabOpt) yield return iab.getState(iaps.noAds).isPurchasedBool();
    }

    /// <summary>
    /// Completes with true when the store confirmed the purchase; consumables are consumed so
    /// they can be bought again.
    /// </summary>
    public static Future<bool> purchaseItem(
      ScreenController sc, bool useParentalGate, LORVARELAnalytics analytics, ITLPSupportedIAB iab, IAP iap,
      ScreensBinding screens, DialogFactory dialogFactory
    ) => Future.a<bool>(p => {
      void purchase() => iab.purchase(iap).onComplete(resultOpt => {
        // A none result means the purchase did not go through: the future completes false and the
        // prefs are left untouched.
        if (resultOpt.isNone) {
          p.complete(false);
          return;
        }
        // Recorded before consuming, so the user counts as paying even before the consume call
        // finishes.
        ChhotaPrefs.instance.userMadeAnIAP();
        // A consumable completes true only once the consume call finishes, whatever that call
        // returns.
        if (iap.type == IAP.Type.Consumable) resultOpt.get.consume().onComplete(_ => p.complete(true));
        else p.complete(true);
      });

      // A refused gate completes false without contacting the store.
      if (useParentalGate)
        dialogFactory.parentalGate().onComplete(ok => { if (ok) purchase(); else p.complete(false); });
      else purchase();
    });
  }
}
