/*
 * Wraps an int level number with value-based equality, ordering, a next-level successor and an
 * implicit conversion to LevelId shifted down by one. Equality, hashing and comparison all use
 * only the int, so they agree with each other.
 */
using System;

namespace Assets.Code.Models {
  public struct LevelNumber : IEquatable<LevelNumber>, IComparable<LevelNumber> {
    public readonly int value;

    #region Auto generated equality functions

    public bool Equals(LevelNumber other) { return value == other.value; }
    /// <summary>
    /// Null or a boxed value of any other type compares unequal.
    /// </summary>
    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is LevelNumber && Equals((LevelNumber) obj);
    }

    public override int GetHashCode() { return value; }
    public static bool operator ==(LevelNumber left, LevelNumber right) { return left.Equals(right); }
    public static bool operator !=(LevelNumber left, LevelNumber right) { return !left.Equals(right); }

    #endregion

    public int CompareTo(LevelNumber other) { return value.CompareTo(other.value); }
    public static bool operator >=(LevelNumber left, LevelNumber right) { return left.CompareTo(right) >= 0; }
    public static bool operator <=(LevelNumber left, LevelNumber right) { return left.CompareTo(right) <= 0; }

    public LevelNumber(int value) { this.value = value; }

    public LevelNumber next => new LevelNumber(value + 1);

    public override string ToString() => $"LevelNumber({value})";

    /// <summary>
    /// Example: LevelNumber(3) converts to LevelId(2), and the default LevelNumber(0) gives
    /// LevelId(-1).
    /// </summary>
    public static implicit operator LevelId(LevelNumber ln) => new LevelId(ln.value - 1);
  }
}
