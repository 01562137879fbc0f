using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Endless;
using Assets.Code.GameType;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  /// <summary>
  /// Saved progress of one world. The first world is always open; a later one opens when the
  /// world before it is completed or when it is unlocked permanently (bought).
  /// </summary>
  public class WorldModel {
    public readonly WorldBinding binding;
    readonly IRxRef<int> _levelsCompleted;
    /// <summary>How many levels from the first are won; the next one is playable.</summary>
    public IRxVal<int> levelsCompleted => _levelsCompleted;
    readonly IRxRef<bool> unlockedPermanently;
    public readonly IRxVal<bool> isUnlocked;
    public readonly IRxVal<bool> isCompleted;
    readonly IRxRef<int>[] stars;
    public readonly IRxVal<int> totalStars;
    /// <summary>Cars offered in this world, in game data order.</summary>
    public readonly ImmutableArray<CarsSkinModel> carsSkinModels;

    public WorldModel(WorldBinding binding, Option<WorldModel> previous, ImmutableArray<CarsSkinModel> allCars) {
      this.binding = binding;
      var levelCount = binding.levels.Length;
      _levelsCompleted = PrefVal.player.integer($"{binding.prefix}|levels-completed").toRxRef();
      unlockedPermanently = PrefVal.player.boolean($"{binding.prefix}|unlocked").toRxRef();
      // The endless and puzzle levels after the normal ones are not needed to complete a world.
      var normalLevels = Math.Min(levelCount, EndlessLevel.ENDLESS_LVL.value);
      isCompleted = _levelsCompleted.map(c => c >= normalLevels);
      isUnlocked = previous.fold(
        () => RxVal.cached(true),
        prev => unlockedPermanently.zip(prev.isCompleted).map(t => t._1 || t._2)
      );
      stars = Enumerable.Range(0, levelCount)
        .Select(i => PrefVal.player.integer($"{binding.prefix}|stars|{i}").toRxRef())
        .ToArray();
      var total = RxRef.a(stars.Sum(s => s.value));
      foreach (var s in stars) s.subscribe(_ => total.value = stars.Sum(x => x.value));
      totalStars = total;
      carsSkinModels = allCars.Where(c => c.isFor(binding)).ToImmutableArray();
    }

    public string name => binding.iapData.defaultLanguageListing.title;

    /// <summary>Cars of this world whose prefab names it, not those offered in every world.</summary>
    public IEnumerable<CarsSkinModel> currentWorldCarsSkinModels =>
      carsSkinModels.Where(c => c.prefab.types.Any(t => t.world == binding));

    /// <summary>Cars of this world, cheapest first.</summary>
    public ImmutableArray<CarsSkinModel> getSortedCarsSkinModels() =>
      carsSkinModels.OrderBy(c => c.price).ToImmutableArray();

    public void unlockPermanently() => unlockedPermanently.value = true;

    public bool canPlayLevel(LevelId level) => isUnlocked.value && level.value <= _levelsCompleted.value;

    /// <summary>A win counts the level and keeps its best star count.</summary>
    public void levelCompleted(LevelNumber level, LevelCompletedData data) {
      if (!data.won) return;
      if (level.value > _levelsCompleted.value) _levelsCompleted.value = level.value;
      var id = ((LevelId) level).value;
      if (id < stars.Length && data.stars > stars[id].value) stars[id].value = data.stars;
    }

    /// <summary>Stars the player needs for the car, from its CarUnlockCondition; 0 without one.</summary>
    public int carRequiredStars(CarSprites car) {
      var condition = car.GetComponent<CarUnlockCondition>();
      return condition ? condition.starCount : 0;
    }

    /// <summary>A car is open when it is unlocked or its required stars are collected in this world.</summary>
    public bool isCarUnlocked(CarSprites car) =>
      carsSkinModels.Any(c => c.prefab == car && c.isUnlocked.value) ||
      (car.GetComponent<CarUnlockCondition>() && totalStars.value >= carRequiredStars(car));

    public static int countLevelsCompleted(IEnumerable<WorldModel> worlds) =>
      worlds.Sum(w => w.levelsCompleted.value);

    /// <summary>One model per world of the game data, each following the one before it.</summary>
    public static ImmutableArray<WorldModel> createAll(DataForGameType data, ImmutableArray<CarsSkinModel> cars) {
      var builder = ImmutableArray.CreateBuilder<WorldModel>();
      var previous = F.none<WorldModel>();
      foreach (var binding in data.worlds) {
        var model = new WorldModel(binding, previous, cars);
        builder.Add(model);
        previous = F.some(model);
      }
      return builder.ToImmutable();
    }

    public override string ToString() => $"{nameof(WorldModel)}[{name}, completed: {_levelsCompleted.value}]";
  }
}
