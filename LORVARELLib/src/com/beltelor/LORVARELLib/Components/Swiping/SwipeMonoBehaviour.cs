using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Components.Swiping {
  public enum SwipeDirection : byte { Left, Right }

  /// <summary>
  /// A drag on this object that ends at least minDistance pixels away sideways, more sideways than
  /// up or down, is a swipe to the left or to the right.
  /// </summary>
  public class SwipeMonoBehaviour : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    [SerializeField] float minDistance = 50;

    readonly Subject<SwipeDirection> _swipe = new Subject<SwipeDirection>();
    public IObservable<SwipeDirection> swipe => _swipe;

    Vector2 dragStart;

    public void OnBeginDrag(PointerEventData eventData) => dragStart = eventData.position;

    // The engine sends begin and end of a drag only to objects that also take the drag itself.
    public void OnDrag(PointerEventData eventData) {}

    public void OnEndDrag(PointerEventData eventData) {
      var delta = eventData.position - dragStart;
      if (Mathf.Abs(delta.x) >= minDistance && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        _swipe.push(delta.x < 0 ? SwipeDirection.Left : SwipeDirection.Right);
    }
  }
}
