using Xunit;

namespace Tests {
  public class LaunchTests {
    [Fact]
    public void firstLaunchPassesTheGatesAndTheNextSkipsThem() {
      var s = new Session();
      var first = s.play("show", "click continueButton", "show", "click ok", "click left", "click boy", "click ok", "wait 3s", "show");
      var shown = Session.shows(first);
      Assert.Contains("continueButton [button]", shown[0]);
      Assert.Contains("okInactive", shown[1]);
      Assert.Contains("screen_view(screen=Start)", first);
      Assert.Contains("start [screen]", shown[2]);
      var second = s.play("wait 3s", "show");
      Assert.DoesNotContain("continueButton", second);
      Assert.Contains("start [screen]", Session.shows(second)[0]);
    }
  }
}
