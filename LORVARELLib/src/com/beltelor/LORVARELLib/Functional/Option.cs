using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>A value that may be missing. default(Option) is None.</summary>
  public readonly struct Option<A> : IEquatable<Option<A>> {
    public static readonly Option<A> None = new Option<A>();

    readonly A value;
    public readonly bool isSome;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public bool isNone => !isSome;

    public A get => isSome ? value : throw new InvalidOperationException($"#get on {this}");

    /// <summary>The value without a check: default(A) for None.</summary>
    public A __unsafeGetValue => value;

    public A getOrElse(A a) => isSome ? value : a;
    public A getOrElse(Fn<A> a) => isSome ? value : a();

    public B fold<B>(B ifNone, Fn<A, B> ifSome) => isSome ? ifSome(value) : ifNone;
    public B fold<B>(Fn<B> ifNone, Fn<A, B> ifSome) => isSome ? ifSome(value) : ifNone();

    public void voidFold(Act ifNone, Act<A> ifSome) {
      if (isSome) ifSome(value); else ifNone();
    }

    public Option<B> map<B>(Fn<A, B> f) => isSome ? new Option<B>(f(value)) : Option<B>.None;
    public Option<B> flatMap<B>(Fn<A, Option<B>> f) => isSome ? f(value) : Option<B>.None;
    public Option<A> filter(Fn<A, bool> predicate) => isSome && predicate(value) ? this : None;
    /// <summary>This option when keep is true, else None.</summary>
    public Option<A> filter(bool keep) => keep ? this : None;
    public bool exists(Fn<A, bool> predicate) => isSome && predicate(value);
    public bool exists(A a) => isSome && EqualityComparer<A>.Default.Equals(value, a);

    /// <summary>Runs f on the value if there is one; gives this option back.</summary>
    public Option<A> tap(Act<A> f) {
      if (isSome) f(value);
      return this;
    }

    public Either<L, A> toRight<L>(L left) =>
      isSome ? new Either<L, A>(value) : new Either<L, A>(left);

    public Enumerator GetEnumerator() => new Enumerator(this);

    /// <summary>Lets `foreach (var a in opt)` run its body once when the value is there.</summary>
    public struct Enumerator {
      readonly Option<A> opt;
      bool done;

      public Enumerator(Option<A> opt) {
        this.opt = opt;
        done = false;
      }

      public A Current => opt.value;

      public bool MoveNext() {
        if (done || opt.isNone) return false;
        done = true;
        return true;
      }
    }

    /// <summary>`a || b` gives a when it is Some, else b.</summary>
    public static Option<A> operator |(Option<A> a, Option<A> b) => a.isSome ? a : b;
    public static bool operator true(Option<A> o) => o.isSome;
    public static bool operator false(Option<A> o) => o.isNone;

    public bool Equals(Option<A> other) =>
      isSome == other.isSome && (isNone || EqualityComparer<A>.Default.Equals(value, other.value));
    public override bool Equals(object obj) => obj is Option<A> o && Equals(o);
    public override int GetHashCode() => isSome ? EqualityComparer<A>.Default.GetHashCode(value) : 0;

    public override string ToString() => isSome ? $"Some({value})" : "None";
  }

  public static class OptionExts {
    public static Option<A> some<A>(this A a) => new Option<A>(a);

    /// <summary>None when the reference is null (or a destroyed engine object).</summary>
    public static Option<A> opt<A>(this A a) where A : class => F.opt(a);

    public static Option<A> opt<A>(this bool condition, A a) => condition ? new Option<A>(a) : Option<A>.None;
    public static Option<A> opt<A>(this bool condition, Fn<A> a) => condition ? new Option<A>(a()) : Option<A>.None;

    public static Option<A> flatten<A>(this Option<Option<A>> opt) => opt.isSome ? opt.get : Option<A>.None;

    public static Option<Tpl<A, B>> zip<A, B>(this Option<A> a, Option<B> b) =>
      a.isSome && b.isSome ? new Option<Tpl<A, B>>(F.t(a.get, b.get)) : Option<Tpl<A, B>>.None;
  }
}
