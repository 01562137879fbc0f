using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public static class NullExts {
    /// <summary>An empty array for null (fields the inspector never filled).</summary>
    public static A[] ensureNotNull<A>(this A[] arr) => arr ?? new A[0];
  }

  public static class F {
    public static readonly Unit unit = Unit._;

    public static Option<A> some<A>(A a) => new Option<A>(a);
    public static Option<A> none<A>() => Option<A>.None;

    /// <summary>None for null; engine objects that were destroyed count as null too.</summary>
    public static Option<A> opt<A>(A a) where A : class =>
      (a is UnityEngine.Object o ? o != null : a != null) ? new Option<A>(a) : Option<A>.None;

    /// <summary>Gives the lambda a delegate type, e.g. to pass it where an Action is expected.</summary>
    public static Action act(Action a) => a;

    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    public static Tpl<A, B, C> t<A, B, C>(A a, B b, C c) => new Tpl<A, B, C>(a, b, c);

    public static KeyValuePair<K, V> kv<K, V>(K key, V value) => new KeyValuePair<K, V>(key, value);

    public static LazyVal<A> lazy<A>(Fn<A> initializer) => new LazyVal<A>(initializer);

    public static These<A, B> these<A, B>(A a, B b) => new These<A, B>(a, b);

    public static Either<A, B> right<A, B>(B b) => new Either<A, B>(b);

    public static Try<Unit> doTry(Act action) {
      try {
        action();
        return new Try<Unit>(unit);
      }
      catch (Exception e) {
        return new Try<Unit>(e);
      }
    }
  }
}
