/*
 * Plays one session twice. The first launch passes the continue screen and the gates (ok, left,
 * boy, ok), then runs the loader, whose stage timings are logged in a fixed order, and reaches the
 * start screen. The second launch goes straight to the start screen without the gates.
 */
using System.Linq;
using Xunit;

namespace Tests {
  public class LaunchTests {
    [Fact]
    public void firstLaunchPassesTheGatesAndTheNextSkipsThem() {
      var s = new Session();
      var first = s.play("show", "click continueButton", "show", "click ok", "click left", "click boy", "click ok", "show", "wait 6s", "show");
      var shown = Session.shows(first);
      Assert.Contains("continueButton [button]", shown[0]);
      Assert.Contains("okInactive", shown[1]);
      Assert.Contains("Slider =0.00\n  Status \"Starting...\"", shown[2]);
      var stages = new[] { "Progress 100%", "MiscInit", "WaitingForConfigs", "ParsingGameConfig", "MainInitScreens", "MainInitRest", "GC" }
        .Select(st => shown[2].IndexOf($"loader_stage_timing(stage={st},")).ToArray();
      // Each stage's timing line comes after the one before it, and the 100% progress line is
      // found after the start of the dump.
      Assert.True(stages[0] > 0 && stages.Zip(stages.Skip(1)).All(p => p.First < p.Second));
      Assert.Contains("screen_view(screen=Start)", first);
      Assert.Contains("start [screen]", shown[3]);
      // The Loader scene is gone, its bar and status with it.
      Assert.DoesNotContain("Status", shown[3]);
      var second = s.play("wait 6s", "show");
      Assert.DoesNotContain("continueButton", second);
      Assert.Contains("start [screen]", Session.shows(second)[0]);
    }
  }
}
