/*
 * Immutable pairs and triples with positional fields _1, _2 and _3; ua feeds a pair's fields to a
 * two-argument delegate.
 */
namespace com.beltelor.LORVARELLib.Functional {
  public readonly struct Tpl<A, B> {
    public readonly A _1;
    public readonly B _2;

    public Tpl(A _1, B _2) {
      this._1 = _1;
      this._2 = _2;
    }

    /// <summary>Unpacks the tuple into the arguments of f.</summary>
    public void ua(Act<A, B> f) => f(_1, _2);
    /// <summary>
    /// The form that returns a result: t(2, 3).ua((a, b) =&gt; a * b) gives 6.
    /// </summary>
    public C ua<C>(Fn<A, B, C> f) => f(_1, _2);

    public override string ToString() => $"({_1}, {_2})";
  }

  public readonly struct Tpl<A, B, C> {
    public readonly A _1;
    public readonly B _2;
    public readonly C _3;

    public Tpl(A _1, B _2, C _3) {
      this._1 = _1;
      this._2 = _2;
      this._3 = _3;
    }

    /// <summary>(a, b, c) becomes ((a, b), c).</summary>
    public Tpl<Tpl<A, B>, C> unflatten() => F.t(F.t(_1, _2), _3);

    public override string ToString() => $"({_1}, {_2}, {_3})";
  }
}
