using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Screens.PlayUI.DrasatorPlayUI;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  /// <summary>
  /// A car boost bought with coins: its saved level (0..MAX_LEVEL), whether it is open and whether
  /// it is the one chosen on the car select screen.
  /// </summary>
  public class ChhotaBoostModel {
    public const int MAX_LEVEL = 30, BASE_PRICE = 50, PRICE_STEP = 25;

    public readonly BoostType type;
    public readonly IRxVal<bool> unlocked;
    readonly IRxRef<int> _level;
    public IRxVal<int> level => _level;
    public readonly IRxRef<bool> boostSelected = RxRef.a(false);

    public ChhotaBoostModel(BoostType type, IRxVal<bool> unlocked) {
      this.type = type;
      this.unlocked = unlocked;
      _level = PrefVal.player.integer($"boost-level|{type}").toRxRef();
    }

    /// <summary>Level 0 costs 50, each level 25 more: level 4 costs 150.</summary>
    public int priceForNextUpgrade() => BASE_PRICE + _level.value * PRICE_STEP;

    public bool canUpgrade() => unlocked.value && _level.value < MAX_LEVEL;

    public void upgradeLevel() {
      if (canUpgrade()) _level.value++;
    }

    /// <summary>
    /// One model per boost type, in enum order: the first is open from the start, the n-th (n ≥ 1)
    /// opens when world n-1 (zero based) is completed.
    /// </summary>
    public static Dictionary<BoostType, ChhotaBoostModel> createAll(ImmutableArray<WorldModel> worlds) {
      var models = new Dictionary<BoostType, ChhotaBoostModel>();
      var i = 0;
      foreach (BoostType type in System.Enum.GetValues(typeof(BoostType))) {
        var unlocked = i == 0 || worlds.Length == 0
          ? RxVal.cached(true)
          : worlds[(i - 1) % worlds.Length].isCompleted;
        models[type] = new ChhotaBoostModel(type, unlocked);
        i++;
      }
      return models;
    }

    public override string ToString() => $"{nameof(ChhotaBoostModel)}[{type}, level: {_level.value}]";
  }
}
