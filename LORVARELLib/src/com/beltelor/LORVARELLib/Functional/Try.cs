/*
 * Try holds a value or an exception, and success means only that the stored exception is null. As
 * a result, new Try<A>((Exception)null) counts as a success with a default value.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>The result of code that may throw: a value or the exception.</summary>
  public readonly struct Try<A> {
    readonly A _value;
    readonly Exception _exception;

    public Try(A value) {
      _value = value;
      _exception = null;
    }

    public Try(Exception exception) {
      _value = default;
      _exception = exception;
    }

    /// <summary>
    /// default(Try&lt;A&gt;) therefore reads as a success holding default(A).
    /// </summary>
    public bool isSuccess => _exception == null;
    public Option<A> value => isSuccess ? new Option<A>(_value) : Option<A>.None;
    public Option<Exception> exception => isSuccess ? Option<Exception>.None : new Option<Exception>(_exception);

    /// <summary>
    /// The sides are fixed: the exception goes on the left and the value on the right.
    /// </summary>
    public Either<Exception, A> toEither =>
      isSuccess ? new Either<Exception, A>(_value) : new Either<Exception, A>(_exception);

    public void voidFold(Act<A> onValue, Act<Exception> onException) {
      if (isSuccess) onValue(_value); else onException(_exception);
    }

    public override string ToString() => isSuccess ? $"Success({_value})" : $"Error({_exception})";
  }
}
