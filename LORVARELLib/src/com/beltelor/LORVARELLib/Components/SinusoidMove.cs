using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components {
  /// <summary>
  /// Moves the object back and forth along amplitude around its starting local position, or
  /// around customPos once that is set. Runs on unscaled time, so it keeps moving in paused menus.
  /// </summary>
  public class SinusoidMove : MonoBehaviour, IMB_Awake, IMB_Update {
    [SerializeField] Vector3 amplitude = new Vector3(0, 10, 0);
    [SerializeField] float cyclesPerSecond = 1;

    [System.NonSerialized] public Option<Vector3> customPos;
    Vector3 startPos;

    public void Awake() => startPos = transform.localPosition;

    public void Update() =>
      transform.localPosition =
        customPos.getOrElse(startPos) + amplitude * Mathf.Sin(Time.unscaledTime * cyclesPerSecond * 2 * Mathf.PI);
  }
}
