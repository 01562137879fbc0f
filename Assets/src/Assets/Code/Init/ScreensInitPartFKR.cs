/*
 * Specializes the shared screen setup for a game type with coins, a shop and daily rewards. The
 * constructor gives the base the coin model and view plus the shop and daily rewards screens. It
 * completes the caller's in-buy-screen promise from the active screen and adds store and
 * leaderboard buttons to the extra buttons panel. init routes rewarded-video requests from the
 * revive and level-finished screens to tryShowRewarded. handleScreenEvent lets the base try each
 * event first, and screenChanged toggles the coins view, back button and home-screen buttons for
 * each screen shown.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Lottery;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using Screen = Assets.Code.Screens.Screen;
using static com.beltelor.LORVARELLib.Functional.F;
using com.beltelor.LORVARELGame.Configuration;
using JetBrains.Annotations;
using Assets.Code.Endless;
using static Assets.Code.ChhotaPrefs;

namespace Assets.Code.Init {
  public class ScreensInitPartFKR : ScreensInitPart {
    protected readonly GameCoinsModel gameCoins;
    protected readonly GameCoinsView gameCoinsView;
    private readonly DataForGameTypeFKR gameData;
    public readonly ShopScreen shopScreen;
    protected readonly RectTransform achievmentsButton;
    private readonly RectTransform shoppingcartButton;
    // Screens that show the coins view.
    protected Predicate<Screen> showResourceSystems = s =>
      s is LotteryScreen || s is IHasBuyWithCoinsButton || s is ShopScreen ||
          s is BuyBoxScreen || s is WorldSelectScreen ||
          s is LevelSelectScreenForwarder || s is PlayScreen || s is ReviveScreen || s is CarSelectScreenForwarder ||
          s is LevelFinishedScreenForwarder || s is CarUnlockScreen;

    /// <summary>
    /// Kept only so currentMissionFor can pass the world list to the mission lookup.
    /// </summary>
    private readonly ImmutableArray<WorldModel> wModels;

    public ScreensInitPartFKR(
      DataForGameTypeFKR gameData,
      ImmutableArray<WorldModel> wModels,
      ScreensBinding screens,
      Option<RateUs> rateUs, RectTransform additionalButtonsPanel,
      IRxRef<WorldModel> selectedWorld,
      bool isLevelTestMode,
      AdsInitPart adsPart,
      Ferr2DT_PathTerrain menuTerrain,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens,
      LORVARELAnalytics analytics, Option<ITLPIAB> iabOpt, DialogFactory dialogFactory,
      GameCoinsModel gameCoins, GameCoinsView gameCoinsView, ShopScreen shopScreen, DailyRewards dailyRewards,
      Promise<IRxVal<bool>> inBuyScreenPromise,
      Future<Texture2D> mainLogoTextureReplacement, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig
    ) : base(gameData, wModels,
        screens, rateUs, additionalButtonsPanel, selectedWorld, isLevelTestMode,
        adsPart, menuTerrain, buyWholeGameScreens, analytics, iabOpt, dialogFactory, 
        mainLogoTextureReplacement, lorvarelConfig, t(gameCoins, gameCoinsView).some(),
        new Screen[] { shopScreen, dailyRewards }, showBuyLevelPackOnFinish: false
      ) {
      this.gameData = gameData;
      this.gameCoins = gameCoins;
      this.gameCoinsView = gameCoinsView;
      this.shopScreen = shopScreen;
      this.wModels = wModels;

      // The promise resolves to a reactive value that is true while the shop or any play screen is
      // active; moving from StartScreen to shopScreen flips it from false to true.
      inBuyScreenPromise.complete(
        sc.active.map(s => s == shopScreen || s is PlayScreen)
      );

      // Both buttons sit under additionalButtonsPanel, and screenChanged shows them only while
      // StartScreen is active.
      achievmentsButton = gameData.gamePrefabs.leaderBoardButton.clone(parent: additionalButtonsPanel);
      shoppingcartButton = gameData.gamePrefabs.shoppingcartButton.clone(parent: additionalButtonsPanel);

      // A store tap does not change screens directly: it pushes an open-shop event on the Coins
      // tab, which handleScreenEvent turns into shopScreen on tab 0.
      shoppingcartButton.gameObject.uiClick().subscribe(_ => {
        analytics.report(new AE_ChhotaHomeScreen(ChhotaPrefs.instance,AE_ChhotaHomeScreen.Action.TapStore));
        sc.eventStream.push(new ScreenEventOpenShop(ScreenEventOpenShop.Tab.Coins));
      });
    }

    public override void init() {
      base.init();
      // Requests from both screens are merged into one stream, each paired with its own screen's
      // analytics name, so a single subscriber answers both.
      screens.revive.showIncentivized.map(
            p => t(p, screens.revive.analyticsScreenName))
        .join(screens.levelFinished.showIncentivized.map(p => t(p, screens.levelFinished.analyticsScreenName)))
      .subscribe(t => {
        var p = t._1;
        var analyticsName = t._2;
        // The request promise receives an Option, which is none when no ad source has an entry.
        p.complete(tryShowRewarded(analyticsName));
      });

      screens.revive.init(gameCoins);
    }

    /// <summary>
    /// The first beltarix source with a video ready wins. Otherwise the first lorvarelAds source is
    /// used. None is returned only when neither has an entry.
    /// </summary>
    Option<Future<bool>> tryShowRewarded(string analyticsName) {
      // Sources without a ready video are skipped, and the method returns at the first source that
      // has one.
      foreach (var beltarix in adsPart.beltarixAds)
      {

        if (beltarix.isVideoAvailable())
        {
            sc.setAdInvokedToTrue();
            var result = beltarix.showVideo();
            // The report marks a Completed close reason as Completed and every other reason as
            // Skipped, along with coins, progress, car, active screen and paying status.
            result.onComplete(reason => analytics.report(new AE_AdShown(
                    gameCoins.coins, highestWorldLevelUnlocked(), selectedCar,
                    sc.active.value, ChhotaPrefs.instance.isPayingUser, AE_AdShown.ShownAdType.Video, AE_AdShown.ShownAdVideoType.Reward, reason.reason == BeltarixApi.AdCloseReason.Completed ? AE_AdShown.ShownAdVideoAction.Completed : AE_AdShown.ShownAdVideoAction.Skipped, reason.errorInBetween,reason.adNetwork
                )));
          // A skipped or interrupted video yields some(false), not none, so the caller can tell a
          // shown-but-unfinished video from a missing source.
          return result.map(reason => reason.reason == BeltarixApi.AdCloseReason.Completed).some();
        }
      }

      // The body returns on its first pass, so at most one lorvarelAds source is tried, and its
      // videoWatched flag becomes the result.
      foreach (var ads in adsPart.lorvarelAds) {
        return ads.showRewarded(analyticsName).map(result => result.videoWatched);
      }
      return none<Future<bool>>();
    }

    protected override bool handleScreenEvent(ScreenEvent evt) {
      // Any event the base accepts ends here with true, so the branches below never see it.
      if (base.handleScreenEvent(evt)) return true;

      if (evt is ScreenEventNeedMoreCoins) {
        // When billing support holds a value, the dialog can lead to the coin shop. Otherwise only
        // an information dialog appears.
        if (iabOpt.fold(false, a => a.billingSupported.value.flatten().isSome))
          BuyBoxScreen.notEnoughCoinsDialog(dialogFactory)
            .onComplete(result => {
              // Only a true dialog result pushes the open-shop event. Any other result leaves the
              // current screen as it is.
              if (result)
                sc.eventStream.push(new ScreenEventOpenShop(ScreenEventOpenShop.Tab.Coins));
            });
        else {
          BuyBoxScreen.notEnoughCoinsInfo(dialogFactory);
        }
        return true;
      } else if (evt is ScreenEventRevive) {
        // The game is back on the play screen and running before the revive analytics are built.
        sc.backTo(screens.play);
        screens.play.continueGame();
        // A current mission exists only when the game data is DataForGameTypeDrasator, and is none
        // otherwise.
        var missionData = MissionData.fromMissionData(
          opt(gameData as DataForGameTypeDrasator).flatMap(currentMissionFor), screens.play.missionCompleted);
        // Any revive type other than AD is reported as a coin revive.
        if (((ScreenEventRevive)evt).type == ScreenEventRevive.ReviveType.AD) {
          analytics.report(new AE_ReviveByAd(raceEventAnalyticsData, missionData));
        }
        else {
          analytics.report(new AE_ReviveByCoins(raceEventAnalyticsData, missionData));
        }
        return true;
      } else if (evt is ScreenEventCancelRevive) {
        // Back on the play screen, the game resumes and the level is ended with false, so the
        // player sees the normal level-end flow.
        sc.backTo(screens.play);
        screens.play.resume();
        screens.play.levelEnded(false);
        return true;
      } else if (evt is ScreenEventOpenReviveScreen) {
        // The interstitial starts before the revive screen, and only with a beltarix source. The
        // revive screen opens either way.
        foreach (var beltarix in adsPart.beltarixAds) {
            sc.setAdInvokedToTrue();
            // Each shown interstitial is reported through reportView when it closes, while the
            // revive screen opens at once below.
            beltarix.showAd().onComplete(result => reportView(AE_AdShown.ShownAdType.Interstitial, result));
        }
        sc.changeScreen(screens.revive);
        return true;
      }
      else if (evt is ScreenEventOpenShop) {
        var tab = ((ScreenEventOpenShop)evt).tab;
        switch (tab) {
          case ScreenEventOpenShop.Tab.Coins:
            sc.changeScreen(shopScreen);
            // Tab index 0 is the coins tab and index 1 is the energy tab (see
            // toEnergyRefillScreen). The tab is switched after the screen change.
            shopScreen.switchTabs(0);
            break;
          case ScreenEventOpenShop.Tab.Energy:
            toEnergyRefillScreen();
            break;
          default:
            // An unknown tab is logged but the event still counts as handled, so nothing else
            // processes it.
            Log.d.error($"Invalid ScreenEventOpenShop.Tab value: {tab}");
            break;
        }
        return true;
      }
      else return false;
    }

    protected void toEnergyRefillScreen() {
      sc.changeScreen(shopScreen);
      shopScreen.switchTabs(1);
    }

    /// <summary>
    /// LotteryScreen hides the back button on top of whatever the base hides.
    /// </summary>
    protected override bool hideBackButton(Screen s) => 
      base.hideBackButton(s) || s is LotteryScreen;

    protected override void screenChanged(Screen screen) {
      base.screenChanged(screen);
      // The mission popup survives only on the level-finished screen and is hidden on every other
      // screen change.
      if (!(screen is LevelFinishedScreenForwarder)) screens.missionPopup.hide();
      if (screen is StartScreen)
        stopAndPlaySound(gameData.startScreenSound, false);
      if (screen is CarSelectScreenForwarder)
        stopAndPlaySound(gameData.carScreenSound, false);
      // Visibility follows showResourceSystems, so adding a screen type there makes the coins view
      // appear on it.
      gameCoinsView.gameObject.SetActive(showResourceSystems(screen));
      backButton.gameObject.SetActive(!hideBackButton(screen));
      shoppingcartButton.gameObject.SetActive(screen is StartScreen);
      achievmentsButton.gameObject.SetActive(screen is StartScreen);
    }

    protected override void onLevelCompleted(LevelCompletedData data, Option<uint> nextWorldUnlocked) {
      // Progress is stored on the selected world first, then the level-finished screen is
      // refreshed with no advanced result and a callback that does nothing.
      selectedWorld.value.levelCompleted(selectedLevelNumber, data);
      screens.levelFinished.refresh((LevelId) selectedLevelNumber, data, none<AdvancedLevelResult>(),
        t(gameCoins, gameCoinsView).some(), nextWorldUnlocked, (b, b1) => { }
      );
    }

    /// <summary>
    /// The mission is chosen from the highest unlocked level across all world models.
    /// </summary>
    Option<MissionDataWithDesc> currentMissionFor(DataForGameTypeDrasator data) =>
      data.playerMissions.currentMission(highestWorldLevelUnlocked(), wModels);
  }
}
