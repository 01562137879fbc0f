/*
 * Forces a character event on demand: forceEvent turns on a time-scale multiplier, pushes a unit
 * to onEventForced subscribers, and after waitForPlayerToRespondFirst gameplay seconds shows a
 * hint hand unless the player has clicked by then. clickEvent hides the hand, records the click
 * and turns the multiplier off, after which forceEvent does nothing. Disabling the component also
 * turns the multiplier off.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Cars {
  /// <summary>
  /// We need an object for forcing Chhota Events from within a button.
  /// It also sets the safety timeout.
  /// </summary>
  public class ChhotaEventForcer : MonoBehaviour, IMB_Awake, IMB_OnDisable {
    public IObservable<Unit> onEventForced => _onEventForced;
    readonly Subject<Unit> _onEventForced = new Subject<Unit>();
    readonly TimeScaleMultiplier timescale = TimeScaleMultiplier.a();

    #region Save settings
    [SerializeField] GameObject animatedHand;
    bool clicked;
    #endregion

    [SerializeField] float waitForPlayerToRespondFirst = 1.5f;

    public void Awake() {
      animatedHand.gameObject.SetActive(false);      
    }

    public void clickEvent() {
      animatedHand.gameObject.SetActive(false);
      clicked = true;
      timescale.active = false;
    }

    public void forceEvent() {
      if (clicked) return;
      // The delay runs in gameplay time and is tied to this component.
      ASync.WithDelay(waitForPlayerToRespondFirst, () => {
        if(!clicked)
          animatedHand.gameObject.SetActive(true);
      }, this, TimeScale.Gameplay);

      timescale.active = true;
      _onEventForced.push(F.unit);
    }

    public void OnDisable() {
      timescale.active = false;
    }
  }
}
