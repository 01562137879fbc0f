/*
 * Analytics events the game reports. Each class passes an event name and named parameters to the
 * AnalyticsEvent base in its constructor. The values come from the constructor's arguments, from
 * ChhotaPrefs counters read at that moment, or from RaceEventAnalyticsData, which bundles where a
 * race takes place. Optional values such as the car go in as options mapped to the car's title.
 * AE_FirstRaceExts adds a guard on the race count before the first-race event is reported.
 */
using Assets.Code.Endless;
using Assets.Code.Models;
using Assets.Code.Screens;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Analytics.events;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code {
  /// <summary>Where a race happens: the world, the level, the car and the coins at that moment.</summary>
  public struct RaceEventAnalyticsData {
    public readonly string world;
    public readonly LevelNumber level;
    public readonly Option<CarsSkinModel> car;
    public readonly int coins;

    public RaceEventAnalyticsData(string world, LevelNumber level, Option<CarsSkinModel> car, int coins) {
      this.world = world;
      this.level = level;
      this.car = car;
      this.coins = coins;
    }

    /// <summary>
    /// The car prints as its title, or as an empty string when there is no car.
    /// </summary>
    public override string ToString() =>
      $"[world={world}, level={level.value}, car={car.map(c => c.title).getOrElse("")}, coins={coins}]";
  }

  public class AE_AdShown : AnalyticsEvent {
    public enum ShownAdType { Video, Interstitial }
    public enum ShownAdVideoType { None, Reward }
    public enum ShownAdVideoAction { Completed, Skipped }

    /// <summary>
    /// A null screen gives a null screen parameter through the null-conditional access.
    /// </summary>
    public AE_AdShown(
      int coins, PlayerMissions.WorldLevelId highestLevel, Option<CarsSkinModel> car, Screen screen,
      bool payingUser, ShownAdType type, ShownAdVideoType videoType, ShownAdVideoAction action,
      bool errorInBetween, string adNetwork
    ) : base(
      "ad_shown", p("coins", coins), p("highest_level", highestLevel), p("car", car.map(c => c.title)),
      p("screen", screen?.analyticsScreenName), p("paying_user", payingUser), p("type", type),
      p("video_type", videoType), p("action", action), p("error_in_between", errorInBetween),
      p("ad_network", adNetwork)
    ) {}
  }

  public class AE_GameStartSession : AnalyticsEvent {
    public AE_GameStartSession(
      NetworkReachability reachability, PlayerMissions.WorldLevelId highestLevel, int coins
    ) : base(
      "game_start_session", p("internet", reachability), p("highest_level", highestLevel), p("coins", coins)
    ) {}
  }

  public class AE_GameEndSession : AnalyticsEvent {
    /// <summary>
    /// The duration is reported as its seconds, and the screen is null-safe as in AE_AdShown.
    /// </summary>
    public AE_GameEndSession(
      NetworkReachability reachability, int coins, Duration sessionDuration, Screen screen, bool adShownFromScreen
    ) : base(
      "game_end_session", p("internet", reachability), p("coins", coins),
      p("session_seconds", sessionDuration.seconds), p("screen", screen?.analyticsScreenName),
      p("ad_shown_from_screen", adShownFromScreen)
    ) {}
  }

  public class AE_DrasatorAbandonGame : AnalyticsEvent {
    /// <summary>
    /// Session time is cast to int, which drops the fraction: 12.9 seconds reports 12.
    /// </summary>
    public AE_DrasatorAbandonGame(ChhotaPrefs prefs, string screen) : base(
      "drasator_abandon_game", p("screen", screen), p("session_number", prefs.sessionNumber),
      p("session_seconds", (int) prefs.sessionTime.TotalSeconds), p("races", prefs.racesSinceInstallation)
    ) {}
  }

  public class AE_DrasatorLaunch : AnalyticsEvent {
    /// <summary>
    /// Apart from reachability, every parameter comes from ChhotaPrefs at the moment the event is
    /// built.
    /// </summary>
    public AE_DrasatorLaunch(NetworkReachability reachability, ChhotaPrefs prefs) : base(
      "drasator_launch", p("internet", reachability), p("session_number", prefs.sessionNumber),
      p("session_number_of_day", prefs.sessionNumberOfDay), p("day_since_installation", prefs.daySinceInstallation),
      p("paying_user", prefs.isPayingUser)
    ) {}
  }

  public class AE_StoreIAP : AnalyticsEvent {
    public enum IAPType { Coins }
    public enum IAPAction { BuySuccess, BuyFailed }

    public AE_StoreIAP(
      int coins, Option<CarsSkinModel> car, bool payingUser, IAPType type, IAPAction action,
      Option<int> amount, Option<string> price, PlayerMissions.WorldLevelId highestLevel
    ) : base(
      "store_iap", p("coins", coins), p("car", car.map(c => c.title)), p("paying_user", payingUser),
      p("type", type), p("action", action), p("amount", amount), p("price", price),
      p("highest_level", highestLevel)
    ) {}
  }

  public class AE_ChhotaHomeScreen : AnalyticsEvent {
    public enum Action { TapStore, TapBuyCoins }

    public AE_ChhotaHomeScreen(ChhotaPrefs prefs, Action action) : base(
      "chhota_home_screen", p("action", action), p("session_number", prefs.sessionNumber)
    ) {}
  }

  public class AE_DrasatorHomeScreen : AnalyticsEvent {
    public enum Action { Opened, AppAbandoned }

    public AE_DrasatorHomeScreen(ChhotaPrefs prefs, Action action) : base(
      "drasator_home_screen", p("action", action), p("session_number", prefs.sessionNumber),
      p("first_home", prefs.enteredIntoHomeScreenForFirstTime)
    ) {}
  }

  public class AE_ReviveByAd : AnalyticsEvent {
    /// <summary>
    /// The race and the mission each go in as a single parameter holding the whole object.
    /// </summary>
    public AE_ReviveByAd(RaceEventAnalyticsData race, MissionData mission) : base(
      "revive_by_ad", p("race", race), p("mission", mission)
    ) {}
  }

  public class AE_ReviveByCoins : AnalyticsEvent {
    public AE_ReviveByCoins(RaceEventAnalyticsData race, MissionData mission) : base(
      "revive_by_coins", p("race", race), p("mission", mission)
    ) {}
  }

  public class AE_UIButtonClick : AnalyticsEvent {
    public AE_UIButtonClick(string button) : base("ui_button_click", p("button", button)) {}
  }

  /// <summary>What the player did in the first race after installing.</summary>
  public class AE_FirstRace : AnalyticsEvent {
    public enum Action { AppAbandoned, ClearedNext, ClearedHome, ClearedRetry }

    public AE_FirstRace(Action action) : base("first_race", p("action", action)) {}
  }

  public static class AE_FirstRaceExts {
    /// <summary>With onlyFirstRace, reports only while the first race since installing is played.</summary>
    public static void report(LORVARELAnalytics analytics, AE_FirstRace.Action action, bool onlyFirstRace) {
      // A count of 0 or 1 counts as the first race and reports; 2 does not. Without onlyFirstRace,
      // every call reports.
      if (!onlyFirstRace || ChhotaPrefs.instance.racesSinceInstallation <= 1)
        analytics.report(new AE_FirstRace(action));
    }
  }

  public class AE_RaceEndTap : AnalyticsEvent {
    public enum ButtonTap { RESTART, HOME, NEXT, REWARD }

    /// <summary>
    /// The tapped button goes in together with where the race took place.
    /// </summary>
    public AE_RaceEndTap(ButtonTap tap, RaceEventAnalyticsData race) : base(
      "race_end_tap", p("tap", tap), p("race", race)
    ) {}
  }
}
