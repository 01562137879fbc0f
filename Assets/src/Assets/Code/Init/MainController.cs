/*
 * Builds the game's startup as a staged coroutine. The generic init runs four reported stages in a
 * fixed order: ads, screens, purchases, then the rest. Each later part is built from the one
 * before it through factory delegates. The rest stage wires the menu background to the active
 * screen and music playback to the settings flag, then opens the start screen.
 * MainControllerDrasator first builds the shared models, views and reactive flags, and captures
 * them in the factories it passes to the generic init.
 */
using System;
using System.Collections;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.Configuration;
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Screens.Unlock;
using Assets.Code.GameType;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using static com.beltelor.LORVARELLib.Concurrent.ASync;

namespace Assets.Code.Init {
  public class MainController {}

  /// <summary>
  /// The type parameters fix which part classes the factories return, so each stage hands its
  /// concrete part to the next.
  /// </summary>
  public class MainController<AdsPart, ScreensPart, PurchasesPart> : MainController
    where AdsPart : AdsInitPart
    where ScreensPart: ScreensInitPart
    where PurchasesPart: PurchasesInitPart
  {
    /// <summary>
    /// The order is forced by the dependencies: the screens factory needs the ads part, and the
    /// purchases factory needs the screens part. Each yield return null hands control back to
    /// whoever iterates the enumerator between a stage's start report and its work.
    /// </summary>
    protected static IEnumerator init(
      StageReporting<InitStageName> stageReporting, DataForGameType gameData,
      ScreensBinding screensBinding,
      SpriteRenderer background, Ferr2DT_PathTerrain menuTerrain, AudioSource backgroundAudio,
      ModelsInitPart modelsInitPart, Fn<AdsPart> createAdsPart,
      CreateScreensPart createScreensPart, CreatePurchasesPart createPurchasesPart,
      GameObject startScreenBackground
    ) {
      // The first world model is selected initially, so wModels must not be empty.
      var selectedWorld = RxRef.a(modelsInitPart.wModels[0]);
      
      stageReporting.start(InitStageName.MainInitAds);
      yield return null;
      var ads = createAdsPart();
      ads.init();
      stageReporting.finish(InitStageName.MainInitAds);

      stageReporting.start(InitStageName.MainInitScreens);
      yield return null;
      var screensPart = createScreensPart(selectedWorld, ads);
      screensPart.init();
      stageReporting.finish(InitStageName.MainInitScreens);

      stageReporting.start(InitStageName.MainInitPurchases);
      yield return null;
      createPurchasesPart(screensPart).init();
      stageReporting.finish(InitStageName.MainInitPurchases);
      
      stageReporting.start(InitStageName.MainInitRest);
      yield return null;
      
      var backgroundInst = F.none<GameObject>();
      // On every active-screen change, any instance created for the previous screen is destroyed
      // and the sprite cleared, so at most one background shows at a time.
      screensPart.sc.active.subscribe(s => {
        foreach (var go in backgroundInst) MonoBehaviour.Destroy(go);
        backgroundInst = F.none<GameObject>();
        background.sprite = null;
        
        // Only a PlayScreen uses the selected world's background. Every other screen uses the
        // start-screen prefab. The world is read when the screen changes, so a world change alone
        // does not swap the background.
        var backgroundSrc = (s is PlayScreen ? selectedWorld.value.binding.backgroundEither.value : F.right<Sprite, GameObject>(startScreenBackground));
        backgroundSrc.voidFold(sprite => background.sprite = sprite, go => {
          var inst = GameObject.Instantiate(go);
          // With worldPositionStays false, the prefab keeps its own local transform under the
          // background's parent.
          inst.transform.SetParent(background.transform.parent, worldPositionStays: false);
          backgroundInst = F.some(inst);
        });
      });
      
      Settings.musicEnabled.subscribe(on => {
        if (on) backgroundAudio.Play();
        else backgroundAudio.Stop();
      });
      
      // This runs after both subscriptions exist, so switching to the start screen goes through
      // the background handler.
      screensPart.sc.changeScreen(screensBinding.start, null);

      stageReporting.finish(InitStageName.MainInitRest);
    }

    /// <summary>
    /// The factory receives the initialized screens part, letting the purchases part and session
    /// analytics read screen state.
    /// </summary>
    public delegate PurchasesPart CreatePurchasesPart(ScreensPart screensPart);

    public delegate ScreensPart CreateScreensPart(IRxRef<WorldModel> selectedWorld, AdsPart ads);
  }

