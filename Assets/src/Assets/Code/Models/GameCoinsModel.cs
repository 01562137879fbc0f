using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  /// <summary>
  /// The player's coins. savedCoins is what is stored; rx is what the coin view shows (viewCoins),
  /// which may lag behind savedCoins while a reward animation runs. Setting coins sets both.
  /// </summary>
  public class GameCoinsModel {
    readonly PrefVal<int> saved = PrefVal.player.integer("coins");
    readonly IRxRef<int> _rx;
    public IRxVal<int> rx => _rx;
    public readonly IRxVal<bool> incentivizedAdAvailable;

    public GameCoinsModel(IRxVal<bool> incentivizedAdAvailable) {
      this.incentivizedAdAvailable = incentivizedAdAvailable;
      _rx = RxRef.a(saved.value);
    }

    public int savedCoins {
      get => saved.value;
      set => saved.value = value;
    }

    public int viewCoins {
      get => _rx.value;
      set => _rx.value = value;
    }

    public int coins {
      get => savedCoins;
      set {
        savedCoins = value;
        viewCoins = value;
      }
    }

    public override string ToString() => $"{nameof(GameCoinsModel)}({coins})";
  }
}
