/*
 * Plays the menus as scripted sessions and checks them by the text that each "show" prints. The
 * helpers build level-winning scripts and cut that text into parts. winLevels earns coins first,
 * coins reads the balance, and under isolates one object's subtree. MenuLevelPagesTests and
 * MenuCarSelectTests run in the engine collection and reach into live components.
 * MenuCarSelectTests builds a fresh scene and preference store per test and tears both down in
 * Dispose, so saved progress never leaks between its tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Code;
using Assets.Code.Bindings;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.PlayUI.DrasatorPlayUI;
using Assets.Code.Screens.ScreenElements;
using com.beltelor.LORVARELLib.Reactive;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Session;
using State = Assets.Code.Bindings.BlockBarElementWithGradientAndState.State;

namespace Tests {
  // World select, world buying, car select, boosts, the advanced car select and level select,
  // played from the start program.
  public class MenuTests {
    // World 1's levels won in a row from the start screen, taking the mission rewards; ends home.
    static string[] winLevels(int n) {
      // The script starts with the route into World 1, and each loop pass appends one won level.
      // For n = 3 the passes end with "click next", "click next", "click homeOnWin", so only the
      // last win returns home.
      var lines = new List<string>(toWorld1);
      for (var i = 1; i <= n; i++) {
        lines.AddRange(new[] { COIN, FINISH, "wait 3s", "click rewardButton", "wait 3s" });
        lines.Add(i < n ? "click next" : "click homeOnWin");
      }
      return lines.ToArray();
    }

    /// <summary>
    /// Reads the first coins "N" value in a show block; with no such line the parse throws rather
    /// than returning a default.
    /// </summary>
    static int coins(string shown) => int.Parse(Regex.Match(shown, "coins \"(\\d+)\"").Groups[1].Value);
    // What show printed under the object, up to the next line at its indent.
    internal static string under(string shown, string name) {
      // The name must be followed by a space or the line end, so "Level1" does not match
      // "Level10", and group 1 captures its indent.
      var m = Regex.Match(shown, "^( *)" + Regex.Escape(name) + "(?: .*)?$", RegexOptions.Multiline);
      Assert.True(m.Success, name);
      var rest = shown.Substring(m.Index + m.Length);
      // The subtree ends at the first later line indented no deeper than the match. For a name at
      // 6 spaces, the cut falls at the next line with 0 to 6 spaces before text; if no such line
      // exists, the rest of the block is returned.
      var end = Regex.Match(rest, "^ {0," + m.Groups[1].Length + "}\\S", RegexOptions.Multiline);
      return end.Success ? rest.Substring(0, end.Index) : rest;
    }

    [Fact]
    public void worldSelectShowsEachWorldAndExplainsALockedOne() {
      // The show indices follow the script: 0 after start, 1 after tapping the locked second
      // world, and 2 after dismissing with Button1 and opening World 1.
      var output = new Session().playFromStart(
        "click start", "show", "click next", "click previous", "click WorldButton(Clone)#2/button", "show",
        "click Button1", "click WorldButton(Clone)/button", "show"
      );
      var shown = Session.shows(output);
      Assert.Contains("title \"World 1\"", under(shown[0], "WorldButton(Clone)"));
      Assert.DoesNotContain("locked", under(shown[0], "WorldButton(Clone)"));
      Assert.Contains("missionLabel", under(shown[0], "WorldButton(Clone)"));
      Assert.Contains("title \"World 2\"", under(shown[0], "WorldButton(Clone)#2"));
      Assert.Contains("locked", under(shown[0], "WorldButton(Clone)#2"));
      // Without the coins to buy it, the locked world says how to open it.
      Assert.Contains("Text \"To unlock this world finish World 1\"", shown[1]);
      Assert.Contains("worldSelect [screen]", shown[1]);
      // Opening World 1 leads to its car select, whose first car is open.
      Assert.Contains("carNameUnlocked \"Jeep\"", shown[2]);
    }

    [Fact]
    public void aWorldBoughtWithCoinsIsUnlockedAndOpensItsCarSelect() {
      var s = new Session();
      // Three wins come first, so the balance can cover the 100-coin price. Button2 cancels the
      // first confirmation and Button1 accepts the second.
      var output = s.playFromStart(lines(winLevels(3), new[] {
        "click start", "show", "click WorldButton(Clone)#2/button", "show", "click Button2",
        "click WorldButton(Clone)#2/button", "click Button1", "show", "key Escape", "show"
      }));
      var shown = Session.shows(output);
      var before = coins(shown[0]);
      Assert.True(before >= 100);
      Assert.Contains("Text \"Are you sure you want to spend 100 coins to buy this world?\"", shown[1]);
      // Both the cancelled and the confirmed events are expected in shown[1], so that entry takes
      // in what is logged after the second show up to the third.
      Assert.Contains("world_unlock_confirmation(world=World 2, method=Coins, confirmed=False, price=100)", shown[1]);
      Assert.Contains("world_unlock_confirmation(world=World 2, method=Coins, confirmed=True, price=100)", shown[1]);
      Assert.Contains("carSelect [screen]", shown[2]);
      Assert.Contains("carName \"Buggy\"", shown[2]);
      Assert.Equal(before - 100, coins(shown[2]));
      Assert.DoesNotContain("locked", under(shown[3], "WorldButton(Clone)#2"));
      // Bought for good: the next launch finds it open.
      var next = Session.shows(s.play("wait 6s", "click start", "show"))[0];
      Assert.DoesNotContain("locked", under(next, "WorldButton(Clone)#2"));
      Assert.Equal(before - 100, coins(next));
    }

    [Fact]
    public void carSelectPagesTheCarsAndSendsABuyerShortOfCoinsToTheShop() {
      // World 1's second car is locked. Buying it with no coins goes from the price dialog to the
      // "not enough coins" dialog and then to the shop.
      var output = new Session().playFromStart(
        "click start", "click WorldButton(Clone)/button", "click nextButton", "show", "click playButton", "show",
        "click Button1", "show", "click Button1", "show"
      );
      var shown = Session.shows(output);
      Assert.Contains("carNameLocked \"Truck\"", shown[0]);
      Assert.Contains("price \"150\"", shown[0]);
      Assert.Contains("Text \"Do you want to buy this car for 150?\"", shown[1]);
      Assert.Contains("Text \"You don't have enough coins. Do you want to get more?\"", shown[2]);
      Assert.Contains("ShopScreen(Clone) [screen]", shown[3]);
    }

    [Fact]
    public void aCarBoughtWithCoinsIsPlayedAndRememberedForItsWorld() {
      var s = new Session();
      // Four wins are meant to leave at least the Truck's 150 coins.
      var output = s.playFromStart(lines(winLevels(4), new[] {
        "click start", "click WorldButton(Clone)/button", "click nextButton", "show", "click playButton", "click Button1",
        "show", "click playButton"
      }));
      var shown = Session.shows(output);
      var before = coins(shown[0]);
      Assert.True(before >= 150);
      Assert.Contains("carNameUnlocked \"Truck\"", shown[1]);
      Assert.Contains("playCarButtonView", shown[1]);
      Assert.Equal(before - 150, coins(shown[1]));
      // The last segment after a show starts with the second playButton, which now plays the
      // bought car and reaches level select.
      Assert.Contains("screen_view(screen=Level Select)", output.Split("> show").Last());
      var next = Session.shows(s.play("wait 6s", "click start", "click WorldButton(Clone)/button", "show"))[0];
      Assert.Contains("carNameUnlocked \"Truck\"", next);
    }

    [Fact]
    public void aBoostIsUpgradedForCoinsOnCarSelect() {
      var output = new Session().playFromStart(lines(winLevels(3), new[] {
        "click start", "click WorldButton(Clone)/button", "show", "click boostBindingPrefab(Clone)", "show"
      }));
      var shown = Session.shows(output);
      var before = coins(shown[0]);
      // A boost level 0 upgrade costs 50 and the next one 75, matching the 50 + 25 × level rule
      // checked in boostBarFillsTwiceUpToLevelThirty.
      Assert.Contains("priceText \"50\"", shown[0]);
      Assert.Contains("plusIconActive", shown[0]);
      Assert.Contains("priceText \"75\"", shown[1]);
      Assert.Equal(before - 50, coins(shown[1]));
    }

    [Fact]
    public void advancedCarSelectScalesStatsAndLocksCarsBehindStars() {
      // The three wins pay for World 2 (Button1 confirms). Its advanced select opens on the Buggy
      // and then pages to the star-locked Rocket.
      var output = new Session().playFromStart(lines(winLevels(3), new[] {
        "click start", "click WorldButton(Clone)#2/button", "click Button1", "show", "click nextButton", "show",
        "click centerButton", "click prevButton", "click playButton"
      }));
      var shown = Session.shows(output);
      Assert.Contains("stat1 =0.10", shown[0]);
      Assert.DoesNotContain("requiredStars", shown[0]);
      Assert.Contains("stat1 =1.00", shown[1]);
      Assert.Contains("stat2 =1.00", shown[1]);
      Assert.Contains("requiredStars \"0/6\"", shown[1]);
      Assert.Contains("locked", shown[1]);
      // The Rocket is not chosen; the Buggy is.
      var after = output.Split("> show").Last();
      // Exactly one Level Select view follows: centerButton on the locked Rocket opens nothing,
      // and only the playButton after going back to the Buggy does.
      Assert.Single(Regex.Matches(after, "crunchy\\] screen_view\\(screen=Level Select\\)"));
      Assert.True(after.IndexOf("> click playButton") < after.IndexOf("screen_view(screen=Level Select)"));
    }

    [Fact]
    public void levelSelectLocksTheLevelsNotReachedAndMarksTheMissionLevel() {
      // Level3 is tapped while locked; then Level1 is won and the level select is reopened for a
      // second look.
      var output = new Session().playFromStart(
        "click start", "click WorldButton(Clone)/button", "click playButton", "show", "click Level3",
        "click Level1", FINISH, "wait 3s", "click homeOnWin", "click start", "click WorldButton(Clone)/button",
        "click playButton", "show"
      );
      var shown = Session.shows(output);
      Assert.DoesNotContain("lockImage", under(shown[0], "Level1"));
      Assert.Contains("missionLabel", under(shown[0], "Level1"));
      Assert.Contains("lockImage", under(shown[0], "Level2"));
      Assert.DoesNotContain("missionLabel", under(shown[0], "Level2"));
      // The locked level starts nothing.
      Assert.DoesNotContain("screen_view(screen=Play)", output.Split("> click Level3")[1].Split("> click Level1")[0]);
      // After winning Level1, the unlock and the mission label both move one level on.
      Assert.DoesNotContain("lockImage", under(shown[1], "Level2"));
      Assert.Contains("lockImage", under(shown[1], "Level3"));
      Assert.Contains("missionLabel", under(shown[1], "Level3"));
      Assert.DoesNotContain("missionLabel", under(shown[1], "Level1"));
    }
  }

  // World 1's grid level select, four levels to a page, played in-process to see its carousel.
  [Collection("engine")]
  public class MenuLevelPagesTests {
    [Fact]
    public void gridLevelSelectPagesItsLevelsAndFollowsWithThePagination() {
      LevelSelectPanelGrid panel = null;
      // Each entry records the carousel page, the pagination's active count and the first page's x
      // position.
      var pages = new List<(int page, int pagination, float firstPageX)>();
      void seen() {
        var carousel = panel.get<com.beltelor.LORVARELLib.Components.ui.Carousel>("carousel");
        pages.Add((carousel.page.value, panel.get<Assets.modules.legacy_block_bar.BlockBar>("pagination").activeActions,
          carousel.elements[0].gameObject.transform.localPosition.x));
      }
      var output = new Session().playInProcess(() => {
        // Run through the gates into World 1's grid level select.
        run(lines(gates, "click start", "click WorldButton(Clone)/button", "click playButton", "show"));
        panel = UnityEngine.Object.FindObjectOfType<LevelSelectPanelGrid>();
        seen();
        run("click nextPage", "wait 1s", "click Level6", "show");
        seen();
        run("click prevPage", "wait 1s");
        seen();
        // Tapping the pagination's second element is expected to move the carousel like nextPage
        // did.
        run("click elementPrefab(Clone)#2", "wait 1s");
        seen();
      });
      var shown = shows(output);
      var page1 = MenuTests.under(shown[0], "Page(Clone)");
      // The matches are single-digit names, so seven levels split into a page of four and a page
      // of three.
      Assert.Equal(new[] { "Level1", "Level2", "Level3", "Level4" }, Regex.Matches(page1, "Level\\d").Select(m => m.Value));
      Assert.DoesNotContain("lockImage", MenuTests.under(page1, "Level1"));
      var page2 = MenuTests.under(shown[1], "Page(Clone)#2");
      Assert.Equal(new[] { "Level5", "Level6", "Level7" }, Regex.Matches(page2, "Level\\d").Select(m => m.Value));
      Assert.Equal(3, count(page2, "lockImage"));
      // Next, previous and the pagination's second page move the carousel; the pagination follows.
      Assert.Equal(new[] { (0, 1, 0f), (1, 2, -300f), (0, 1, 0f), (1, 2, -300f) }, pages);
      // The locked level on page 2 starts nothing.
      Assert.DoesNotContain("screen_view(screen=Play)", output);
    }
  }

  [Collection("engine")]
  public class MenuCarSelectTests : IDisposable {
    /// <summary>
    /// Each test gets its own preference store; it is released in Dispose after the scene objects
    /// are destroyed.
    /// </summary>
    readonly IDisposable prefs = new Session().usePrefs();
    readonly List<ScreenEvent> events = new List<ScreenEvent>();
    readonly Main main;
    readonly DialogFactory dialogs;
    readonly System.Collections.Immutable.ImmutableArray<WorldModel> worlds;
    readonly Dictionary<BoostType, ChhotaBoostModel> boosts;
    readonly GameCoinsModel coins;

    public MenuCarSelectTests() {
      main = MainScene.build();
      dialogs = new DialogFactory(main.canvasForeground, main.gameData.gamePrefabs.dialogPrefab);
      // The car skins are built first because the worlds are created from them.
      worlds = WorldModel.createAll(main.gameData, CarsSkinModel.createAll(main.gameData));
      boosts = ChhotaBoostModel.createAll(worlds);
      // The coin model starts empty, which is what the short-of-coins part of the boost test
      // depends on.
      coins = new GameCoinsModel(RxVal.cached(false));
    }

    public void Dispose() {
      destroy(main, main.screens.transform.parent);
      prefs.Dispose();
    }

    T screen<T>(int world) where T : CarSelectScreenBase {
      // Instantiates the world's car select prefab as type T; a T that does not match the prefab's
      // component fails the cast.
      var s = (T) UnityEngine.Object.Instantiate(main.gameData.worlds[world].carSelectScreen);
      // Passing false keeps local layout, so the screen sits under the screens root as the prefab
      // laid it out.
      s.transform.SetParent(main.screens.transform, false);
      var stream = new Subject<ScreenEvent>();
      // Every event the screen sends lands in the events list for the asserts.
      stream.subscribe(events.Add);
      s.init(worlds[world], stream, new Recorder(), RxRef.a(BoostType.BOOST), dialogs);
      return s;
    }

    static State[] states(BoostBinding b) {
      var list = new List<State>();
      // Reads each cell's private _state in element order.
      b.levels.withEachElement(e => list.Add(e.get<State>("_state")));
      return list.ToArray();
    }

    [Fact]
    public void carSelectArrowsDimAtTheEnds() {
      var s = screen<CarSelectScreen>(0);
      // Alpha 0.3 marks a dimmed arrow. One next click moves from the first car to the last, so
      // World 1 has two cars here.
      float alpha(string f) => s.get<Image>(f).color.a;
      Assert.Equal(0.3f, alpha("prevButtonSprite"), 3);
      Assert.Equal(1f, alpha("nextButtonSprite"), 3);
      EngineHost.click(s.get<Component>("nextButton").gameObject);
      Assert.Equal(1f, alpha("prevButtonSprite"), 3);
      Assert.Equal(0.3f, alpha("nextButtonSprite"), 3);
    }

    [Fact]
    public void boostBarFillsTwiceUpToLevelThirty() {
      // A second boost entry shows the world to complete for it.
      var icons = main.gameData.worlds[0].carSelectScreen.get<List<BoostIconBinding>>("boostList");
      // The icon list is changed on the prefab before instantiation, so the new screen gets two
      // boost bars.
      icons.Add(icons[0]);
      var s = screen<CarSelectScreen>(0);
      var force = RxRef.a(false);
      s.boostInit(boosts, dialogs, coins, new[] { "World 1", "World 2" }, force);
      var bars = s.GetComponentsInChildren<BoostBinding>();
      Assert.Equal("Complete world World 1", bars[1].lockedText.text);
      var bar = bars[0];
      // Fifteen cells cover thirty levels, since each cell fills twice.
      Assert.Equal(15, states(bar).Length);
      Assert.All(states(bar), st => Assert.Equal(State.Unfilled, st));
      // Short of coins: the inactive plus shows and a tap asks for more coins.
      Assert.True(bar.plusIconInactive.gameObject.activeSelf);
      EngineHost.click(bar.gameObject);
      Assert.Contains(ScreenEventNeedMoreCoins.instance, events);
      Assert.Equal(0, boosts[BoostType.BOOST].level.value);

      coins.coins = 20000;
      Assert.True(bar.plusIconActive.gameObject.activeSelf);
      for (var i = 0; i < 20; i++) EngineHost.click(bar.gameObject);
      // Upgrade l costs 50 + 25 × l, so levels 0 to 19 cost 1000 + 4750 = 5750 and leave 14250.
      // The next price is 50 + 25 × 20 = 550.
      Assert.Equal(20000 - Enumerable.Range(0, 20).Sum(l => 50 + 25 * l), coins.coins);
      Assert.Equal("550", bar.priceText.text);
      var at20 = states(bar);
      // At level 20 the first 5 cells are on their second fill and the other 10 on their first.
      Assert.All(at20.Take(5), st => Assert.Equal(State.FilledSecondTime, st));
      Assert.All(at20.Skip(5), st => Assert.Equal(State.Filled, st));
      for (var i = 0; i < 15; i++) EngineHost.click(bar.gameObject);
      // Fifteen more clicks reach level 30, the cap. With every cell filled twice, the plus icon
      // and price are hidden.
      Assert.Equal(30, boosts[BoostType.BOOST].level.value);
      Assert.All(states(bar), st => Assert.Equal(State.FilledSecondTime, st));
      Assert.False(bar.plusIconActive.gameObject.activeSelf);
      Assert.False(bar.priceTextContainer.gameObject.activeSelf);
      Assert.False(bar.priceText.gameObject.activeInHierarchy);

      // The forced upgrade: the hand points at the boost and the rest of the screen is blocked.
      var hand = s.get<Component>("forcingHand");
      Assert.False(hand.gameObject.activeSelf);
      force.value = true;
      Assert.True(hand.gameObject.activeSelf);
      // The hand is reparented to the second bar's hand position.
      Assert.Same(bars[1].handPosition, hand.transform.parent);
      Assert.True(s.get<GameObject>("raycastBlock").activeSelf);
    }

    [Fact]
    public void advancedCarSelectOpensACarOnceItsStarsAreWon() {
      // Two levels won with three stars each open the Rocket.
      worlds[1].levelCompleted(new LevelNumber(1), new LevelCompletedData(true, 0, 3));
      // Three stars on each of two levels make the 6 stars that the Rocket shows as required in
      // the scripted test.
      worlds[1].levelCompleted(new LevelNumber(2), new LevelCompletedData(true, 0, 3));
      var s = screen<CarSelectScreenAdvanced>(1);
      var chosen = new List<CarsSkinModel>();
      s.carClick.subscribe(chosen.Add);
      EngineHost.click(s.get<Component>("nextButton").gameObject);
      EngineHost.click(s.get<Component>("centerButton").gameObject);
      Assert.Equal("Rocket", Assert.Single(chosen).title);
    }
  }
}
