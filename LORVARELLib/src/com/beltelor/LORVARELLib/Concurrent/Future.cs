using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// A value that arrives later, once. Handlers given to onComplete run when it arrives, or at
  /// once if it is already there.
  /// </summary>
  public sealed class Future<A> {
    Option<A> _value;
    List<Act<A>> listeners = new List<Act<A>>();

    internal Future() {}
    internal Future(A value) { _value = new Option<A>(value); }

    public Option<A> value => _value;
    public bool isCompleted => _value.isSome;

    /// <summary>A future and the promise that completes it.</summary>
    public static Future<A> async(out Promise<A> promise) {
      var f = new Future<A>();
      promise = new Promise<A>(f);
      return f;
    }

    internal bool tryComplete(A a) {
      if (isCompleted) return false;
      _value = new Option<A>(a);
      var ls = listeners;
      listeners = null;
      foreach (var l in ls) l(a);
      return true;
    }

    public void onComplete(Act<A> action) {
      if (isCompleted) action(_value.get);
      else listeners.Add(action);
    }

    /// <summary>Like onComplete, but the handler can be dropped before the value arrives.</summary>
    public ISubscription onCompleteCancellable(Act<A> action) {
      onComplete(action);
      return isCompleted ? Subscription.empty : new Subscription(() => listeners?.Remove(action));
    }

    public Future<B> map<B>(Fn<A, B> mapper) {
      var f = Future<B>.async(out var p);
      onComplete(a => p.complete(mapper(a)));
      return f;
    }

    /// <summary>
    /// Completes with the value if it arrives within the duration (on the context's clock), else
    /// with a Left holding the timeout.
    /// </summary>
    public Future<Either<FutureTimeout, A>> timeout(Duration duration, TimeContext tc) {
      if (isCompleted) return new Future<Either<FutureTimeout, A>>(new Either<FutureTimeout, A>(_value.get));
      var f = Future<Either<FutureTimeout, A>>.async(out var p);
      var timer = ASync.WithDelay(
        duration.seconds, () => p.tryComplete(new Either<FutureTimeout, A>(new FutureTimeout(duration))),
        ts: tc.timeScale
      );
      onComplete(a => {
        timer.unsubscribe();
        p.tryComplete(new Either<FutureTimeout, A>(a));
      });
      return f;
    }

    /// <summary>For `yield return`: waits until the future completes or maxWait of real time passed.</summary>
    public IEnumerator coroutineWait(Duration maxWait) {
      var end = Time.realtimeSinceStartup + maxWait.seconds;
      while (!isCompleted && Time.realtimeSinceStartup < end) yield return null;
    }

    public override string ToString() => $"Future({_value})";
  }

  public readonly struct FutureTimeout {
    public readonly Duration duration;
    public FutureTimeout(Duration duration) { this.duration = duration; }
    public override string ToString() => $"FutureTimeout({duration})";
  }

  /// <summary>The write side of a future.</summary>
  public sealed class Promise<A> {
    public readonly Future<A> future;
    internal Promise(Future<A> future) { this.future = future; }

    /// <summary>Completes the future; completing it twice is an error.</summary>
    public void complete(A a) {
      if (!future.tryComplete(a))
        throw new InvalidOperationException($"Can't complete {future} with {a}: already completed");
    }

    /// <summary>Completes the future unless it already is; returns whether this call completed it.</summary>
    public bool tryComplete(A a) => future.tryComplete(a);
  }

  public static class Future {
    /// <summary>A future completed by the given code, which gets its promise.</summary>
    public static Future<A> a<A>(Act<Promise<A>> body) {
      var f = Future<A>.async(out var p);
      body(p);
      return f;
    }

    public static Future<A> async<A>(out Promise<A> promise) => Future<A>.async(out promise);
    public static Future<A> successful<A>(A a) => new Future<A>(a);
    /// <summary>A future that never completes.</summary>
    public static Future<A> unfulfilled<A>() => new Future<A>();
  }

  public static class FutureExts {
    /// <summary>None until the future completes, then Some of its value.</summary>
    public static IRxVal<Option<A>> toRxVal<A>(this Future<A> f) {
      var rx = new RxRef<Option<A>>(f.value);
      f.onComplete(a => rx.value = a.some());
      return rx;
    }

    /// <summary>whileNotCompleted until the future completes, then follows the value it gave.</summary>
    public static IRxVal<A> toRxVal<A>(this Future<IRxVal<A>> f, A whileNotCompleted) =>
      f.toRxVal().flatMap(opt => opt.fold(() => RxVal.cached(whileNotCompleted), rx => rx));

    /// <summary>The future inside, or one that never completes for None.</summary>
    public static Future<A> extract<A>(this Option<Future<A>> opt) =>
      opt.fold(() => Future.unfulfilled<A>(), f => f);
  }
}
