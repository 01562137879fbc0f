using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Turns the engine's trigger-enter messages on this object into a stream.</summary>
  public class TriggerEnter2D : MonoBehaviour, IMB_OnTriggerEnter2D {
    public readonly Subject<Collider2D> triggerEnter = new Subject<Collider2D>();
    public void OnTriggerEnter2D(Collider2D c) => triggerEnter.push(c);
  }

  /// <summary>Turns the engine's trigger-exit messages on this object into a stream.</summary>
  public class TriggerExit2D : MonoBehaviour {
    public readonly Subject<Collider2D> triggerExit = new Subject<Collider2D>();
    public void OnTriggerExit2D(Collider2D c) => triggerExit.push(c);
  }

  /// <summary>
  /// Collision messages as streams: collisionEnter on enter only, collisionEnterStay on enter and
  /// on every stay.
  /// </summary>
  public class Collision2DObs : MonoBehaviour {
    readonly Subject<Collision2D> _collisionEnter = new Subject<Collision2D>();
    readonly Subject<Collision2D> _collisionEnterStay = new Subject<Collision2D>();
    public IObservable<Collision2D> collisionEnter => _collisionEnter;
    public IObservable<Collision2D> collisionEnterStay => _collisionEnterStay;

    public void OnCollisionEnter2D(Collision2D c) {
      _collisionEnter.push(c);
      _collisionEnterStay.push(c);
    }

    public void OnCollisionStay2D(Collision2D c) => _collisionEnterStay.push(c);
  }

  public class OnDisableObs : MonoBehaviour, IMB_OnDisable {
    readonly Subject<Unit> _onDisable = new Subject<Unit>();
    public IObservable<Unit> onDisable => _onDisable;
    public void OnDisable() => _onDisable.push(F.unit);
  }
}
