using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  /// <summary>Energy (fuel) as "current/max" with a buy button that asks for the shop.</summary>
  public class GameEnergyView : MonoBehaviour {
    [SerializeField] Text energy;
    [SerializeField] UIClickForwarder buyEnergy;

    /// <summary>True asks to change to the shop's energy tab.</summary>
    public IObservable<bool> onBuyEnergyClicked => buyEnergy.onClick.map(_ => true);

    public GameEnergyView init(IRxVal<int> currentFuel, int maxFuel) {
      currentFuel.subscribe(f => energy.text = $"{f}/{maxFuel}");
      return this;
    }
  }
}
