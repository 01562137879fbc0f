namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>This value, that value, or both.</summary>
  public readonly struct These<A, B> {
    public readonly Option<A> thisValue;
    public readonly Option<B> thatValue;

    These(Option<A> thisValue, Option<B> thatValue) {
      this.thisValue = thisValue;
      this.thatValue = thatValue;
    }

    public These(A a, B b) : this(new Option<A>(a), new Option<B>(b)) {}
    public These(A a) : this(new Option<A>(a), Option<B>.None) {}

    public override string ToString() => $"These({thisValue}, {thatValue})";
  }

  /// <summary>`a.thiz().t()` gives a These holding only this value, both sides of one type.</summary>
  public readonly struct TheseThis<A> {
    public readonly A a;
    public TheseThis(A a) { this.a = a; }
    public These<A, A> t() => new These<A, A>(a);
  }

  public static class TheseExts {
    public static TheseThis<A> thiz<A>(this A a) => new TheseThis<A>(a);
  }
}
