using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Data {
  public enum Gender : byte { Male = 0, Female = 1 }

  public static class Gender_ {
    /// <summary>Stored as one byte; other byte values don't read back.</summary>
    public static readonly ISerializedRW<Gender> serializedRW = SerializedRW.map(
      SerializedRW.byteRW,
      b => b == (byte) Gender.Male || b == (byte) Gender.Female ? F.some((Gender) b) : F.none<Gender>(),
      g => (byte) g
    );
  }
}
