using System;
using System.Text;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Data {
  /// <summary>The value read and how many bytes it took.</summary>
  public readonly struct DeserializeInfo<A> {
    public readonly A value;
    public readonly int bytesRead;

    public DeserializeInfo(A value, int bytesRead) {
      this.value = value;
      this.bytesRead = bytesRead;
    }
  }

  /// <summary>Writes values to bytes and reads them back from a position in a byte array.</summary>
  public interface ISerializedRW<A> {
    Rope<byte> serialize(A a);
    /// <summary>None when the bytes at startIndex do not hold a value.</summary>
    Option<DeserializeInfo<A>> deserialize(byte[] serialized, int startIndex);
  }

  public static class SerializedRW {
    class Lambda<A> : ISerializedRW<A> {
      readonly Fn<A, Rope<byte>> _serialize;
      readonly Fn<byte[], int, Option<DeserializeInfo<A>>> _deserialize;

      public Lambda(Fn<A, Rope<byte>> serialize, Fn<byte[], int, Option<DeserializeInfo<A>>> deserialize) {
        _serialize = serialize;
        _deserialize = deserialize;
      }

      public Rope<byte> serialize(A a) => _serialize(a);

      public Option<DeserializeInfo<A>> deserialize(byte[] serialized, int startIndex) {
        try { return _deserialize(serialized, startIndex); }
        catch (Exception) { return Option<DeserializeInfo<A>>.None; }
      }
    }

    static ISerializedRW<A> a<A>(
      Fn<A, Rope<byte>> serialize, Fn<byte[], int, Option<DeserializeInfo<A>>> deserialize
    ) => new Lambda<A>(serialize, deserialize);

    internal static readonly ISerializedRW<byte> byteRW = a(
      b => Rope.a(new[] { b }),
      (bytes, idx) => F.some(new DeserializeInfo<byte>(bytes[idx], 1))
    );

    static readonly ISerializedRW<int> intRW = a(
      i => Rope.a(BitConverter.GetBytes(i)),
      (bytes, idx) => F.some(new DeserializeInfo<int>(BitConverter.ToInt32(bytes, idx), 4))
    );

    static readonly ISerializedRW<long> longRW = a(
      l => Rope.a(BitConverter.GetBytes(l)),
      (bytes, idx) => F.some(new DeserializeInfo<long>(BitConverter.ToInt64(bytes, idx), 8))
    );

    /// <summary>UTF-8 text after its byte length; null is written as empty text.</summary>
    public static readonly ISerializedRW<string> str = a(
      s => {
        var bytes = Encoding.UTF8.GetBytes(s ?? "");
        return intRW.serialize(bytes.Length) + Rope.a(bytes);
      },
      (bytes, idx) => intRW.deserialize(bytes, idx).flatMap(len =>
        len.value < 0 || idx + 4 + len.value > bytes.Length
          ? F.none<DeserializeInfo<string>>()
          : F.some(new DeserializeInfo<string>(
            Encoding.UTF8.GetString(bytes, idx + 4, len.value), 4 + len.value
          ))
      )
    );

    /// <summary>The date and time as its binary form (ticks and kind).</summary>
    public static readonly ISerializedRW<DateTime> dateTime = map(
      longRW, l => F.some(DateTime.FromBinary(l)), d => d.ToBinary()
    );

    /// <summary>A flag byte (0 none, 1 some) followed by the value.</summary>
    public static ISerializedRW<Option<A>> opt<A>(ISerializedRW<A> rw) => a(
      o => o.fold(
        () => Rope.a(new byte[] { 0 }),
        v => Rope.a(new byte[] { 1 }) + rw.serialize(v)
      ),
      (bytes, idx) => {
        var flag = bytes[idx];
        if (flag == 0) return F.some(new DeserializeInfo<Option<A>>(Option<A>.None, 1));
        if (flag != 1) return F.none<DeserializeInfo<Option<A>>>();
        return rw.deserialize(bytes, idx + 1).map(i =>
          new DeserializeInfo<Option<A>>(F.some(i.value), i.bytesRead + 1)
        );
      }
    );

    /// <summary>Stores B as an A; reading fails when deserializeConversion gives None.</summary>
    public static ISerializedRW<B> map<A, B>(
      ISerializedRW<A> rw, Fn<A, Option<B>> deserializeConversion, Fn<B, A> serializeConversion
    ) => a(
      b => rw.serialize(serializeConversion(b)),
      (bytes, idx) => rw.deserialize(bytes, idx).flatMap(i =>
        deserializeConversion(i.value).map(b => new DeserializeInfo<B>(b, i.bytesRead))
      )
    );

    /// <summary>Both values, one after the other.</summary>
    public static ISerializedRW<Tpl<A, B>> and<A, B>(this ISerializedRW<A> aRW, ISerializedRW<B> bRW) => a(
      t => aRW.serialize(t._1) + bRW.serialize(t._2),
      (bytes, idx) => aRW.deserialize(bytes, idx).flatMap(ai =>
        bRW.deserialize(bytes, idx + ai.bytesRead).map(bi =>
          new DeserializeInfo<Tpl<A, B>>(F.t(ai.value, bi.value), ai.bytesRead + bi.bytesRead)
        )
      )
    );
  }
}
