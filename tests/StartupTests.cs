/*
 * Tests start-up two ways: through the start program launched as its own process by Session, and
 * in-process for the "engine" collection. The process tests often call play several times on one
 * Session, so each later call is a new launch that reads the same saved-data folder. They check
 * the text printed after each "show" line, including the analytics lines. The in-process tests
 * build an AgeGate on its own and drive its clicks and frames directly, or create ChhotaPrefs
 * instances against a prefs folder set by usePrefs. The config test serves its config files from a
 * local HTTP listener.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Code;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Code.Init;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
  // Jobs 2-8 through the start program.
  public class StartupTests {
    [Fact]
    public void consentIsStoredAndTheAgeGateFollows() {
      var s = new Session();
      // Each shows part runs from one "show" to the next, so first[0] also holds what the privacy
      // policy click and the continue click printed.
      var first = Session.shows(s.play("show", "click privacyPolicy", "click continueButton", "show"));
      Assert.Contains("continueButton [button]", first[0]);
      Assert.Contains("Application.OpenURL: https://example.com/privacy-policy", first[0]);
      Assert.Contains("AgeGate", first[1]);
      Assert.DoesNotContain("ConsentGate", first[1]);
      // Consent saved, age not answered: the next launch starts on the age gate.
      var second = Session.shows(s.play("show"))[0];
      Assert.DoesNotContain("ConsentGate", second);
      // With no year saved, the middle year slot is the empty one, as the in-process wrap test
      // shows.
      Assert.Contains("text2 \"----\"", second);
    }

    [Fact]
    public void ageGatePicksAYearAndAGenderAndSavesThem() {
      var s = new Session();
      // The first ok comes before any pick, so it stays inactive and logs no bootup; the drag of
      // -120 later moves the middle year from 2002 to 2004.
      var shown = Session.shows(s.play(
        "click continueButton", "click ok", "show", "click right", "click right", "show",
        "drag slideTicker -120 0", "click girl", "show", "click ok", "wait 3s"
      ));
      Assert.Contains("okInactive", shown[0]);
      Assert.DoesNotContain("bootup(", shown[0]);
      Assert.Contains("text1 \"2001\"\n    text2 \"2002\"\n    text3 \"2003\"", shown[1]);
      Assert.Contains("text2 \"2004\"", shown[2]);
      Assert.Contains("okActive", shown[2]);
      Assert.Contains("girlActive", shown[2]);
      Assert.Contains("birth year 2004, gender Some(Female)", shown[2]);
      var age = DateTime.Now.Year - 2004 - 1;
      Assert.Contains($"bootup(first_session=True, last_session=None, age=Some(Age({age})), gender=Some(Female))", shown[2]);
      // Same Session, same prefs folder: the saved year and gender skip the age gate on this
      // launch.
      var next = s.play("wait 3s");
      Assert.DoesNotContain("AgeGate", next);
      Assert.Contains($"age=Some(Age({age})), gender=Some(Female)", next);
    }

    [Fact]
    public void configsAreFetchedCachedAndFallBack() {
      // Binding to port 0 lets the system choose a free port; the listener is stopped at once so
      // the HttpListener below can take that port.
      var free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      var prefix = $"http://127.0.0.1:{((IPEndPoint) free.LocalEndpoint).Port}/";
      free.Stop();
      var s = new Session();
      // Session.play copies env into the child's environment, so all three config URLs point at
      // this test's local prefix.
      foreach (var (v, f) in new[] {
        ("LORVAREL_CONFIG_URL", "lorvarel.json"), ("LORVAREL_GAME_CONFIG_URL", "game.json"),
        ("LORVAREL_GAME_COMMON_CONFIG_URL", "common.json")
      }) s.env[v] = prefix + f;
      // The server thread appends each requested path and query here; the test reads it after
      // playFromStart returns.
      var served = "";
      using (var http = new HttpListener()) {
        http.Prefixes.Add(prefix);
        http.Start();
        // The loop answers requests until GetContext throws once the listener is disposed; the
        // empty catch ends the thread quietly, and IsBackground keeps it from holding the test
        // process open.
        var server = new Thread(() => {
          try {
            while (true) {
              var ctx = http.GetContext();
              served += ctx.Request.Url.PathAndQuery + "\n";
              // Only lorvarel.json gets a body, with two ad networks; every other path gets an
              // empty JSON object.
              ctx.Response.OutputStream.Write(Encoding.UTF8.GetBytes(
                ctx.Request.Url.AbsolutePath == "/lorvarel.json" ? "{\"ad-networks\":[\"AdSdk\",\"Other\"]}" : "{}"));
              ctx.Response.Close();
            }
          }
          catch (Exception) { }
        }) { IsBackground = true };
        server.Start();
        var fetched = s.playFromStart();
        Assert.Contains("configs: game-common-config=fetched, game-config=fetched, lorvarel-game-config=fetched", fetched);
        Assert.Contains("LORVARELConfig[adNetworks: Some([AdNetwork(AdSdk), AdNetwork(Other)])]", fetched);
        Assert.Contains("/lorvarel.json?bundle=", served);
        // The fetched config is cached as a .bin file under the session's prefs folder, which the
        // next launch reads.
        Assert.True(File.Exists(Path.Combine(s.prefsDir, "lorvarel-configs", "lorvarel-game-config.bin")));
      }
      // Nothing answers: the cache, with the shorter wait.
      var cached = s.play("wait 3s");
      // The listener is gone, so nothing answers the URLs; with a cache present the launch waits
      // at most 1 s and uses the cached values.
      Assert.Contains("configs: game-common-config=cached, game-config=cached, lorvarel-game-config=cached, waited up to 1s (hasCached=True)", cached);
      Assert.Contains("LORVARELConfig[adNetworks: Some([AdNetwork(AdSdk), AdNetwork(Other)])]", cached);
      Assert.Contains("screen_view(screen=Start)", cached);
      // No cache either: the defaults.
      var none = new Session();
      // A new Session has a new, empty prefs folder, so copying only env gives the same
      // unreachable URLs with no cache: a 5 s wait and no ad networks.
      foreach (var kv in s.env) none.env[kv.Key] = kv.Value;
      var defaults = none.playFromStart("wait 5s");
      Assert.Contains("lorvarel-game-config=none, waited up to 5s (hasCached=False)", defaults);
      Assert.Contains("LORVARELConfig[adNetworks: None]", defaults);
      Assert.Contains("screen_view(screen=Start)", defaults);
    }

    [Fact]
    public void sessionsAreCountedAndEventsNameTheScreen() {
      var s = new Session();
      // Input ends in level 1 and the process then exits, which the game reports as the first race
      // abandoned.
      var first = s.playFromStart(Session.toWorld1);
      Assert.Contains("retention(days_since_first_bootup=0, days_since_last_bootup=None)", first);
      Assert.Contains("session_number=1, session_number_of_day=1, day_since_installation=0, paying_user=False)", first);
      Assert.Contains("game_start_session(internet=", first);
      Assert.Contains("screen_view(screen=Preload screen) [country=None, experiment=None, screen=Loader]", first);
      Assert.Contains("screen_view(screen=World Select) [country=None, experiment=None, screen=World Select]", first);
      Assert.Contains("screen_view(screen=Play) [country=None, experiment=None, screen=Play]", first);
      // Leaving the game during the first race.
      Assert.Contains("drasator_abandon_game(screen=Play, session_number=1", first);
      Assert.Contains("first_race(action=AppAbandoned) [country=None, experiment=None, screen=Play]", first);
      Assert.Contains("game_end_session(internet=", first);
      // The second launch on the same folder and day makes both session counters 2.
      var second = s.play("wait 6s");
      Assert.Contains("bootup(first_session=False, last_session=Some(LastSessionData[", second);
      Assert.Contains("days_since_last_bootup=Some(0)", second);
      Assert.Contains("session_number=2, session_number_of_day=2, day_since_installation=0", second);
      Assert.Contains("drasator_home_screen(action=AppAbandoned, session_number=2, first_home=False) [country=None, experiment=None, screen=Start]", second);
    }

    [Fact]
    public void startScreenOpensWorldsShopAndAsksBeforeQuitting() {
      var s = new Session();
      // Trace: shop, Escape back, world select, Escape to start, Escape opens the quit dialog,
      // Escape closes it, Escape opens it again, and Button1 quits before the last show is read.
      var output = s.playFromStart(
        "show", "click ShopButton(Clone)", "show", "key Escape", "click start", "show", "key Escape",
        "key Escape", "show", "key Escape", "show", "key Escape", "click Button1", "show"
      );
      var shown = Session.shows(output);
      Assert.Contains("drasator_home_screen(action=Opened, session_number=1, first_home=True)", output);
      Assert.Contains("start [screen]\n      playButton\n        start [button] \"Play\"\n      banner\n      logo", shown[0]);
      Assert.DoesNotContain("vootTv", shown[0]);
      // The shop click comes after the first show, so its event lands in shown[0].
      Assert.Contains("chhota_home_screen(action=TapStore, session_number=1)", shown[0]);
      Assert.Contains("coinsTab\n        pack1 [button]", shown[1]);
      Assert.Contains("drasator_home_screen(action=Opened, session_number=1, first_home=False)", shown[1]);
      Assert.Contains("worldSelect [screen]", shown[2]);
      Assert.Contains("\"Do you want to quit the game?\"", shown[3]);
      // Escape closes the dialog before anything else; asked again, yes quits.
      Assert.DoesNotContain("Dialog", shown[4]);
      Assert.Contains("start [screen]", shown[4]);
      Assert.Contains("Application.Quit", shown[4]);
      // The program quits on Button1, so the sixth "show" is never echoed and there are only five
      // parts.
      Assert.Equal(5, shown.Length);
    }

    [Fact]
    public void screensGoBackThroughTheirHistory() {
      var s = new Session();
      var output = s.playFromStart(
        "show", "click start", "show", "click WorldButton(Clone)/button", "click playButton", "key Escape",
        "click BackButton(Clone)", "show", "key Escape", "show",
        "click start", "click WorldButton(Clone)/button", "click playButton", "click Level1", "show",
        "send Car(Clone)/body OnTriggerEnter2D Finish", "wait 2s", "click homeOnWin", "show",
        "click start", "click WorldButton(Clone)/button", "click playButton"
      );
      var shown = Session.shows(output);
      // Start: no back button, no coins; world select: both.
      Assert.DoesNotContain("BackButton", shown[0]);
      Assert.Contains("SettingsButton(Clone)", shown[0]);
      Assert.Contains("BackButton(Clone) [button]", shown[1]);
      Assert.Contains("CoinsView(Clone)", shown[1]);
      Assert.DoesNotContain("SettingsButton", shown[1]);
      // shown[1] runs up to the next show, so it holds the Level Select view from the clicks that
      // follow it.
      Assert.Contains("screen_view(screen=Level Select)", shown[1]);
      Assert.Contains("worldSelect [screen]", shown[2]);
      Assert.Contains("start [screen]", shown[3]);
      Assert.Contains("play [screen]", shown[4]);
      Assert.DoesNotContain("BackButton", shown[4]);
      // Home on the level finished screen goes back to the start, clearing the history.
      Assert.Contains("start [screen]", shown[5]);
      // Home on the finished screen clears the history, so opening the same screens again reports
      // no duplicate history entry.
      Assert.DoesNotContain("already exists in history", output);
      Assert.Contains("screen_view(screen=Level Select)", shown[5]);
    }

    [Fact]
    public void settingsToggleSoundRestoreAndClose() {
      var s = new Session();
      var output = s.playFromStart(
        "click SettingsButton(Clone)", "show", "click sound", "click restorePurchases", "show", "click close", "show"
      );
      var shown = Session.shows(output);
      Assert.Contains("settings [screen]\n      sound [button] \"Sound\"\n        on\n      restorePurchases [button]", shown[0]);
      Assert.Contains("BackButton(Clone)", shown[0]);
      Assert.Contains("ui_button_click(button=Restore purchases) [country=None, experiment=None, screen=Settings]", shown[0]);
      Assert.Contains("sound [button] \"Sound\"\n        off", shown[1]);
      Assert.Contains("start [screen]", shown[2]);
      // The choice is saved; off Android no billing is asked for, so no restore.
      s.env["UNITY_PLATFORM"] = "IPhonePlayer";
      // Only this launch gets the new platform value; the sound stays off because the prefs folder
      // is the same.
      var next = Session.shows(s.play("wait 6s", "click SettingsButton(Clone)", "show"))[0];
      Assert.Contains("sound [button] \"Sound\"\n        off\n      close [button]", next);
    }
  }

  // Rules the start-up rests on, in-process.
  [Collection("engine")]
  public class StartupRulesTests {
    static AgeGate gate() {
      var g = B.fill(B.add<AgeGate>(B.ui("Canvas", null).transform, "AgeGate"));
      // Only left and right are given to elementsToScale; the ok tests read their scale to see
      // them flash.
      g.set("elementsToScale", new[] { g.get<Component>("left").transform, g.get<Component>("right").transform });
      return g;
    }

    /// <summary>
    /// The three slots' texts, left to right, e.g. "2000 ---- 2001".
    /// </summary>
    static string years(AgeGate g) => string.Join(" ", new[] { "text1", "text2", "text3" }.Select(t => g.get<Text>(t).text));
    static void click(AgeGate g, string button) => EngineHost.click(g.get<Component>(button).gameObject);
    /// <summary>
    /// Only the x of localScale is read; the ok tests take a value above 1.05 as flashing.
    /// </summary>
    static float scale(AgeGate g, string part) => MainScene.tr(g.get(part)).localScale.x;

    [Fact]
    public void ageGateYearsWrapAroundTheEmptySlot() {
      Time.timeScale = 1;
      var g = gate();
      // The slots form a ring, 1900 up to the current year then back to 1900, with the empty slot
      // between 2000 and 2001; with no saved date that empty slot is in the middle.
      new AgeGate.Init(g, F.none<DateTime>());
      Assert.Equal("2000 ---- 2001", years(g));
      click(g, "left");
      Assert.Equal("1999 2000 ----", years(g));
      click(g, "right");
      click(g, "right");
      Assert.Equal("---- 2001 2002", years(g));
      var now = DateTime.Now.Year;
      var first = gate();
      new AgeGate.Init(first, F.some(new DateTime(1900, 6, 1)));
      // The ring wraps, so the current year sits left of 1900 and 1900 sits right of the current
      // year.
      Assert.Equal($"{now} 1900 1901", years(first));
      click(first, "left");
      Assert.Equal($"{now - 1} {now} 1900", years(first));
      var last = gate();
      new AgeGate.Init(last, F.some(new DateTime(now, 1, 1)));
      Assert.Equal($"{now - 1} {now} 1900", years(last));
      var after = gate();
      new AgeGate.Init(after, F.some(new DateTime(2001, 1, 1)));
      Assert.Equal("---- 2001 2002", years(after));
    }

    [Fact]
    public void ageGateOkNeedsAYearAndAGender() {
      Time.timeScale = 1;
      var g = gate();
      var init = new AgeGate.Init(g, F.none<DateTime>());
      click(g, "ok");
      // Three frames let the flash begin; twenty more pass before the next click.
      Program.frames(3);
      Assert.True(scale(g, "left") > 1.05f && scale(g, "boyInactive") > 1.05f);
      Program.frames(20);
      click(g, "boy");
      Assert.False(g.get<GameObject>("okActive").activeSelf);
      click(g, "ok");
      Program.frames(3);
      Assert.True(scale(g, "right") > 1.05f);
      // The value stays None until an ok with both a year and a gender.
      Assert.True(init.dateAndGenderSelected.value.isNone);
      Program.frames(20);
      click(g, "right");
      Assert.True(g.get<GameObject>("okActive").activeSelf);
      Assert.False(g.get<GameObject>("okInactive").activeSelf);
      click(g, "ok");
      // One right from the empty slot picks 2001, given as 31 December with the chosen gender.
      Assert.Equal(F.t(new DateTime(2001, 12, 31), Gender.Male), init.dateAndGenderSelected.value.get);

      // A year but no gender: only the gender buttons flash.
      var y = gate();
      var yInit = new AgeGate.Init(y, F.some(new DateTime(1990, 1, 1)));
      click(y, "ok");
      Program.frames(3);
      Assert.Equal(1f, scale(y, "left"));
      Assert.True(scale(y, "girlInactive") > 1.05f);
      Assert.True(yInit.dateAndGenderSelected.value.isNone);
    }

    /// <summary>
    /// ChhotaPrefs is built through its non-public constructor; each instance counts as one new
    /// session in the current prefs folder.
    /// </summary>
    static ChhotaPrefs newSession() => (ChhotaPrefs) Activator.CreateInstance(typeof(ChhotaPrefs), true);

    [Fact]
    public void sessionsCountPerDayAndSinceInstalling() {
      // usePrefs points the prefs folder at a fresh one for this block and restores the earlier
      // value on dispose.
      using (new Session().usePrefs()) {
        var first = newSession();
        Assert.True(first.isFirstSession);
        Assert.Equal((1, 1, 0), (first.sessionNumber, first.sessionNumberOfDay, first.daySinceInstallation));
        var second = newSession();
        Assert.False(second.isFirstSession);
        Assert.Equal((2, 2, 0), (second.sessionNumber, second.sessionNumberOfDay, second.daySinceInstallation));
        // Installed 2.9 days ago: day 2, and the day's count starts again.
        PrefVal.player.dateTime("first-launch-date", DateTime.UtcNow).value = DateTime.UtcNow.AddDays(-2.9);
        // The first launch moved back 2.9 days gives day 2 (whole days only); the day count starts
        // again at 1, while the total goes to 3.
        var later = newSession();
        Assert.Equal((3, 1, 2), (later.sessionNumber, later.sessionNumberOfDay, later.daySinceInstallation));
        // A fourth session on that same day is that day's second.
        Assert.Equal(2, newSession().sessionNumberOfDay);
        Assert.True(first.enteredIntoHomeScreenForFirstTime);
        // Only sessions made after firstHomeExited see the flag cleared; the first instance keeps
        // its own true value.
        later.firstHomeExited();
        Assert.False(newSession().enteredIntoHomeScreenForFirstTime);
      }
    }
  }
}
