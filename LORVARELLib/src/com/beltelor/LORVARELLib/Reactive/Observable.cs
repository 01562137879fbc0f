using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  /// <summary>
  /// Keeps its subscribers and hands each submitted event to them in subscription order.
  /// Subscribers added or removed during a submit take effect from the next event.
  /// </summary>
  public class Observable<A> : IObservable<A> {
    readonly List<Act<A>> subscribers = new List<Act<A>>();

    /// <summary>This stream seen only as an IObservable (so a Subject's push is not exposed).</summary>
    public IObservable<A> asObservable => this;

    public virtual ISubscription subscribe(Act<A> onEvent) {
      subscribers.Add(onEvent);
      return new Subscription(() => subscribers.Remove(onEvent));
    }

    protected void submit(A a) {
      foreach (var s in subscribers.ToArray()) s(a);
    }
  }

  /// <summary>An observable whose subscribe is given as a function (used by the operators).</summary>
  class AnonObservable<A> : IObservable<A> {
    readonly Fn<Act<A>, ISubscription> _subscribe;
    public AnonObservable(Fn<Act<A>, ISubscription> subscribe) { _subscribe = subscribe; }
    public ISubscription subscribe(Act<A> onEvent) => _subscribe(onEvent);
  }

  public static class Observable {
    static Subject<Unit> _everyFrame;

    /// <summary>An event on every engine frame (Update), for as long as the game runs.</summary>
    public static IObservable<Unit> everyFrame {
      get {
        if (_everyFrame == null) {
          var subject = new Subject<Unit>();
          _everyFrame = subject;
          ASync.EveryFrame(() => {
            subject.push(Unit._);
            return true;
          });
        }
        return _everyFrame;
      }
    }
  }
}
