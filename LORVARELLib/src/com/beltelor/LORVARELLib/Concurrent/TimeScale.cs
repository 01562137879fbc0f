using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// Which engine clock a wait runs on. Unity, Gameplay and Game follow the scaled game time,
  /// UnityUnscaled the unscaled time, Realtime the real time since start-up. ScaledDeltaTime and
  /// Delta add up the frame's scaled delta time once per step instead of reading a clock.
  /// </summary>
  public enum TimeScale : byte {
    Unity, UnityUnscaled, Realtime, Gameplay, Game, ScaledDeltaTime, Delta
  }

  public static class TimeScaleExts {
    /// <summary>True when the scale is counted per step from the frame delta.</summary>
    internal static bool isDelta(this TimeScale ts) =>
      ts == TimeScale.ScaledDeltaTime || ts == TimeScale.Delta;

    /// <summary>The clock's current reading in seconds (for delta scales: the scaled game time).</summary>
    public static float now(this TimeScale ts) {
      switch (ts) {
        case TimeScale.UnityUnscaled: return Time.unscaledTime;
        case TimeScale.Realtime: return Time.realtimeSinceStartup;
        default: return Time.time;
      }
    }
  }

  /// <summary>The clock a timeout counts on.</summary>
  public sealed class TimeContext {
    public static readonly TimeContext realTime = new TimeContext(TimeScale.Realtime);

    public readonly TimeScale timeScale;
    public TimeContext(TimeScale timeScale) { this.timeScale = timeScale; }
  }
}
