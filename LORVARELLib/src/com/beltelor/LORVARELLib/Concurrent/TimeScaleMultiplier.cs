using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// A slow-down that can be switched on and off: while active, Time.timeScale is multiplied by
  /// multiplier (several active ones multiply together). pitchMultiplier is for sounds that follow
  /// the slow-down; no sound here does.
  /// </summary>
  public sealed class TimeScaleMultiplier {
    readonly float multiplier;
    bool _active;

    TimeScaleMultiplier(float multiplier) { this.multiplier = multiplier; }

    public static TimeScaleMultiplier a(float multiplier = 0.5f, float pitchMultiplier = 1f) =>
      new TimeScaleMultiplier(multiplier);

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
