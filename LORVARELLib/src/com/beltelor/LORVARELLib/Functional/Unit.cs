namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>The type with one value: a result that carries no data.</summary>
  public readonly struct Unit {
    public static readonly Unit _ = new Unit();
    public override string ToString() => "()";
  }
}
