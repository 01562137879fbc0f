/*
 * Keeps install-wide and per-session counters in player prefs through one shared instance. Its
 * constructor adds one to the stored session count and works out whole days since first launch. It
 * also counts sessions on the current day, resetting that count to zero when the day number goes
 * up. Races, the paid-user flag and the first-home flag are read through properties and changed by
 * one-line methods.
 */
using System;
using com.beltelor.LORVARELLib.Data;
using UnityEngine;

namespace Assets.Code {
  public class ChhotaPrefs {
    public static readonly int initLORVARELConfigAtNthLevelLoad = 0;
    public const int initLORVARELAdsAtNthLevelLoad = 0;
    public static readonly ChhotaPrefs instance = new ChhotaPrefs();

    #region Persist

    public readonly int daySinceInstallation;

    public readonly int sessionNumberOfDay;

    public readonly int sessionNumber;

    public readonly string sessionID = Guid.NewGuid().ToString();

    /// <summary>
    /// Number of races since installation.
    /// </summary>
    public int racesSinceInstallation => races.value;

    public bool isFirstSession => sessionNumber == 1;

    public bool isPayingUser => userUsedIAP.value;

    public bool enteredIntoHomeScreenForFirstTime => firstHomePrefVal.value;

    #endregion

    public readonly PrefVal<DateTime> launchDate =
      PrefVal.player.dateTime("first-launch-date", DateTime.UtcNow);

    private readonly DateTime sessionStart = DateTime.UtcNow;

    private readonly PrefVal<int> races = PrefVal.player.integer("races-since-installation");

    private readonly PrefVal<bool> firstHomePrefVal = PrefVal.player.boolean("first-home", true);
    private readonly PrefVal<bool> userUsedIAP = PrefVal.player.boolean("user-used-iap");

    public readonly PrefVal<int> missionFunnelMissionsCompleted = PrefVal.player.integer("misson-funnel-missions");

    public TimeSpan sessionTime => DateTime.UtcNow - sessionStart;

    private ChhotaPrefs() {
      // Pre-increment writes the new count back and keeps it, so the very first session gets 1,
      // which isFirstSession tests.
      sessionNumber = ++PrefVal.player.integer("sessions-since-installation").value;

      // Partial days are floored: a first launch 1.9 days ago gives 1.
      daySinceInstallation =
                Mathf.FloorToInt((float)DateTime.UtcNow.Subtract(launchDate.value).TotalDays);
      
      // A missing key defaults to today's day number, so the first session ever does not trigger
      // the reset below.
      PrefVal<int> lastSessionDayNumber = PrefVal.player.integer("last-session-day-number", daySinceInstallation);
      PrefVal<int> sessionsNumberToday = PrefVal.player.integer("sessions-number-today");
      
      // The stored day only moves forward; if the clock goes back, today's count keeps growing.
      if (lastSessionDayNumber.value < daySinceInstallation) {
        lastSessionDayNumber.value = daySinceInstallation;
        sessionsNumberToday.value = 0;
      }

      // Example: the third session on day 5 sets this to 3.
      sessionNumberOfDay = ++sessionsNumberToday.value;
    }

    public static void init() { }
    public void newRace() => races.value++;

    public void firstHomeExited() => firstHomePrefVal.value = false;
    public void userMadeAnIAP() => userUsedIAP.value = true;
  }
}
