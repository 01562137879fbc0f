namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>Computes its value on the first read of get and keeps it.</summary>
  public class LazyVal<A> {
    readonly Fn<A> initializer;
    bool initialized;
    A value;

    public LazyVal(Fn<A> initializer) { this.initializer = initializer; }

    public A get {
      get {
        if (!initialized) {
          value = initializer();
          initialized = true;
        }
        return value;
      }
    }
  }
}
