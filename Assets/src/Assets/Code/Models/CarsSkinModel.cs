using System.Collections.Immutable;
using System.Linq;
using Assets.Code.GameType;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  /// <summary>One car: its prefab, price and saved unlock state.</summary>
  public class CarsSkinModel {
    public readonly CarSprites prefab;
    public readonly IRxRef<bool> _isUnlocked;
    public IRxVal<bool> isUnlocked => _isUnlocked;

    public CarsSkinModel(CarSprites prefab, bool unlockedByDefault) {
      this.prefab = prefab;
      _isUnlocked = PrefVal.player.boolean($"car-unlocked|{prefab.uniqueId}", unlockedByDefault).toRxRef();
    }

    public int price => prefab.price;
    public string title => prefab.title;

    public bool isFor(WorldBinding world) => prefab.types.ensureNotNull().Any(t => t.isFor(world));

    public void unlockPermanently() => _isUnlocked.value = true;

    /// <summary>
    /// Every car of the game data. Unlocked from the start: the additional default cars and, with
    /// FIRST_WORLD_AND_ADDITIONAL, the cars of the first world.
    /// </summary>
    public static ImmutableArray<CarsSkinModel> createAll(DataForGameType data) {
      var firstWorld = data.worlds.ensureNotNull().FirstOrDefault();
      return data.availableCars.carList.Select(car => new CarsSkinModel(car,
        data.additionalDefaultCars.Contains(car) ||
        (data.defaultCarsType == DataForGameType.DefaultCarsType.FIRST_WORLD_AND_ADDITIONAL
         && firstWorld != null && car.types.ensureNotNull().Any(t => t.isFor(firstWorld)))
      )).ToImmutableArray();
    }

    public override string ToString() => $"{nameof(CarsSkinModel)}[{title}, unlocked: {_isUnlocked.value}]";
  }
}
