/*
 * Analytics events of the game. Each constructor passes a fixed event name and its parameters to
 * AnalyticsEvent, which keeps them in the order given here. Option and enum values are passed as
 * objects, so a missing value stays None rather than being dropped. Loader stage durations are
 * reported in whole milliseconds.
 */
using System;
using com.beltelor.LORVARELGame.Analytics.events;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>How long a loading stage took, and how long loading took up to its end.</summary>
  public class AE_Loader_StageTiming : AnalyticsEvent {
    public AE_Loader_StageTiming(string stage, Duration stageDuration, Duration total) : base(
      "loader_stage_timing",
      p("stage", stage), p("stage_ms", stageDuration.millis), p("total_ms", total.millis)
    ) {}
  }

  /// <summary>Whole days since the first start, and since the start before this one.</summary>
  public class AE_Retention : AnalyticsEvent {
    /// <summary>
    /// Days is the whole-day part of the span, truncated: a first start 36 hours ago gives 1. Both
    /// spans use local time, and a missing last start stays None.
    /// </summary>
    public AE_Retention(DateTime firstBootUpTime, Option<DateTime> lastBootUpTime) : base(
      "retention",
      p("days_since_first_bootup", (DateTime.Now - firstBootUpTime).Days),
      p("days_since_last_bootup", lastBootUpTime.map(t => (DateTime.Now - t).Days))
    ) {}
  }

  public class AE_Bootup : AnalyticsEvent {
    public AE_Bootup(
      Option<LastSessionData> lastSession, Option<Age> age, Option<Gender> gender
    ) : base(
      "bootup",
      p("first_session", lastSession.isNone), p("last_session", lastSession),
      p("age", age), p("gender", gender)
    ) {}
  }

  public class AE_ScreenView : AnalyticsEvent {
    public AE_ScreenView(string screen) : base("screen_view", p("screen", screen)) {}
  }

  public class AE_LinkClicked : AnalyticsEvent {
    public AE_LinkClicked(string url) : base("link_clicked", p("url", url)) {}
  }

  public class AE_VootTV : AnalyticsEvent {
    /// <summary>
    /// The enum value itself is the parameter, so its text form is what the services see.
    /// </summary>
    public enum Action { IconVisible, Tap, StartLoading, FinishLoading, FailLoading, Close }

    public AE_VootTV(Action action) : base("voot_tv", p("action", action)) {}
  }

  /// <summary>The player answered the question whether to unlock a world.</summary>
  public class AE_WorldUnlockConfirmation : AnalyticsEvent {
    public enum Method { Coins }

    /// <summary>
    /// Both confirmed and declined answers are reported; confirmed tells them apart, with the price
    /// asked.
    /// </summary>
    public AE_WorldUnlockConfirmation(string world, Method method, bool confirmed, int price) : base(
      "world_unlock_confirmation",
      p("world", world), p("method", method), p("confirmed", confirmed), p("price", price)
    ) {}
  }

  public class AE_TapEnergyCoins : AnalyticsEvent {
    public enum ButtonType { Coins }

    public AE_TapEnergyCoins(ButtonType button, string screen) : base(
      "tap_energy_coins", p("button", button), p("screen", screen)
    ) {}
  }

  public class AE_BuyCoinsPack : AnalyticsEvent {
    /// <summary>In the order of the shop's coin buttons.</summary>
    public enum PackSize { Small, Medium, Large }

    /// <summary>
    /// levelsCompleted and coins describe the player when the pack is bought, alongside the pack
    /// picked.
    /// </summary>
    public AE_BuyCoinsPack(int levelsCompleted, int coins, PackSize pack) : base(
      "buy_coins_pack",
      p("levels_completed", levelsCompleted), p("coins", coins), p("pack", pack)
    ) {}
  }

  public class AE_BuyFailed : AnalyticsEvent {
    /// <summary>
    /// Carries the same player counters as AE_BuyCoinsPack but no pack.
    /// </summary>
    public AE_BuyFailed(int levelsCompleted, int coins) : base(
      "buy_failed", p("levels_completed", levelsCompleted), p("coins", coins)
    ) {}
  }
}
