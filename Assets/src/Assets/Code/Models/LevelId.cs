/*
 * Wraps a zero-based level index with value equality and an explicit conversion to the one-based
 * LevelNumber.
 */
using System;

namespace Assets.Code.Models {
  /// <summary>Zero-based index of a level in its world.</summary>
  public struct LevelId : IEquatable<LevelId> {
    public readonly int value;

    public LevelId(int value) { this.value = value; }

    public bool Equals(LevelId other) => value == other.value;
    /// <summary>
    /// A boxed LevelId compares by its index; any other object, or null, is unequal.
    /// </summary>
    public override bool Equals(object obj) => obj is LevelId && Equals((LevelId) obj);
    /// <summary>
    /// The index is its own hash, which matches Equals.
    /// </summary>
    public override int GetHashCode() => value;
    public static bool operator ==(LevelId left, LevelId right) => left.Equals(right);
    public static bool operator !=(LevelId left, LevelId right) => !left.Equals(right);

    /// <summary>LevelId(0) is LevelNumber(1).</summary>
    public static explicit operator LevelNumber(LevelId id) => new LevelNumber(id.value + 1);

    public override string ToString() => $"LevelId({value})";
  }
}
