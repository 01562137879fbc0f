using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.animations {
  /// <summary>
  /// Pulses the object's scale around its starting scale by amplitude, on unscaled time. The time
  /// shift moves the pulse in time, so objects with different shifts pulse out of step.
  /// </summary>
  public class SinusoidScale : MonoBehaviour, IMB_Awake, IMB_Update {
    [SerializeField] Vector3 amplitude = new Vector3(0.1f, 0.1f, 0);
    [SerializeField] float cyclesPerSecond = 1;

    float timeShift;
    Vector3 startScale;

    public void setTimeShift(float shift) => timeShift = shift;

    public void Awake() => startScale = transform.localScale;

    public void Update() =>
      transform.localScale =
        startScale + amplitude * Mathf.Sin((Time.unscaledTime + timeShift) * cyclesPerSecond * 2 * Mathf.PI);
  }
}
