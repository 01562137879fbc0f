// Plays the start program (player/) the way a player does: its own process, its own saved-data
// folder (so a second play is a second launch), typed lines on standard input; or, for tests in
// the "engine" collection, inside the test process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Analytics.events;
using com.beltelor.LORVARELLib.Reactive;

namespace Tests {
  public sealed class Session {
    public readonly string prefsDir = Path.Combine(Path.GetTempPath(), "lorvarel-test-" + Guid.NewGuid().ToString("N"));
    public readonly Dictionary<string, string> env = new Dictionary<string, string>();

    /// <summary>The lines that take a first launch through the consent and age gates.</summary>
    public static readonly string[] gates = { "click continueButton", "click left", "click boy", "click ok", "wait 6s" };

    /// <summary>From the start screen to world 1's first level.</summary>
    public static readonly string[] toWorld1 = { "click start", "click WorldButton(Clone)/button", "click playButton", "click Level1" };

    public const string FINISH = "send Car(Clone)/body OnTriggerEnter2D Finish", COIN = "send Car(Clone)/body OnTriggerEnter2D Coin",
      FLIP = "move Car(Clone)/body 5 0 180";

    /// <summary>Lines and arrays of lines, as one array.</summary>
    public static string[] lines(params object[] parts) =>
      parts.SelectMany(p => p is string s ? new[] { s } : (IEnumerable<string>) p).ToArray();

    /// <summary>Wins n levels in a row from the first, ending on the n-th level's finished screen.</summary>
    public static string[] win(int n, string finish = FINISH) =>
      Enumerable.Range(0, n).SelectMany(i => (i == 0 ? new string[0] : new[] { "click next" }).Concat(new[] { finish, "wait 2s" })).ToArray();

    public static int count(string s, string part) => s.Split(part).Length - 1;

    public string play(params string[] lines) {
      var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"") {
        RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
      };
      psi.Environment["UNITY_PREFS_DIR"] = prefsDir;
      foreach (var kv in env) psi.Environment[kv.Key] = kv.Value;
      using var p = Process.Start(psi);
      var output = p.StandardOutput.ReadToEndAsync();
      foreach (var line in lines) p.StandardInput.WriteLine(line);
      p.StandardInput.Close();
      if (!p.WaitForExit(120_000)) { p.Kill(); throw new TimeoutException(output.Result); }
      return output.Result;
    }

    /// <summary>A launch that has passed the gates, then plays the lines.</summary>
    public string playFromStart(params string[] lines) {
      var all = new List<string>(gates);
      all.AddRange(lines);
      return play(all.ToArray());
    }

    /// <summary>
    /// Starts the start program's scenes inside the test process with this saved-data folder, runs
    /// the body (its lines through <see cref="run"/>), and returns the output; every object made
    /// is destroyed after.
    /// </summary>
    public string playInProcess(Action body) {
      using var prefs = usePrefs();
      var output = new StringWriter();
      var (outBefore, errBefore) = (Console.Out, Console.Error);
      Console.SetOut(output);
      Console.SetError(output);
      try {
        Player.Program.start();
        body();
      }
      finally {
        Console.SetOut(outBefore);
        Console.SetError(errBefore);
        foreach (var go in UnityEngine.EngineHost.roots) UnityEngine.Object.Destroy(go);
        UnityEngine.EngineHost.step(Player.Program.FRAME);
      }
      return output.ToString();
    }

    /// <summary>Saved data in the test process goes to this session's folder until disposed.</summary>
    public IDisposable usePrefs() {
      var before = Environment.GetEnvironmentVariable("UNITY_PREFS_DIR");
      Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", prefsDir);
      return new Subscription(() => Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", before));
    }

    /// <summary>Destroys the objects (at the end of the frame it runs).</summary>
    public static void destroy(params UnityEngine.Component[] cs) {
      foreach (var c in cs) UnityEngine.Object.Destroy(c.gameObject);
      UnityEngine.EngineHost.step(Player.Program.FRAME);
    }

    /// <summary>Keeps the analytics events reported.</summary>
    public sealed class Recorder : LORVARELAnalytics {
      public readonly List<AnalyticsEvent> events = new List<AnalyticsEvent>();
      public void report(AnalyticsEvent evt) => events.Add(evt);
      public List<AnalyticsEvent> named(string name) => events.Where(e => e.name == name).ToList();
    }

    /// <summary>Plays input lines in the test process (see <see cref="playInProcess"/>).</summary>
    public static void run(params string[] lines) {
      foreach (var l in lines) {
        Console.WriteLine("> " + l);
        Player.Program.run(l);
      }
    }

    /// <summary>What each `show` line printed (and what followed it, up to the next `show`), in order.</summary>
    public static string[] shows(string output) => output.Split("> show\n")[1..];
  }
}
