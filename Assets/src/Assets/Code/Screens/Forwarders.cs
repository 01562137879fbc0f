/*
 * Each forwarder names its screen and takes the matching screen from the world's binding. Its
 * initScreen links that screen's event streams to the forwarder's own subjects. Listeners
 * subscribe once to the forwarder and go on hearing whichever screen is current, and initScreen
 * returns one subscription that ends all of that screen's links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.ScreenElements;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using BoostType = Assets.Code.Screens.PlayUI.DrasatorPlayUI.BoostType;

namespace Assets.Code.Screens {
  public class CarSelectScreenForwarder : ScreenForwarder<CarSelectScreenBase> {
    readonly Subject<CarsSkinModel> _carClick = new Subject<CarsSkinModel>();
    /// <summary>Cars chosen on whichever world's car select is current.</summary>
    public IObservable<CarsSkinModel> carClick => _carClick;
    /// <summary>
    /// Empty until initBoosts stores the setup.
    /// </summary>
    Option<Action<CarSelectScreen>> boosts = F.none<Action<CarSelectScreen>>();

    protected override string screenName => "Car Select";
    protected override CarSelectScreenBase getScreen(WorldModel world) => world.binding.carSelectScreen;

    /// <summary>Kept and applied to every car select built for a world (CarSelectScreen.boostInit).</summary>
    public void initBoosts(
      Dictionary<BoostType, ChhotaBoostModel> boostModels, DialogFactory dialogFactory,
      GameCoinsModel gameCoins, string[] worldTitles, IRxVal<bool> canBoost
    ) {
      // The setup is kept for car selects built later and applied to the current one at once.
      // Screens that are not a CarSelectScreen never get it.
      boosts = F.some<Action<CarSelectScreen>>(s => s.boostInit(boostModels, dialogFactory, gameCoins, worldTitles, canBoost));
      var cs = currentScreen as CarSelectScreen;
      if (cs) boosts.get(cs);
    }

    protected override ISubscription initScreen() {
      var cs = currentScreen as CarSelectScreen;
      if (cs) foreach (var b in boosts) b(cs);
      // Car clicks from the new screen go into the forwarder's own subject.
      return currentScreen.carClick.subscribe(_carClick.push);
    }
  }

  public class LevelSelectScreenForwarder : ScreenForwarder<LevelSelectPanelBase> {
    readonly Subject<LevelId> _levelClick = new Subject<LevelId>();
    public IObservable<LevelId> levelClick => _levelClick;

    protected override string screenName => "Level Select";
    protected override LevelSelectPanelBase getScreen(WorldModel world) => world.binding.levelSelectScreen;

    readonly Subject<Unit> _puzzleClick = new Subject<Unit>();
    /// <summary>The simple panel's puzzle-level button: it leads to the puzzle, not to a level.</summary>
    public IObservable<Unit> puzzleClick => _puzzleClick;

    protected override ISubscription initScreen() {
      // LevelSelectPanelSimple brings its own init, which subscribes its buttons but the puzzle one.
      var puzzle = Subscription.empty;
      // ElementAtOrDefault gives null instead of throwing when there are fewer buttons than the
      // puzzle level's index.
      var simple = currentScreen as LevelSelectPanelSimple;
      if (simple) {
        simple.init(selectedWorld.value);
        foreach (var b in F.opt(simple.GetComponentsInChildren<LevelButton>(true).ElementAtOrDefault(Endless.EndlessLevel.PUZZLE_LEVEL.value)))
          puzzle = b.onClick.subscribe(_ => _puzzleClick.push(F.unit));
      }
      else {
        // Panels other than the simple one need their buttons subscribed here after init.
        currentScreen.init(selectedWorld.value);
        currentScreen.subscribeButtons();
      }
      var levels = currentScreen.levelButtonClick.subscribe(_levelClick.push);
      // One subscription ends both links; puzzle stays empty for panels that are not the simple
      // one.
      return new Subscription(() => { levels.unsubscribe(); puzzle.unsubscribe(); });
    }

    /// <summary>
    /// A panel that implements IScreenElement decides for itself; otherwise the base forwarder's
    /// answer is used.
    /// </summary>
    public override bool handleBack() =>
      currentScreen is IScreenElement ? ((IScreenElement) currentScreen).handleBack() : base.handleBack();
  }

  public class LevelFinishedScreenForwarder : ScreenForwarder<LevelFinishedScreenBase> {
    /// <summary>
    /// Each pushed promise is passed on unchanged, for a listener to complete.
    /// </summary>
    readonly Subject<Promise<Option<Future<bool>>>> _showIncentivized = new Subject<Promise<Option<Future<bool>>>>();
    public IObservable<Promise<Option<Future<bool>>>> showIncentivized => _showIncentivized;
    readonly Subject<Unit> _showInterstitial = new Subject<Unit>();
    public IObservable<Unit> showInterstitial => _showInterstitial;
    readonly Subject<AE_RaceEndTap.ButtonTap> _buttonTapped = new Subject<AE_RaceEndTap.ButtonTap>();
    /// <summary>Taps on the result buttons of a LevelFinishedScreenDrasator.</summary>
    public IObservable<AE_RaceEndTap.ButtonTap> buttonTapped => _buttonTapped;

    protected override string screenName => "Level Finished";
    protected override LevelFinishedScreenBase getScreen(WorldModel world) => world.binding.levelFinishedScreen;

    protected override ISubscription initScreen() {
      var s1 = currentScreen.showIncentivized.subscribe(_showIncentivized.push);
      var s2 = currentScreen.showInterstitial.subscribe(_showInterstitial.push);
      // Only LevelFinishedScreenDrasator has buttonTapped; for other screens an empty subscription
      // stands in, so the combined one always ends all three links.
      var d = currentScreen as LevelFinishedScreenDrasator;
      var s3 = d
        ? d.buttonTapped.subscribe(_buttonTapped.push) : Subscription.empty;
      return new Subscription(() => { s1.unsubscribe(); s2.unsubscribe(); s3.unsubscribe(); });
    }

    /// <summary>
    /// Passes everything to the current world's screen.
    /// </summary>
    public void refresh(
      LevelId levelId, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult,
      Option<Tpl<GameCoinsModel, Currency.GameCoinsView>> gameCoinsTpl, Option<uint> nextWorldUnlocked,
      Action<bool, bool> onExit
    ) => currentScreen.refresh(levelId, data, advancedResult, gameCoinsTpl, nextWorldUnlocked, onExit);
  }
}
