/*
 * Wraps one bool saying whether data collection is allowed, printed with its type name.
 */
namespace Assets.Code {
  public struct DataCollectionAllowed {
    public readonly bool value;

    public DataCollectionAllowed(bool value) { this.value = value; }

    public override string ToString() => $"{nameof(DataCollectionAllowed)}({value})";
  }
}
