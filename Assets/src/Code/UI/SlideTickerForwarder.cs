/*
 * Sums horizontal drag movement and, on every drag event, emits the whole ticks passed and the
 * leftover distance, which carries over to the next event.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Code.UI {
  /// <summary>
  /// Turns horizontal drags into ticks: each tickDistance dragged emits (ticks, remaining distance),
  /// ticks positive to the right.
  /// </summary>
  public class SlideTickerForwarder : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    [SerializeField] float tickDistance = 50;
    readonly Subject<Tpl<int, float>> _onSlideTick = new Subject<Tpl<int, float>>();
    public IObservable<Tpl<int, float>> onSlideTick => _onSlideTick;
    float accumulated, lastX;

    public void OnBeginDrag(PointerEventData eventData) {
      accumulated = 0;
      lastX = eventData.position.x;
    }

    public void OnDrag(PointerEventData eventData) {
      accumulated += eventData.position.x - lastX;
      lastX = eventData.position.x;
      // The cast truncates toward zero, so the remainder keeps the drag's sign: with tickDistance
      // 50, 120 gives 2 ticks and 20 left, and -70 gives -1 tick and -20 left; 0 ticks are still
      // pushed.
      var ticks = (int) (accumulated / tickDistance);
      accumulated -= ticks * tickDistance;
      _onSlideTick.push(F.t(ticks, accumulated));
    }

    public void OnEndDrag(PointerEventData eventData) => accumulated = 0;
  }
}
