/*
 * Ties a subscription's lifetime to a GameObject: subscribeWhileAlive subscribes, then hands the
 * subscription to a DisposeOnDestroy component on that object, which ends every subscription it
 * holds when the engine destroys the object.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class IObservableExts {
    /// <summary>Subscribes until onDispose is destroyed.</summary>
    public static ISubscription subscribeWhileAlive<A>(this IObservable<A> obs, GameObject onDispose, Act<A> act) {
      var sub = obs.subscribe(act);
      // EnsureComponent reuses an existing DisposeOnDestroy, so several subscriptions on one
      // object share one list.
      onDispose.EnsureComponent<DisposeOnDestroy>().add(sub);
      return sub;
    }
  }

  /// <summary>Ends the subscriptions given to it when its object is destroyed.</summary>
  public class DisposeOnDestroy : MonoBehaviour {
    readonly List<ISubscription> subscriptions = new List<ISubscription>();

    public void add(ISubscription sub) => subscriptions.Add(sub);

    public void OnDestroy() {
      foreach (var s in subscriptions) s.unsubscribe();
      subscriptions.Clear();
    }
  }
}
