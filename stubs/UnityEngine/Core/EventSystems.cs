// Stand-in for the Unity engine (UnityEngine.EventSystems): pointer event data and the handler
// interfaces; the host sends the events (EngineHost.pointerDown, click, drag, ...) to an object's
// handlers as the engine's input module would.
namespace UnityEngine.EventSystems {
  public class UIBehaviour : MonoBehaviour { }

  public class BaseEventData { }

  public class PointerEventData : BaseEventData {
    public enum InputButton { Left }

    public Vector2 position;
    // None: the host's pointer is on an overlay canvas.
    public Camera pressEventCamera;
    public InputButton button = InputButton.Left;
  }

  public interface IEventSystemHandler { }

  public interface IPointerClickHandler : IEventSystemHandler {
    void OnPointerClick(PointerEventData eventData);
  }

  public interface IPointerDownHandler : IEventSystemHandler {
    void OnPointerDown(PointerEventData eventData);
  }

  public interface IPointerUpHandler : IEventSystemHandler {
    void OnPointerUp(PointerEventData eventData);
  }

  public interface IBeginDragHandler : IEventSystemHandler {
    void OnBeginDrag(PointerEventData eventData);
  }

  public interface IDragHandler : IEventSystemHandler {
    void OnDrag(PointerEventData eventData);
  }

  public interface IEndDragHandler : IEventSystemHandler {
    void OnEndDrag(PointerEventData eventData);
  }
}
