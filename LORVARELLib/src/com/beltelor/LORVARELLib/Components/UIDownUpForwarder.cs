/*
 * Each press and each release on this object becomes one Unit pushed to its own subject, so
 * subscribers see them as separate streams; nothing is kept between events.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Components {
  /// <summary>Turns the engine's pointer down and up on this object into streams.</summary>
  public class UIDownUpForwarder : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    readonly Subject<Unit> _onDown = new Subject<Unit>(), _onUp = new Subject<Unit>();
    public IObservable<Unit> onDown => _onDown;
    public IObservable<Unit> onUp => _onUp;

    public void OnPointerDown(PointerEventData eventData) => _onDown.push(F.unit);
    public void OnPointerUp(PointerEventData eventData) => _onUp.push(F.unit);
  }
}
