using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.Utils {
  /// <summary>
  /// Shrinks the object to downScale times its own scale while pressed and restores it on release.
  /// </summary>
  public class UIDownScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IMB_Awake, IMB_OnDisable {
    [SerializeField] float downScale = 0.9f;
    Vector3 originalScale = Vector3.one;

    public void Awake() => originalScale = transform.localScale;

    public void pointerDown() => transform.localScale = originalScale * downScale;
    public void pointerUp() => transform.localScale = originalScale;

    public void OnPointerDown(PointerEventData eventData) => pointerDown();
    public void OnPointerUp(PointerEventData eventData) => pointerUp();
    public void OnDisable() => pointerUp();
  }
}
