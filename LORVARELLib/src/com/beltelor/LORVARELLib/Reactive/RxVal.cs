using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  /// <summary>
  /// A value that changes over time. subscribe calls the handler at once with the current value
  /// and then with every new value.
  /// </summary>
  public interface IRxVal<out A> : IObservable<A> {
    A value { get; }
  }

  /// <summary>An IRxVal that can be set; setting an equal value does not notify.</summary>
  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  public class RxRef<A> : IRxRef<A> {
    readonly Subject<A> changes = new Subject<A>();
    A _value;

    public RxRef(A initial) { _value = initial; }

    public A value {
      get => _value;
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        changes.push(value);
      }
    }

    public ISubscription subscribe(Act<A> onEvent) {
      var sub = changes.subscribe(onEvent);
      onEvent(_value);
      return sub;
    }

    public override string ToString() => $"RxRef({_value})";
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) => new RxRef<A>(value);
  }

  public static class RxVal {
    /// <summary>A value that never changes.</summary>
    public static IRxVal<A> cached<A>(A value) => new RxRef<A>(value);
  }

  public static class RxValOps {
    // Derived values follow their sources for as long as the sources live.

    public static IRxVal<B> map<A, B>(this IRxVal<A> src, Fn<A, B> mapper) {
      var rx = new RxRef<B>(mapper(src.value));
      src.subscribe(a => rx.value = mapper(a));
      return rx;
    }

    public static IRxVal<Tpl<A, B>> zip<A, B>(this IRxVal<A> a, IRxVal<B> b) {
      var rx = new RxRef<Tpl<A, B>>(F.t(a.value, b.value));
      a.subscribe(_ => rx.value = F.t(a.value, b.value));
      b.subscribe(_ => rx.value = F.t(a.value, b.value));
      return rx;
    }

    public static IRxVal<Tpl<A, B, C>> zip<A, B, C>(this IRxVal<A> a, IRxVal<B> b, IRxVal<C> c) {
      var rx = new RxRef<Tpl<A, B, C>>(F.t(a.value, b.value, c.value));
      Act update = () => rx.value = F.t(a.value, b.value, c.value);
      a.subscribe(_ => update());
      b.subscribe(_ => update());
      c.subscribe(_ => update());
      return rx;
    }

    /// <summary>Follows the value given by mapper for the current source value.</summary>
    public static IRxVal<B> flatMap<A, B>(this IRxVal<A> src, Fn<A, IRxVal<B>> mapper) {
      var rx = new RxRef<B>(mapper(src.value).value);
      var inner = Subscription.empty;
      src.subscribe(a => {
        inner.unsubscribe();
        inner = mapper(a).subscribe(b => rx.value = b);
      });
      return rx;
    }
  }
}
