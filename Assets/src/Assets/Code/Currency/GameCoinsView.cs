/*
 * Wires reactive coin and banner values to the UI once init runs, and passes the buy button's
 * clicks out; init returns the view so it can be chained.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  /// <summary>The coin count with its buy button, and the free-coins banner while it is offered.</summary>
  public class GameCoinsView : MonoBehaviour {
    [SerializeField] Text coins;
    [SerializeField] UIClickForwarder buyCoins;
    [SerializeField] GameObject freeCoinsBanner;

    public IObservable<Unit> onBuyCoinsClicked => buyCoins.onClick;

    public GameCoinsView init(IRxVal<int> coins, IRxVal<bool> showFreeCoinsBanner) {
      coins.subscribe(c => this.coins.text = c.ToString());
      // The banner may be left unset, in which case the show flag is ignored.
      showFreeCoinsBanner.subscribe(show => { if (freeCoinsBanner) freeCoinsBanner.SetActive(show); });
      return this;
    }
  }
}
