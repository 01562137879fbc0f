namespace com.beltelor.LORVARELLib.Reactive {
  /// <summary>An observable that is also an observer: pushed values go to every subscriber.</summary>
  public class Subject<A> : Observable<A>, IObserver<A> {
    public void push(A value) => submit(value);
  }
}
