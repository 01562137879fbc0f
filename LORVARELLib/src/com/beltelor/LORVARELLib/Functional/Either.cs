/*
 * Either holds exactly one of two values, chosen by which constructor ran; isRight tells which,
 * and fold, map and voidFold call only the matching function. default(Either) is a Left holding a
 * default left value, since isRight starts false. EitherExts adds logging of the left side and
 * flattening of a nested Either.
 */
namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>Either a left value (usually an error) or a right value.</summary>
  public readonly struct Either<A, B> {
    readonly A _left;
    readonly B _right;
    public readonly bool isRight;

    public Either(A left) {
      _left = left;
      _right = default;
      isRight = false;
    }

    public Either(B right) {
      _left = default;
      _right = right;
      isRight = true;
    }

    public bool isLeft => !isRight;
    public Option<A> leftValue => isLeft ? new Option<A>(_left) : Option<A>.None;
    public Option<B> rightValue => isRight ? new Option<B>(_right) : Option<B>.None;

    public C fold<C>(Fn<A, C> onLeft, Fn<B, C> onRight) => isRight ? onRight(_right) : onLeft(_left);

    public void voidFold(Act<A> onLeft, Act<B> onRight) {
      if (isRight) onRight(_right); else onLeft(_left);
    }

    public Either<A, C> map<C>(Fn<B, C> f) =>
      isRight ? new Either<A, C>(f(_right)) : new Either<A, C>(_left);

    public Either<C, D> map<C, D>(Fn<A, C> onLeft, Fn<B, D> onRight) =>
      isRight ? new Either<C, D>(onRight(_right)) : new Either<C, D>(onLeft(_left));

    /// <summary>
    /// Lets a method returning Either&lt;A, B&gt; return a plain B; left values need the
    /// constructor.
    /// </summary>
    public static implicit operator Either<A, B>(B right) => new Either<A, B>(right);

    public override string ToString() => isRight ? $"Right({_right})" : $"Left({_left})";
  }

  public static class EitherExts {
    /// <summary>The right value; a left one is logged as an error with the message and gives None.</summary>
    public static Option<A> getOrLog<L, A>(this Either<L, A> e, string message) {
      foreach (var l in e.leftValue) Logger.Log.d.error($"{message}: {l}");
      return e.rightValue;
    }

    /// <summary>
    /// A Left outside stays a Left; a Right outside gives the inner Either as it is, so
    /// Right(Left(x)) becomes Left(x).
    /// </summary>
    public static Either<A, B> flatten<A, B>(this Either<A, Either<A, B>> e) =>
      e.fold(a => new Either<A, B>(a), inner => inner);
  }
}
