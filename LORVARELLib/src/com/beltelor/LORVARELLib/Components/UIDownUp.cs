using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Components {
  /// <summary>Holds whether the pointer is pressed on this object, for code that polls.</summary>
  public class UIDownUp : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public bool isDown { get; private set; }

    public void OnPointerDown(PointerEventData eventData) => isDown = true;
    public void OnPointerUp(PointerEventData eventData) => isDown = false;
  }
}
