using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  public static class ObservableOps {
    public static IObservable<B> map<A, B>(this IObservable<A> o, Fn<A, B> mapper) =>
      new AnonObservable<B>(onEvent => o.subscribe(a => onEvent(mapper(a))));

    public static IObservable<A> filter<A>(this IObservable<A> o, Fn<A, bool> predicate) =>
      new AnonObservable<A>(onEvent => o.subscribe(a => { if (predicate(a)) onEvent(a); }));

    /// <summary>Events of both streams.</summary>
    public static IObservable<A> join<A>(this IObservable<A> a, IObservable<A> b) =>
      new[] { a, b }.joinAll();

    public static IObservable<A> joinAll<A>(this IEnumerable<IObservable<A>> observables) {
      var list = observables.ToArray();
      return new AnonObservable<A>(onEvent => {
        var subs = list.Select(o => o.subscribe(onEvent)).ToArray();
        return new Subscription(() => { foreach (var s in subs) s.unsubscribe(); });
      });
    }

    /// <summary>Events of both streams, with their values dropped.</summary>
    public static IObservable<Unit> joinDiscard<A, B>(this IObservable<A> a, IObservable<B> b) =>
      a.map(_ => Unit._).join(b.map(_ => Unit._));

    /// <summary>
    /// Passes an event only if at least `duration` (on the given time scale) has passed since the
    /// last passed one; the first event always passes.
    /// </summary>
    public static IObservable<A> onceEvery<A>(
      this IObservable<A> o, Duration duration, TimeScale timeScale = TimeScale.Unity
    ) => new AnonObservable<A>(onEvent => {
      var last = Option<float>.None;
      return o.subscribe(a => {
        var now = timeScale.now();
        if (last.exists(l => now - l < duration.seconds)) return;
        last = now.some();
        onEvent(a);
      });
    });

    /// <summary>Gets the next event only, then unsubscribes.</summary>
    public static ISubscription subscribeForOneEvent<A>(this IObservable<A> o, Act<A> onEvent) {
      ISubscription sub = null;
      var done = false;
      sub = o.subscribe(a => {
        if (done) return;
        done = true;
        sub?.unsubscribe();
        onEvent(a);
      });
      if (done) sub.unsubscribe();
      return sub;
    }
  }
}
