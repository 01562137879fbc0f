/*
 * Holds a time span as whole milliseconds; converting from seconds or scaling rounds to the
 * nearest millisecond.
 */
using System;

namespace com.beltelor.LORVARELLib.Data {
  /// <summary>A span of time in whole milliseconds.</summary>
  public readonly struct Duration {
    public readonly int millis;

    public Duration(int millis) { this.millis = millis; }

    public static Duration fromSeconds(float seconds) => new Duration((int) Math.Round(seconds * 1000));

    public float seconds => millis / 1000f;

    /// <summary>
    /// Example: 0.5f * Duration(3) gives 1.5, which Math.Round, rounding halves to even, turns into
    /// 2 ms.
    /// </summary>
    public static Duration operator *(float multiplier, Duration d) => new Duration((int) Math.Round(d.millis * multiplier));

    public override string ToString() => $"{nameof(Duration)}({millis}ms)";
  }

  public static class DurationExts {
    public static Duration second(this int v) => new Duration(v * 1000);
    public static Duration seconds(this int v) => new Duration(v * 1000);
    public static Duration second(this float v) => Duration.fromSeconds(v);
    public static Duration seconds(this float v) => Duration.fromSeconds(v);
    /// <summary>
    /// Cuts off any fraction of a millisecond instead of rounding, unlike fromSeconds.
    /// </summary>
    public static Duration toDuration(this TimeSpan ts) => new Duration((int) ts.TotalMilliseconds);
  }
}
