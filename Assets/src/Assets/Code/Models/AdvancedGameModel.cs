using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  public class AdvancedSettings {
    /// <summary>Fuel a full tank holds.</summary>
    public readonly int maxFuel;
    /// <summary>Time in which one unit of fuel refills.</summary>
    public readonly Duration fuelRefillTime;
    /// <summary>Whether the tank refills over time.</summary>
    public readonly bool refillOverTime;

    public AdvancedSettings(int maxFuel, Duration fuelRefillTime, bool refillOverTime) {
      this.maxFuel = maxFuel;
      this.fuelRefillTime = fuelRefillTime;
      this.refillOverTime = refillOverTime;
    }
  }

  /// <summary>
  /// The fuel tank, saved with the time of the last refill step: a missing unit comes back every
  /// fuelRefillTime, also while the game was closed.
  /// </summary>
  public class AdvancedGameModel {
    public readonly AdvancedSettings settings;
    readonly PrefVal<DateTime> lastRefill;
    readonly IRxRef<int> _currentFuel;
    public IRxVal<int> currentFuel => _currentFuel;
    public int maxFuel => settings.maxFuel;

    public AdvancedGameModel(AdvancedSettings settings) {
      this.settings = settings;
      lastRefill = PrefVal.player.dateTime("fuel-last-refill", DateTime.UtcNow);
      _currentFuel = PrefVal.player.integer("fuel", settings.maxFuel).toRxRef();
      // The refill clock starts when the tank stops being full.
      var previous = _currentFuel.value;
      _currentFuel.subscribe(f => {
        if (previous >= maxFuel && f < maxFuel) lastRefill.value = DateTime.UtcNow;
        previous = f;
      });
      refillByTime();
      if (settings.refillOverTime) ASync.EveryXSeconds(1, () => {
        refillByTime();
        return true;
      });
    }

    void refillByTime() {
      if (!settings.refillOverTime || _currentFuel.value >= maxFuel) return;
      var now = DateTime.UtcNow;
      var stepMs = Math.Max(1, settings.fuelRefillTime.millis);
      var steps = (int) ((now - lastRefill.value).TotalMilliseconds / stepMs);
      if (steps <= 0) return;
      _currentFuel.value = Math.Min(maxFuel, _currentFuel.value + steps);
      lastRefill.value = lastRefill.value.AddMilliseconds((double) steps * stepMs);
    }

    /// <summary>Fills the tank (the refill purchase).</summary>
    public void refill() => _currentFuel.value = maxFuel;
  }
}
