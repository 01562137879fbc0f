using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

// IObservable and IObserver sit in the global namespace on purpose: many callers import both System
// (which on this framework has its own IObservable<T>/IObserver<T>) and
// com.beltelor.LORVARELLib.Reactive. Names of the global namespace are found before the imported
// ones, so `IObservable<A>` in those files means this type and is not ambiguous.

/// <summary>A stream of events; subscribe gets each event pushed after the call.</summary>
public interface IObservable<out A> {
  ISubscription subscribe(Act<A> onEvent);
}

/// <summary>Something events can be pushed into.</summary>
public interface IObserver<in A> {
  void push(A value);
}
