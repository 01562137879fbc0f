using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Retry {
  /// <summary>
  /// start runs action; each failure runs it again after delayS seconds (on timeScale) until
  /// count attempts were made, then doAfterRetried gets the last failure's message.
  /// </summary>
  public class Retry<A> {
    readonly int count;
    readonly float delayS;
    readonly Action action;
    readonly Act<A> doAfterRetried;
    readonly TimeScale timeScale;
    int attempts;

    public Retry(int count, float delayS, Action action, Act<A> doAfterRetried, TimeScale timeScale) {
      this.count = count;
      this.delayS = delayS;
      this.action = action;
      this.doAfterRetried = doAfterRetried;
      this.timeScale = timeScale;
    }

    public void start() {
      attempts = 1;
      action();
    }

    public void failure(Fn<A> error) {
      if (attempts >= count) {
        doAfterRetried(error());
        return;
      }
      attempts++;
      ASync.WithDelay(delayS, action, ts: timeScale);
    }
  }
}
