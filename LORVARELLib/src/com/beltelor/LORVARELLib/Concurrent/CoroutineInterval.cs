using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// For a coroutine's foreach: gives the passed part of the duration (0 up to, not including, 1)
  /// once per step, until the duration is over. The clock starts when the loop starts; the
  /// delta scales add the frame's delta time for each step after the first.
  /// </summary>
  public class CoroutineInterval : IEnumerable<CoroutineInterval.Progress> {
    public readonly struct Progress {
      /// <summary>Passed part of the duration, 0..1.</summary>
      public readonly float value;
      public Progress(float value) { this.value = value; }
    }

    readonly Duration duration;
    readonly TimeScale timeScale;

    public CoroutineInterval(Duration duration, TimeScale timeScale = TimeScale.Unity) {
      this.duration = duration;
      this.timeScale = timeScale;
    }

    public IEnumerator<Progress> GetEnumerator() {
      var total = duration.seconds;
      var start = timeScale.now();
      var passed = 0f;
      var first = true;
      while (true) {
        if (timeScale.isDelta()) {
          if (!first) passed += Time.deltaTime;
        }
        else passed = timeScale.now() - start;
        first = false;
        if (passed >= total) yield break;
        yield return new Progress(passed / total);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
