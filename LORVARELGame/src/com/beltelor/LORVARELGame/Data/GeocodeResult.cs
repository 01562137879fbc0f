/*
 * Wraps a country code string with value equality, null-tolerant hashing and a serializer that
 * stores the code as a plain string. ConfigJsonWithURLAndCfgVer holds it as its optional
 * geocoding.
 */
using System;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Data {
  public struct GeocodeResult : IEquatable<GeocodeResult> {
    public readonly string countryCode;

    public GeocodeResult(string countryCode) {
      this.countryCode = countryCode;
    }

    public bool Equals(GeocodeResult other) {
      return string.Equals(countryCode, other.countryCode);
    }

    public override bool Equals(object obj) {
      return !ReferenceEquals(null, obj) && (obj is GeocodeResult && Equals((GeocodeResult) obj));
    }

    public override int GetHashCode() {
      // A null code hashes to 0, so default(GeocodeResult) can be used as a key.
      return countryCode != null ? countryCode.GetHashCode() : 0;
    }

    public static bool operator ==(GeocodeResult left, GeocodeResult right) {
      return left.Equals(right);
    }

    public static bool operator !=(GeocodeResult left, GeocodeResult right) {
      return !left.Equals(right);
    }

    public override string ToString() =>
      $"{nameof(GeocodeResult)}[" +
        $"{nameof(countryCode)}={countryCode}, " +
      "]";

    /// <summary>
    /// Reading always succeeds, because every stored string is wrapped in some as a country code.
    /// </summary>
    public static readonly ISerializedRW<GeocodeResult> serializedRW =
      SerializedRW.map(
        SerializedRW.str,
        s => new GeocodeResult(s).some(),
        geo => geo.countryCode
      );
  }
}
