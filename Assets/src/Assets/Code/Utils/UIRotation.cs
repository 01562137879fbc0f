using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.Utils {
  /// <summary>
  /// Spins the object around z at speed degrees per second while rotate is on; a press turns it
  /// on and a release off.
  /// </summary>
  public class UIRotation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IMB_Update {
    [SerializeField] float speed = -360;
    public bool rotate;

    public void Update() {
      if (rotate) transform.Rotate(new Vector3(0, 0, speed * Time.unscaledDeltaTime));
    }

    public void OnPointerDown(PointerEventData eventData) => rotate = true;
    public void OnPointerUp(PointerEventData eventData) => rotate = false;
  }
}