  public class MainControllerDrasator : MainController<AdsInitPartFKRs, ScreensInitPartDrasator, PurchasesInitPartFKRs> {
    /// <summary>
    /// Everything before the return statement runs as soon as this is called, not when the returned
    /// enumerator is iterated. adBoostAvailable is false when no ads API is present. With delayed
    /// ads, it follows rewardedAdAvailable once the future yields an API. Otherwise it follows
    /// videoAvailable.
    /// </summary>
    public static IEnumerator init(
      StageReporting<InitStageName> stageReporting, DataForGameTypeDrasator gameData,
      ScreensBinding screens, Option<ITLPIAB> iab, Option<RateUs> rateUs, RectTransform additionalButtonsPanel,
      SpriteRenderer background,
      UIClickForwarder noAds, bool isLevelTestMode, OfferwallButtonPositions offerwall,
      Ferr2DT_PathTerrain menuTerrain, AudioSource backgroundAudio,
      ImmutableArray<ItemUnlockScreen> unlockScreens, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      IRxRef<bool> unlockedAll,
      ModelsInitPart modelsInitPart,
      LORVARELAnalytics analytics,
      DialogFactory dialogFactory,
      Future<Unit> noAdsDisabled,
      Future<Texture2D> mainLogoTextureReplacement,
      Option<GreedyGameLORVARELManager> greedyGameManager,
      Either<IDelayedInitSubsystem<LORVARELAds>, Option<IBeltarixApi>> adsSystem,
      IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig
    ) {
      // general init

      var adBoostAvailable = adsSystem.fold(
        delayed => RxValOps.flatMap(delayed.future.toRxVal(),
          adsOpt => adsOpt.fold(() => RxVal.cached(false), api => api.rewardedAdAvailable)),
        beltarixApiOpt => beltarixApiOpt.fold(() => RxVal.cached(false), api => api.videoAvailable)
      );

      var gameState = new FKRsStateModel(
        adBoostAvailable, modelsInitPart.boostModels.Values.ToImmutableArray()
      );

      // This is true only when an IAB is present and billingSupported has produced a value whose
      // flattened option is Some.
      var freeCoinsAvailable = iab.fold(RxVal.cached(false), a => a.billingSupported.toRxVal().map(_ => _.flatten().isSome));
      // The value is false until the promise is completed with an IRxVal<bool>. The promise is
      // handed to the screens part through the factory.
      var inBuyCoinsScreen = FutureExts.toRxVal(Future<IRxVal<bool>>.async(out var inBuyCoinsScreenPromise), false);
      var inIABError = FutureExts.toRxVal(Future<IRxVal<bool>>.async(out var inIABErrorPromise), false);
      bool calcShowFreeCoins(bool billingSupported, bool inBuyCoins) => billingSupported && !inBuyCoins;
      // The banner shows only when billing works, the buy-coins screen is not open and there is no
      // IAB error. For example, it is true, false, false → shown; opening the shop turns the
      // middle flag true → hidden.
      var showFreeCoinsBanner =
        freeCoinsAvailable.zip(inBuyCoinsScreen).map(_ => _.ua(calcShowFreeCoins))
          .zip(inIABError).map(t => t.ua((showCoins, inError) => showCoins && !inError));
      
      var notifications = LocalNotifications.createInstance();
      var fuelGameModel = new AdvancedGameModel(new AdvancedSettings(
        10, 180.seconds(), true
      ));
      // The energy view is placed in the additional buttons panel and shows the fuel model's
      // current and maximum fuel.
      var gameEnergyView = gameData.currencyModule.GameEnergyView.clone(parent: additionalButtonsPanel)
        .init(fuelGameModel.currentFuel, fuelGameModel.maxFuel);
      
      var gameCoinsView = gameData.currencyModule.gameCoinsView.clone(parent: additionalButtonsPanel).init(
        gameState.gameCoins.rx, showFreeCoinsBanner
      );
      
      // buy coins
      var buyCoinsScreen = gameData.currencyModule.shopScreen.clone().init(fuelGameModel, dialogFactory);
      // The daily rewards view is parented to the screens transform, not the buttons panel.
      var dailyRewards = gameData.currencyModule.dailyRewards.clone(parent: screens.transform);
      // Once noAdsDisabled completes, the shop hides its no-ads offer.
      noAdsDisabled.onComplete(_ => buyCoinsScreen.disableNoAds());

      var worldTitles = gameData.worlds.map(world => world.iapData.defaultLanguageListing.title);

      // boost
      var boost = modelsInitPart.boostModels[Screens.PlayUI.DrasatorPlayUI.BoostType.BOOST];
      // Boosting is offered only when the second world has at least one completed level, the boost
      // is not yet upgraded and the coins cover the next price. For example, 3 levels, level 0 and
      // 500 coins against a price of 400 gives true. The price is read only when coins change, so
      // wModels needs at least two entries.
      var canBoost =
        modelsInitPart.wModels[1].levelsCompleted.map(l => l > 0)
          .zip(
            boost.level.map(l => l <= 0),
            gameState.gameCoins.rx.map(c => c >= boost.priceForNextUpgrade())
          )
          .map(tpl => tpl._1 && tpl._2 && tpl._3);
      screens.carSelect.initBoosts(
        boostModels: modelsInitPart.boostModels,
        dialogFactory: dialogFactory,
        gameCoins: gameState.gameCoins,
        worldTitles: worldTitles,
        canBoost: canBoost
      );
      // Each factory closes over gameState, the views and promises built above, so all parts share
      // the same coin and fuel models.
      return init(
        stageReporting, gameData, screens, background, menuTerrain, backgroundAudio, modelsInitPart,
        // adsPart
        createAdsPart: () => new AdsInitPartFKRs(
          offerwall: offerwall,
          wModels: modelsInitPart.wModels, analytics: analytics, iab: iab,
          lorvarelConfig: lorvarelConfig.future,
          greedyGameManager: greedyGameManager,
          adsSystem: adsSystem
        ),
        // screensPart
        createScreensPart: (selectedWorld, ads) => new ScreensInitPartDrasator(
          gameData, modelsInitPart.wModels, screens, rateUs, additionalButtonsPanel, selectedWorld, isLevelTestMode,
          ads: ads, terrain: menuTerrain, buyWholeGameScreens: buyWholeGameScreens, analytics: analytics,
          iab: iab, dialogFactory: dialogFactory, gameCoins: gameState.gameCoins,
          gameCoinsView: gameCoinsView, buyCoinsScreen: buyCoinsScreen,
          inBuyCoinsScreenPromise: inBuyCoinsScreenPromise, gameModel: fuelGameModel,
          notifications: notifications, gameEnergyView: gameEnergyView,
          mainLogoTextureReplacement: mainLogoTextureReplacement,
          boostModels: modelsInitPart.boostModels,
          dailyRewards: dailyRewards, dailyRewardsModel: gameState.dailyRewardsModel,
          lorvarelConfig: lorvarelConfig
        ),
        // purchasesPart
        createPurchasesPart: screensPart => {
          // This event is reported inside the purchases factory, after the screens part has been
          // initialized, so highestWorldLevelUnlocked can be queried.
          analytics.report(new AE_GameStartSession(
            Application.internetReachability, screensPart.highestWorldLevelUnlocked(), 
            gameState.gameCoins.coins
          ));
          
          var sessionStart = DateTime.Now;
          var internetReachable = Application.internetReachability;
          // The callback refreshes the captured reachability value, which the end-session event
          // reports instead of querying at abandonment.
          EveryXSeconds(10, () => {
            internetReachable = Application.internetReachability;
            return true;
          });
          // The session duration is the local-clock difference from sessionStart. The active
          // screen and its ad flag are read at the moment of abandonment.
          DrasatorAnalytics.onAppAbandoned.subscribe(_ => 
            analytics.report(new AE_GameEndSession(internetReachable, gameState.gameCoins.coins,
            (DateTime.Now - sessionStart).toDuration(), screensPart.sc.active.value,
            screensPart.sc.adShownFromCurrentScreen)));
          // The ads future passed here is created unfulfilled. refillFuelIap is set through the
          // object initializer rather than the constructor.
          return new PurchasesInitPartFKRs(
            cModels: modelsInitPart.cModels, wModels: modelsInitPart.wModels,
            Future.unfulfilled<LORVARELAds>(), screens: screens, iaps: gameData.gameIAPs, iabOpt: iab,
            screenInitPartFkr: screensPart, noAds: noAds, unlockedAll: unlockedAll,
            unlockScreens: unlockScreens, buyWholeGameScreens: buyWholeGameScreens,
            analytics: analytics, dialogFactory: dialogFactory, gameCoins: gameState.gameCoins,
            gameCoinsView: gameCoinsView, gameEnergyView: gameEnergyView,
            iapCoins: gameData.currencyModule.buyCoins, shopScreen: buyCoinsScreen,
            noAdsDisabled: noAdsDisabled
          ) { refillFuelIap = gameData.refillFuel };
        },
        startScreenBackground: gameData.startScreenBackground
      );
    }
  }
}
