/*
 * Builds the screen controller and the shared back and settings buttons. In init, it subscribes
 * each screen's clicks to navigation: a world click stores selectedWorld, a car click stores
 * selectedCar, and a playable level click starts that level. Events from the controller go through
 * handleScreenEvent. Each change of the active screen updates the static current screen, the
 * analytics screen name and the visibility of the buttons. Subclasses decide what follows a
 * finished level. A car must be picked before a level starts, because startLevel reads
 * selectedCar.get.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Currency;
using Assets.Code.Endless;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.PlayUI.DrasatorPlayUI;
using Assets.Code.Screens.Unlock;
using Assets.Code.Sounds;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Screen = Assets.Code.Screens.Screen;

namespace Assets.Code.Init {
  /// <summary>
  /// Turns screen events into navigation: start -> world select -> car select -> level select ->
  /// play -> level finished, and back.
  /// </summary>
  public abstract class ScreensInitPart {
    /// <summary>The active screen, none until the screens part exists.</summary>
    public static Option<Screen> currentScreenOpt { get; private set; } = F.none<Screen>();

    public readonly ScreenController sc;
    protected readonly ScreensBinding screens;
    public readonly IRxRef<WorldModel> selectedWorld;
    protected readonly AdsInitPart adsPart;
    protected readonly LORVARELAnalytics analytics;
    protected readonly Option<ITLPIAB> iabOpt;
    protected readonly DialogFactory dialogFactory;
    protected readonly RectTransform backButton;
    readonly Option<RectTransform> settingsButton;
    /// <summary>
    /// Level numbers here start at 1, while level select emits indexes from 0: a click on index 0
    /// starts LevelNumber 1.
    /// </summary>
    protected LevelNumber selectedLevelNumber = new LevelNumber(1);
    /// <summary>
    /// None until a car is clicked on car select.
    /// </summary>
    protected Option<CarsSkinModel> selectedCar = F.none<CarsSkinModel>();

    readonly DataForGameType gameData;
    readonly ImmutableArray<WorldModel> wModels;
    readonly Option<RateUs> rateUs;
    readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    readonly Future<Texture2D> mainLogoTextureReplacement;
    readonly Option<Tpl<GameCoinsModel, GameCoinsView>> gameCoinsOpt;
    Option<AudioSource> playingSound = F.none<AudioSource>();

    protected ScreensInitPart(
      DataForGameType gameData, ImmutableArray<WorldModel> wModels, ScreensBinding screens,
      Option<RateUs> rateUs, RectTransform additionalButtonsPanel, IRxRef<WorldModel> selectedWorld,
      bool isLevelTestMode, AdsInitPart adsPart, Ferr2DT_PathTerrain menuTerrain,
      ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, LORVARELAnalytics analytics,
      Option<ITLPIAB> iabOpt, DialogFactory dialogFactory, Future<Texture2D> mainLogoTextureReplacement,
      IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
      Option<Tpl<GameCoinsModel, GameCoinsView>> gameCoinsOpt, IEnumerable<Screen> additionalScreens,
      bool showBuyLevelPackOnFinish
    ) {
      this.gameData = gameData;
      this.wModels = wModels;
      this.screens = screens;
      this.rateUs = rateUs;
      this.selectedWorld = selectedWorld;
      this.adsPart = adsPart;
      this.analytics = analytics;
      this.iabOpt = iabOpt;
      this.dialogFactory = dialogFactory;
      this.mainLogoTextureReplacement = mainLogoTextureReplacement;
      this.lorvarelConfig = lorvarelConfig;
      this.gameCoinsOpt = gameCoinsOpt;

      screens.init(additionalScreens);
      sc = new ScreenController(
        screens, selectedWorld, analytics, RxRef.a(BoostType.BOOST), _ => { }, dialogFactory
      );
      // Both buttons are cloned into the additional buttons panel; the settings button only when
      // its prefab is set.
      backButton = gameData.gamePrefabs.backButton.clone(parent: additionalButtonsPanel);
      settingsButton = F.opt(gameData.gamePrefabs.settingsButton).map(b => b.clone(parent: additionalButtonsPanel));
    }

    public virtual void init() {
      // The shared back button calls sc.back, the same as a back event.
      backButton.gameObject.uiClick().subscribe(_ => sc.back());
      foreach (var b in settingsButton) b.gameObject.uiClick().subscribe(_ => sc.changeScreen(screens.settings));

      screens.start.init(
        rateUs, lorvarelConfig.future, gameData.logoUiPrefab, null, mainLogoTextureReplacement
      );
      screens.start.start.onClick.subscribe(_ => sc.changeScreen(screens.worldSelect));

      screens.worldSelect.init(wModels, dialogFactory);
      screens.worldSelect.worldClick.subscribe(world => {
        selectedWorld.value = world;
        sc.changeScreen(screens.carSelect);
      });

      screens.carSelect.carClick.subscribe(car => {
        selectedCar = F.some(car);
        sc.changeScreen(screens.levelSelect);
      });

      // A locked level's button shows its lock and starts nothing.
      screens.levelSelect.levelClick.filter(level => selectedWorld.value.canPlayLevel(level))
        .subscribe(level => startLevel(new LevelNumber(level.value + 1)));
      // The puzzle is open once a part of it was collected (the button is unlocked then).
      screens.levelSelect.puzzleClick.subscribe(_ => {
        var b = selectedWorld.value.binding;
        // The puzzle opens only when the world has a puzzle box and at least one piece is
        // collected and slotted; otherwise the click does nothing.
        if (b.puzzleBox && PuzzleSolveScreen.countCollectedAndSlotted(b.puzzleBox, b.iapData.uniqueId) > 0)
          sc.changeScreen(screens.puzzleSolveScreen);
      });
      screens.play.levelCompleted.subscribe(levelCompleted);
      screens.levelFinished.showInterstitial.subscribe(_ => showInterstitial());
      screens.settings.init(iabOpt);

      sc.eventStream.subscribe(evt => {
        // An event that no branch handles is only logged as a warning.
        if (!handleScreenEvent(evt) && Log.d.isWarn()) Log.d.warn($"Unhandled screen event: {evt}");
      });
      sc.active.subscribe(screenChanged);
    }

    /// <summary>The beltarix SDK's interstitial when there is one, else LORVARELAds'.</summary>
    void showInterstitial() {
      // A foreach over an option runs at most once. The return means LORVARELAds is skipped
      // whenever beltarix exists, and the ad-invoked flag is set before the ad is shown.
      foreach (var beltarix in adsPart.beltarixAds) {
        sc.setAdInvokedToTrue();
        beltarix.showAd().onComplete(result => reportView(AE_AdShown.ShownAdType.Interstitial, result));
        return;
      }
      // LORVARELAds yields a value only after its subsystem has started; until then no
      // interstitial is shown.
      foreach (var ads in adsPart.lorvarelAds) ads.showInterstitial(screens.levelFinished.analyticsScreenName);
    }

    void startLevel(LevelNumber level) {
      selectedLevelNumber = level;
      // A new race is recorded on every start, including restarts and next-level starts.
      ChhotaPrefs.instance.newRace();
      screens.revive.refresh();
      // The play screen is shown first: its new play UI starts coroutines in init.
      var active = sc.active.value;
      // From play, level finished or revive, the controller goes back to the play screen rather
      // than changing to it.
      if (active == screens.play || active == screens.levelFinished || active == screens.revive)
        sc.backTo(screens.play);
      else sc.changeScreen(screens.play);
      // selectedCar.get requires that a car was already picked on car select.
      screens.play.startLevel(selectedWorld.value, level, selectedCar.get);
    }

    void levelCompleted(LevelCompletedData data) {
      var index = wModels.IndexOf(selectedWorld.value);
      // The next world is announced when this win is what unlocks it.
      var nextWasLocked = wModels.get(index + 1).exists(w => !w.isUnlocked.value);
      onLevelCompleted(
        data,
        (data.won && nextWasLocked).opt(() => (uint) (index + 1))
      );
      // Level finished is shown only after the subclass has handled the result.
      sc.changeScreen(screens.levelFinished);
    }

    protected abstract void onLevelCompleted(LevelCompletedData data, Option<uint> nextWorldUnlocked);

    /// <summary>Returns whether the event was handled.</summary>
    protected virtual bool handleScreenEvent(ScreenEvent evt) {
      // Back events step back, while the start screen's back first asks before quitting.
      if (evt is ScreenEventBackClicked) sc.back();
      else if (evt is StartScreenBack)
        dialogFactory.createQuestion("Do you want to quit the game?", "Yes", "No")
          .onComplete(quit => { if (quit) Application.Quit(); });
      else if (evt is ScreenEventRestartClicked) startLevel(selectedLevelNumber);
      else if (evt is ScreenEventNextLevelClicked) {
        var next = selectedLevelNumber.next;
        // Next starts only within the world's level count and when the world allows the level. For
        // example, after level 5 of 5 it returns to level select.
        if (next.value <= levelCount(selectedWorld.value) && selectedWorld.value.canPlayLevel(next))
          startLevel(next);
        else sc.backTo(screens.levelSelect);
      }
      else if (evt is ScreenEventHomeClicked) sc.backTo(screens.start);
      else if (evt is ScreenEventWorldUnlocked) sc.backTo(screens.worldSelect);
      else return false;
      return true;
    }

    /// <summary>
    /// These screens hide the shared back button.
    /// </summary>
    protected virtual bool hideBackButton(Screen s) =>
      s is StartScreen || s is LoadingScreen || s is PlayScreen || s is ReviveScreen ||
      s is LevelFinishedScreenForwarder;

    protected virtual void screenChanged(Screen screen) {
      currentScreenOpt = F.some(screen);
      LORVARELSettings.currentScreen = screen.analyticsScreenName;
      backButton.gameObject.SetActive(!hideBackButton(screen));
      // The settings button shows only on the start screen.
      foreach (var b in settingsButton) b.gameObject.SetActive(screen is StartScreen);
    }

    /// <summary>Stops the sound this part played last and plays the given one, if set.</summary>
    protected void stopAndPlaySound(Option<SoundInfo> sound, bool loop) {
      // A destroyed source is skipped; only the last sound played through this method is stopped.
      foreach (var source in playingSound) if (source) source.Stop();
      playingSound = sound.playIfSet();
      foreach (var source in playingSound) source.loop = loop;
    }

    /// <summary>
    /// Zero when the game has no coins model.
    /// </summary>
    int coins => gameCoinsOpt.fold(0, t => t._1.coins);

    protected RaceEventAnalyticsData raceEventAnalyticsData => new RaceEventAnalyticsData(
      selectedWorld.value.name, selectedLevelNumber, selectedCar, coins
    );

    /// <summary>
    /// Video type is always None here. The action is Completed only for a Completed close reason;
    /// any other reason reports Skipped.
    /// </summary>
    protected void reportView(AE_AdShown.ShownAdType type, BeltarixApi.AdClosed result) =>
      analytics.report(new AE_AdShown(
        coins, highestWorldLevelUnlocked(), selectedCar, sc.active.value, ChhotaPrefs.instance.isPayingUser,
        type, AE_AdShown.ShownAdVideoType.None,
        result.reason == BeltarixApi.AdCloseReason.Completed
          ? AE_AdShown.ShownAdVideoAction.Completed : AE_AdShown.ShownAdVideoAction.Skipped,
        result.errorInBetween, result.adNetwork
      ));

    /// <summary>
    /// Levels played in order: in a world of endless levels (or of a single level prefab, played for
    /// every level), up to the endless one, since the puzzle level has its own way in; in another
    /// world, all of them.
    /// </summary>
    static int levelCount(WorldModel world) {
      var levels = world.binding.levels;
      // A single prefab, or an EndlessLevel under the first one, gives ENDLESS_LVL.value + 1
      // levels. Otherwise the count is the number of prefabs: 8 prefabs without an EndlessLevel
      // give 8.
      return levels.Length == 1 || levels[0].GetComponentInChildren<EndlessLevel>()
        ? EndlessLevel.ENDLESS_LVL.value + 1 : levels.Length;
    }

    /// <summary>The last unlocked world and the first level in it not completed yet.</summary>
    public PlayerMissions.WorldLevelId highestWorldLevelUnlocked() {
      var index = 0;
      // Keeps the last unlocked index even if earlier worlds are locked, and stays 0 when none is
      // unlocked.
      for (var i = 0; i < wModels.Length; i++) if (wModels[i].isUnlocked.value) index = i;
      var world = wModels[index];
      // The level is levelsCompleted capped at the last level. With 10 levels, 3 completed gives
      // LevelId 3, the fourth level, and 10 completed gives 9. The world number is the index plus
      // 1.
      return new PlayerMissions.WorldLevelId(
        (uint) index + 1, new LevelId(Mathf.Min(world.levelsCompleted.value, levelCount(world) - 1))
      );
    }
  }
}
