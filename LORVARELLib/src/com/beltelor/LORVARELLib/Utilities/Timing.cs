/*
 * Times nested named scopes with a stack of stopwatches: openScope pushes a name with a started
 * Stopwatch, and closeScope pops the newest and hands its name and elapsed milliseconds to the
 * callback given at construction.
 */
using System.Collections.Generic;
using System.Diagnostics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Utilities {
  /// <summary>Measures nested scopes: each closeScope reports the innermost open scope's time.</summary>
  public interface ITiming {
    void openScope(string name);
    void closeScope();
  }

  public class Timing : ITiming {
    public readonly struct Data {
      /// <summary>The name the scope was opened with.</summary>
      public readonly string scope;
      public readonly Duration duration;

      public Data(string scope, Duration duration) {
        this.scope = scope;
        this.duration = duration;
      }

      public string durationStr => $"{duration.millis}ms";
      public override string ToString() => $"{scope}: {durationStr}";
    }

    readonly Act<Data> onReport;
    /// <summary>
    /// Last in, first out, so each closeScope ends the innermost open scope while outer stopwatches
    /// keep running.
    /// </summary>
    readonly Stack<Tpl<string, Stopwatch>> scopes = new Stack<Tpl<string, Stopwatch>>();

    public Timing(Act<Data> onReport) { this.onReport = onReport; }

    public void openScope(string name) {
      scopes.Push(F.t(name, Stopwatch.StartNew()));
    }

    /// <summary>Closing with no open scope does nothing.</summary>
    public void closeScope() {
      if (scopes.Count == 0) return;
      var s = scopes.Pop();
      // ElapsedMilliseconds holds whole milliseconds, so 12.7 ms reports as 12.
      onReport(new Data(s._1, new Duration((int) s._2.ElapsedMilliseconds)));
    }
  }
}
