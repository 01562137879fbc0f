/*
 * Adds this game's behaviour on top of the shared screen setup. init hooks the achievements button
 * and sends taps on the finished screen and mission popup to analytics. Once billing support is
 * known, it also lets the shop's energy button buy a refill that fills the fuel tank on success.
 * onLevelCompleted grants the race coins, keeps the race for those tap reports, then shows the
 * mission outcome. screenChanged shows the current mission on world select, level select and a
 * fresh play screen, using previousScreen to tell a revive apart. missionForThisRace matches the
 * mission to the selected world and level.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.Endless;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.PlayUI.DrasatorPlayUI;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Screen = Assets.Code.Screens.Screen;

namespace Assets.Code.Init {
  public class ScreensInitPartDrasator : ScreensInitPartFKR {
    readonly GpsAchievements gpsAchievements = new GpsAchievements();
    readonly DataForGameTypeDrasator gameData;
    readonly AdvancedGameModel gameModel;
    /// <summary>The race the finished screen is about; the taps there may already start the next.</summary>
    RaceEventAnalyticsData finishedRace;
    readonly ImmutableArray<WorldModel> wModels;
    /// <summary>
    /// The screen shown before the one passed to screenChanged; only a ReviveScreen here changes
    /// anything.
    /// </summary>
    Screen previousScreen;

    public ScreensInitPartDrasator(
      DataForGameTypeDrasator gameData, ImmutableArray<WorldModel> wModels, ScreensBinding screens,
      Option<RateUs> rateUs, RectTransform additionalButtonsPanel, IRxRef<WorldModel> selectedWorld,
      bool isLevelTestMode, AdsInitPartFKRs ads, Ferr2DT_PathTerrain terrain,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, LORVARELAnalytics analytics,
      Option<ITLPIAB> iab, DialogFactory dialogFactory, GameCoinsModel gameCoins, GameCoinsView gameCoinsView,
      ShopScreen buyCoinsScreen, Promise<IRxVal<bool>> inBuyCoinsScreenPromise, AdvancedGameModel gameModel,
      ILocalNotifications notifications, GameEnergyView gameEnergyView,
      Future<Texture2D> mainLogoTextureReplacement,
      Dictionary<BoostType, ChhotaBoostModel> boostModels, DailyRewards dailyRewards,
      DailyRewardsModel dailyRewardsModel, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig
    ) : base(
      gameData, wModels, screens, rateUs, additionalButtonsPanel, selectedWorld, isLevelTestMode, ads,
      terrain, buyWholeGameScreens, analytics, iab, dialogFactory, gameCoins, gameCoinsView, buyCoinsScreen,
      dailyRewards, inBuyCoinsScreenPromise, mainLogoTextureReplacement, lorvarelConfig
    ) {
      this.gameData = gameData;
      this.gameModel = gameModel;
      this.wModels = wModels;
    }

    public override void init() {
      base.init();
      achievmentsButton.gameObject.uiClick().subscribe(_ => gpsAchievements.showAchievements());
      // Both tap streams are merged, and each report carries finishedRace rather than the live
      // race data.
      screens.levelFinished.buttonTapped.join(screens.missionPopup.rewardTap)
        .subscribe(tap => analytics.report(new AE_RaceEndTap(tap, finishedRace)));
      // The energy refill is bought through the store and fills the tank.
      foreach (var iab in iabOpt)
        iab.billingSupported.onComplete(supportedOpt => {
          // With no supported billing the energy button is never subscribed, and the tank is
          // filled only when the purchase reports success.
          foreach (var supported in supportedOpt)
            shopScreen.buyEnergy.subscribe(_ => PurchasesInitPart.purchaseItem(
              sc, PurchasesInitPart.useParentalGate, analytics, supported, gameData.refillFuel, screens, dialogFactory
            ).onComplete(success => { if (success) gameModel.refill(); }));
        });
    }

    /// <summary>This game's finished screen only counts the coins, so they are granted here.</summary>
    protected override void onLevelCompleted(LevelCompletedData data, Option<uint> nextWorldUnlocked) {
      // None when there is no mission or the mission is for another level; it decides both the
      // play screen flag and the popup below.
      var mission = missionForThisRace();
      screens.play.missionCompleted = data.won && mission.isSome;
      // The coins setter writes both the saved and the shown value, so the race coins are stored
      // at once.
      gameCoins.coins += data.coins;
      // Copied before the base call, so tap reports on the finished screen keep this race.
      finishedRace = raceEventAnalyticsData;
      base.onLevelCompleted(data, nextWorldUnlocked);
      foreach (var m in mission) {
        screens.missionPopup.initInfo(m.description, m.data.reward);
        // A lost race with a mission shows the failed popup and grants no reward.
        if (!data.won) screens.missionPopup.showCompleteOrFailed(false);
        else {
          ChhotaPrefs.instance.missionFunnelMissionsCompleted.value++;
          // The reward is added only in this callback, which the summary receives together with
          // the coin view's position.
          screens.missionPopup.showCompleteSummary(
            gameCoinsView.transform.position, () => gameCoins.coins += (int) m.data.reward
          );
        }
      }
    }

    protected override void screenChanged(Screen screen) {
      base.screenChanged(screen);
      var highest = highestWorldLevelUnlocked();
      if (screen is WorldSelectScreen)
        screens.worldSelect.initMission(gameData.playerMissions.currentMission(highest, wModels), highest);
      var levelSelect = screen as LevelSelectScreenForwarder;
      // Unity's object test is false when the screen is not a LevelSelectScreenForwarder; the
      // world number passed is one-based, so the second world gives 2.
      if (levelSelect)
        levelSelect.currentScreen.initMission(
          gameData.playerMissions.currentMission(highest, wModels), highest, (uint) wModels.IndexOf(selectedWorld.value) + 1
        );
      // The mission is told when a race starts, not when it goes on after a revive.
      if (screen is PlayScreen && !(previousScreen is ReviveScreen))
        foreach (var m in missionForThisRace()) {
          screens.missionPopup.initInfo(m.description, m.data.reward);
          screens.missionPopup.showMission();
        }
      // Stored last, so a change from the revive screen to the play screen skips the mission popup
      // at the next call.
      previousScreen = screen;
    }

    /// <summary>The current mission when the selected level is what it asks to complete.</summary>
    Option<MissionDataWithDesc> missionForThisRace() {
      var highest = highestWorldLevelUnlocked();
      // The world is numbered from 1: the second world has IndexOf 1 and becomes 2.
      var played = new PlayerMissions.WorldLevelId((uint) wModels.IndexOf(selectedWorld.value) + 1, selectedLevelNumber);
      return gameData.playerMissions.currentMission(highest, wModels).filter(m => m.isMissionForLevel(played, highest));
    }
  }
}
