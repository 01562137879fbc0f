using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// Reports every water-layer trigger this body enters as a splash and shows the splash effect.
  /// </summary>
  public class WaterFloatSimple : MonoBehaviour {
    readonly Subject<Collider2D> _splash = new Subject<Collider2D>();
    public IObservable<Collider2D> splash => _splash;

    public void OnTriggerEnter2D(Collider2D c) {
      if (c.gameObject.layer != (int) SRLayers.Water) return;
      WaterSplash.spawn(transform.position, c.CompareTag("mud"));
      _splash.push(c);
    }
  }
}
