using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// A slow-down that can be switched on and off: while active, Time.timeScale is multiplied by
  /// multiplier (several active ones multiply together). pitchMultiplier is kept for sounds that
  /// follow the slow-down.
  /// </summary>
  public sealed class TimeScaleMultiplier {
    public readonly float multiplier, pitchMultiplier;
    bool _active;

    TimeScaleMultiplier(float multiplier, float pitchMultiplier) {
      this.multiplier = multiplier;
      this.pitchMultiplier = pitchMultiplier;
    }

    public static TimeScaleMultiplier a(float multiplier = 0.5f, float pitchMultiplier = 1f) =>
      new TimeScaleMultiplier(multiplier, pitchMultiplier);

    public bool active {
      get => _active;
      set {
        if (_active == value || multiplier == 0) return;
        _active = value;
        Time.timeScale = value ? Time.timeScale * multiplier : Time.timeScale / multiplier;
      }
    }
  }
}
