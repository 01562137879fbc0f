/*
 * Tests the in-app purchase and ad code at four levels. The billing core runs in the engine
 * against store hooks that script the inventory, purchase and restore answers. A full game session
 * makes paid purchases succeed on cue. Scripted sessions run while the store answers unpaid.
 * Single components are checked alone. Billing tests start billing afresh through start(), which
 * removes the previous event manager first. Each test uses its own preference store because
 * purchased flags persist.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Assets.Code.Configuration;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using OnePF;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
  // The billing core (TLPIABOpenIAB) in-process, against the OnePF stand-in and its test hooks.
  [Collection("engine")]
  public class MoneyBillingTests : IDisposable {
    // Purchased flags are saved data: each test keeps its own.
    readonly IDisposable prefs = new Session().usePrefs();
    public void Dispose() => prefs.Dispose();

    /// <summary>
    /// Store data with a price of 99, the given admin SKUs and no variant SKUs.
    /// </summary>
    static IAP.StoreData sd(string sku, params string[] admin) => new IAP.StoreData(sku, 99, admin, new IAP.VariantSku[0]);
    static readonly IAP coins = new ConsumableIAP(sd("coins", "coins_admin"), sd("coins"));
    static readonly IAP noAds = new NonConsumableIAP(sd("no_ads"), sd("no_ads"));
    readonly Session.Recorder rec = new Session.Recorder();

    // Billing as the game starts it; the inventory query (and its retries) is under way.
    ITLPSupportedIAB start() {
      Program.wait(0.05f);
      // Destroys the previous start's event manager; the short waits around this let the engine
      // finish the destruction before a new one is created.
      foreach (var go in EngineHost.roots.Where(g => g.name == typeof(OpenIABEventManager).ToString())) UnityEngine.Object.Destroy(go);
      Program.wait(0.02f);
      var initial = TLPIAB.create(
        rec, new TLPIAB.InitData(F.right<TLPIAB.InitData.IOS, TLPIAB.InitData.Android>(new TLPIAB.InitData.Android(F.some("key")))),
        ImmutableArray.Create(coins, noAds), Option<SweetPricingInitialized>.None, IAP.Store.GooglePlay
      );
      EngineHost.step(1 / 60f);
      // The double unwrap expects billing to be reported supported within that single frame.
      return initial.billingSupported.value.get.get;
    }

    [Fact]
    public void inventoryRetriesTheTwoRetryableErrorsFiveTimesTwoSecondsApart() {
      const string e6 = "x (response: 6:Error)", e1001 = "y (response: -1001:Remote exception during initialization)";
      // Four retryable failures, then the answer: its first price of an IAP is kept, the second dropped.
      OpenIAB.testHookInventory(new Inventory().testHookPrice("coins", "$1").testHookPrice("coins_admin", "$2"), e6, e1001, e6, e1001);
      var iab = start();
      // Four failures two seconds apart push the answer to about 8 s, so there is still no price
      // at 7.5 s and there is one at 8.5 s.
      Program.wait(7.5f);
      Assert.False(iab.getState(coins).storePrice.isCompleted);
      Program.wait(1);
      Assert.Equal("$1", iab.getState(coins).storePrice.value.get.price);
      Assert.Empty(rec.named("tlpiab_query_skus_error"));

      // Five retryable failures: given up, reported, no prices.
      OpenIAB.testHookInventory(new Inventory().testHookPrice("coins", "$1"), e6, e6, e6, e6, e6);
      iab = start();
      // The fifth retryable failure ends the retries, and one query error is reported.
      Program.wait(12);
      Assert.False(iab.getState(coins).storePrice.isCompleted);
      Assert.Single(rec.named("tlpiab_query_skus_error"));

      // Any other error is not retried.
      OpenIAB.testHookInventory(new Inventory().testHookPrice("coins", "$1"), "z (response: 3:Billing unavailable)");
      iab = start();
      Program.wait(5);
      Assert.False(iab.getState(coins).storePrice.isCompleted);
      // Clears the scripted inventory so later tests start without it.
      OpenIAB.testHookInventory(null);
    }

    [Fact]
    public void purchaseErrorsEndWithNoneButSevenLooksInTheInventory() {
      // no_ads is in the inventory, so it reads as purchased once billing has started.
      OpenIAB.testHookInventory(new Inventory().testHookPurchase("no_ads"));
      var iab = start();
      Program.wait(0.1f);
      Assert.True(iab.getState(noAds).isPurchasedBool().value);
      var errBefore = Console.Error;
      try {
        foreach (var code in new[] { -1005, -1002, -1003, 6, 42 }) {
          var log = new StringWriter();
          Console.SetError(log);
          OpenIAB.testHookNextPurchaseFails(code);
          var f = iab.purchase(coins);
          Program.wait(0.1f);
          // Each of these codes completes the purchase future with none.
          Assert.True(f.value.get.isNone, $"code {code}");
          // Only an unexpected code is logged as an error.
          Assert.Equal(code == 42, log.ToString().Contains("[Error]"));
        }
      }
      finally { Console.SetError(errBefore); }
      // One purchase event is recorded for each of the five failed attempts.
      Assert.Equal(5, rec.named("tlpiab_purchase").Count);
      // Already owned: the fetched inventory's purchase is the result; one not in it gives none.
      OpenIAB.testHookNextPurchaseFails(7);
      var owned = iab.purchase(noAds);
      OpenIAB.testHookNextPurchaseFails(7);
      var notOwned = iab.purchase(coins);
      Program.wait(0.1f);
      Assert.True(owned.value.get.isSome);
      Assert.True(notOwned.value.get.isNone);
    }

    [Fact]
    public void purchasesAndConsumesGoOneAtATimeAndRestoreMarksPurchased() {
      var iab = start();
      Program.wait(0.1f);
      OpenIAB.testHookNextPurchaseSucceeds();
      var first = iab.purchase(coins);
      // Both purchases are started before any answer arrives.
      var second = iab.purchase(coins);
      // The second waits for the first's answer, so the success hook serves only the first.
      Program.wait(0.1f);
      var result = first.value.get.get;
      Assert.True(second.value.get.isNone);
      Assert.True(iab.getState(coins).isPurchasedBool().value);
      var c1 = result.consume();
      var c2 = result.consume();
      // Consumes are served one per frame: c1 finishes on the first step, and c2 finishes on the
      // next with none.
      EngineHost.step(1 / 60f);
      Assert.True(c1.isCompleted);
      Assert.False(c2.isCompleted);
      EngineHost.step(1 / 60f);
      Assert.True(c2.value.get.isNone);

      Assert.False(iab.getState(noAds).isPurchasedBool().value);
      // Restoring no_ads marks it purchased; the extra SKU is also passed to the restore hook.
      OpenIAB.testHookRestores("no_ads", "unknown");
      iab.restorePurchases();
      Program.wait(0.1f);
      Assert.True(iab.getState(noAds).isPurchasedBool().value);
      Assert.True(SubscriptionHandler.factory.isSome);
    }
  }

  // The game's own purchase paths with a paid purchase: the start program's game, in-process, so
  // that the test itself can let the purchase succeed.
  [Collection("engine")]
  public class MoneyPaidPurchaseTests {
    [Fact]
    public void aPaidPackCreditsCoinsWithTheRewardScreenAndAPaidRefillFillsTheTank() {
      var s = new Session();
      Directory.CreateDirectory(s.prefsDir);
      // The saved fuel of 4 out of 10 leaves room for the paid refill to fill the tank.
      File.WriteAllText(Path.Combine(s.prefsDir, "PlayerPrefs.json"), "{\"fuel\":[\"int\",\"4\"]}");
      // The store answers with prices for two products; the others keep their fallback price.
      OpenIAB.testHookInventory(new Inventory().testHookPrice("coins_3", "EUR 7.49").testHookPrice("refill_fuel", "EUR 0.89"));
      var o = s.playInProcess(() => {
        // The hook is armed before each click so that only that click's purchase succeeds.
        Session.run(Session.gates);
        Session.run("show");
        OpenIAB.testHookNextPurchaseSucceeds();
        Session.run("click noAds", "wait 3", "show", "click ShopButton(Clone)");
        OpenIAB.testHookNextPurchaseSucceeds();
        Session.run("click pack3", "wait 3", "show", "click collect", "wait 3", "show", "click buyEnergy", "show");
        OpenIAB.testHookNextPurchaseSucceeds();
        Session.run("click refill", "wait 3", "show");
      });
      var shown = Session.shows(o);
      Assert.Contains("buy_coins_pack(", o);
      // The store price is reported with the pack's credited amount of 6500.
      Assert.Contains("action=BuySuccess, amount=Some(6500), price=Some(EUR 7.49)", o);
      // The adjacent price and amount lines check one pack entry. Pack1 has no store price, so it
      // shows its 99-cent fallback formatted in the current culture's currency.
      Assert.Contains($"price \"{(99 / 100.0).ToString("C")}\"\n          amount \"500\"", shown[2]);
      Assert.Contains("price \"EUR 7.49\"\n          amount \"5000\"", shown[2]);
      Assert.Contains("price \"EUR 0.89\"", shown[4]);
      // A paid no-ads purchase hides the no-ads offer.
      Assert.Contains("noAds [button]", shown[0]);
      Assert.Contains("tlpiab_purchase(sku=no_ads, success=True", o);
      Assert.DoesNotContain("noAds", shown[1]);
      Assert.Contains("coinsAcquiredAmount \"6500\"", shown[2]);
      Assert.Contains("coins \"6500\"", shown[2]);
      Assert.Contains("start [screen]", shown[3]);
      // The refill moves the tank from 4 of 10 to full.
      Assert.Contains("energy \"4/10\"", shown[4]);
      Assert.Contains("energy \"10/10\"", shown[5]);
    }
  }

  // Jobs 25-29 the way a player runs them (the stand-in store answers unpaid).
  public class MoneyJobTests {
    /// <summary>
    /// Formats cents in the current culture's currency, the same form the shop uses for fallback
    /// prices.
    /// </summary>
    static string price(int cents) => (cents / 100.0).ToString("C");

    [Fact]
    public void shopShowsFallbackPricesAndAnUnpaidPackFails() {
      // The shop opens on the coins tab. Pack2 is tried unpaid, then the energy tab is opened and
      // a full tank is refilled.
      var o = new Session().playFromStart(
        "click ShopButton(Clone)", "show", "click pack2", "wait 3", "click energyTabButton", "show", "click refill", "show"
      );
      var shown = Session.shows(o);
      Assert.Contains($"pack1 [button] \"Buy\"\n          price \"{price(99)}\"\n          amount \"500\"", shown[0]);
      Assert.Contains($"price \"{price(799)}\"\n          amount \"5000\"", shown[0]);
      Assert.DoesNotContain("energyTab\n", shown[0]);
      // The failed pack reports its amount of 1800 coins with an empty price.
      Assert.Contains("buy_failed(levels_completed=0, coins=1800)", o);
      Assert.Contains("store_iap(coins=0, car=None, paying_user=False, type=Coins, action=BuyFailed, amount=Some(1800), price=Some(), highest_level=1-1)", o);
      Assert.DoesNotContain("coinsTab\n", shown[1]);
      Assert.Contains($"refill [button] \"Buy\"\n          price \"{price(99)}\"", shown[1]);
      // A full tank is not refilled: the player is told so.
      Assert.Contains("Your energy is already full!", shown[2]);
      Assert.DoesNotContain("sku=refill_fuel", o);
    }

    [Fact]
    public void billingStartsAndUnpaidPurchasesEndOneByOne() {
      // Two taps on noAds each start their own purchase; both fail with -1005 and are counted
      // separately.
      var o = new Session().playFromStart("click noAds", "click noAds", "wait 3", "show");
      Assert.Contains("[TLPIAB] Billing is supported.", o);
      Assert.Contains("Billing supported, store: GooglePlay", o);
      Assert.Equal(2, Session.count(o, "[Analytics crunchy] tlpiab_purchase(sku=no_ads, success=False, error_no=Some(-1005)"));
      // Unpaid: the no-ads offer stays.
      Assert.Contains("noAds [button] \"No ads\"", Session.shows(o)[0]);
    }

    [Fact]
    public void rewardedVideoRevivesAndAnInterstitialFollowsTheFinish() {
      // Drives World 1 until the car flips, then revives it with a rewarded ad and finishes the
      // level.
      var o = new Session().playFromStart(Session.lines(
        Session.toWorld1, "press goButton", "wait 1s", Session.FLIP, "wait 1s", "show", "click watchAdButton", "wait 2s", "show",
        Session.FINISH, "wait 5s"
      ));
      var shown = Session.shows(o);
      Assert.Contains("watchAdButton [button]", shown[0]);
      Assert.Contains("ad shown: RewardedVideo at Revive", o);
      Assert.Contains("revive_by_ad(race=[world=World 1, level=1, car=Jeep", o);
      Assert.Contains("play [screen]", shown[1]);
      Assert.Contains("ad shown: Interstitial at Level Finished", o);
    }

    [Fact]
    public void fuelRefillsOverTimeAndBuyEnergyOpensTheEnergyTab() {
      var s = new Session();
      Directory.CreateDirectory(s.prefsDir);
      // Saved: 3 units, the last refill step 400 s ago (two 180 s steps).
      var last = Convert.ToBase64String(BitConverter.GetBytes(DateTime.UtcNow.AddSeconds(-400).ToBinary()));
      File.WriteAllText(Path.Combine(s.prefsDir, "PlayerPrefs.json"),
        "{\"fuel\":[\"int\",\"3\"],\"fuel-last-refill\":[\"string\",\"" + last + "\"]}");
      var o = s.playFromStart("show", "click buyEnergy", "show", "click refill", "wait 3", "key Escape", "click start", "show");
      var shown = Session.shows(o);
      // Two 180 s steps over the 400 s take the saved 3 units to 5.
      Assert.Contains("energy \"5/10\"", shown[0]);
      Assert.DoesNotContain("CoinsView", shown[0]);
      Assert.Contains("fuel \"5/10\"", shown[1]);
      Assert.DoesNotContain("coinsTab\n", shown[1]);
      // In the shop the coins row is followed directly by the back button, with no free-coins
      // banner between them.
      Assert.Contains("coins \"0\"\n      buyCoins [button]\n    BackButton", shown[1]);
      Assert.Contains("tlpiab_purchase(sku=refill_fuel, success=False", o);
      Assert.Contains("energy \"5/10\"", shown[2]);
      // Outside the shop the free-coins banner shows with the coins.
      Assert.Contains("buyCoins [button]\n      freeCoinsBanner", shown[2]);
    }
  }

  // Pure rules and single components of the money and ads jobs.
  [Collection("engine")]
  public class MoneyRuleTests {
    [Fact]
    public void offerwallIsHiddenOnlyWhenItsNetworkIsBannedForItsKind() {
      var a = new AdNetwork("a");
      var game = new LorvarelOfferwall(a, new Either<GameHandledOfferwallFns, SdkHandledOfferwallFns>(new GameHandledOfferwallFns()));
      var sdk = new LorvarelOfferwall(a, new Either<GameHandledOfferwallFns, SdkHandledOfferwallFns>(new SdkHandledOfferwallFns()));
      bool shows(LorvarelOfferwall ow, string network, ShowOfferwallScreenOpts.BanMode ban) =>
        new ShowOfferwallScreenOpts(new Dictionary<AdNetwork, ShowOfferwallScreenOpts.BanMode> { [new AdNetwork(network)] = ban }).shouldShowOfferwall(ow);
      // A ban for a different network never hides the offerwall.
      Assert.True(shows(game, "b", ShowOfferwallScreenOpts.BanMode.Both));
      Assert.False(shows(game, "a", ShowOfferwallScreenOpts.BanMode.GameHandled));
      // A ban for the other handling kind does not hide it; Both covers either kind.
      Assert.True(shows(sdk, "a", ShowOfferwallScreenOpts.BanMode.GameHandled));
      Assert.False(shows(sdk, "a", ShowOfferwallScreenOpts.BanMode.SDKHandled));
      Assert.False(shows(game, "a", ShowOfferwallScreenOpts.BanMode.Both));
    }

    [Fact]
    public void playUIMovesUpByTheBannerOffsetWhileABannerShows() {
      var ui = B.ui("PlayUI", null).AddComponent<Assets.Code.Screens.PlayUI.StandardPlayUI>();
      var pos = B.ui("uIPosition", ui.transform).transform;
      B.set(ui, "uIPosition", pos);
      var banner = RxRef.a(false);
      ui.init(null, banner);
      banner.value = true;
      // The bar moves up by 75 while the banner shows and returns to 0 when it hides.
      Assert.Equal(75, pos.localPosition.y);
      banner.value = false;
      Assert.Equal(0, pos.localPosition.y);
      Session.destroy(ui);
    }

    [Fact]
    public void unlockButtonsShowOnlyWithAStorePriceAndNoAdsObjectsSwap() {
      var screen = B.ui("NoAds", null).AddComponent<Assets.Code.Screens.NoAdsScreen>();
      GameObject part(string name) => B.ui(name, screen.transform);
      B.set(screen, "_buyOneItem", part("one").AddComponent<UIClickForwarder>());
      B.set(screen, "_buyAllContent", part("all").AddComponent<UIClickForwarder>());
      B.set(screen, "oneItemPrice", part("p1").AddComponent<Text>());
      B.set(screen, "allContentPrice", part("p2").AddComponent<Text>());
      GameObject enable = part("thanks"), disable = part("offer");
      enable.SetActive(false);
      B.set(screen, "noAdsObjectsToEnable", new[] { enable });
      B.set(screen, "noAdsObjectsToDisable", new[] { disable });
      // With no price set yet, no buy button is active.
      screen.init(null, null, null, null, _ => { }, null);
      Assert.False(screen.hasActiveButtons);
      var iap = new NonConsumableIAP(new IAP.StoreData("x", 199, null, null), new IAP.StoreData("x", 199, null, null));
      IAPStateOpenIAB older = new IAPStateOpenIAB(iap), newer = new IAPStateOpenIAB(iap);
      screen.setItemPrice(older);
      screen.setItemPrice(newer);
      Assert.False(screen.hasActiveButtons);
      newer.storePricePromise.complete(new StorePrice("$1.99"));
      // The newer state's price wins; the older state completing later leaves the text at $1.99.
      older.storePricePromise.complete(new StorePrice("$9.99"));
      Assert.True(screen.buyOneItem.gameObject.activeSelf);
      // Only the one-item price was set, so the all-content button stays hidden.
      Assert.False(screen.buyAllContent.gameObject.activeSelf);
      Assert.Equal("$1.99", B.get<Text>(screen, "oneItemPrice").text);
      // Turns on the objects listed for no-ads and turns off the offer objects.
      screen.disableNoAds();
      Assert.True(enable.activeSelf);
      Assert.False(disable.activeSelf);
      Session.destroy(screen);
    }
  }
}
