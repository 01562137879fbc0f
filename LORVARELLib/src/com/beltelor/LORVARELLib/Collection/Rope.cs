/*
 * Joining a rope of arrays [1,2] and [3] with one of [4] gives three parts, and toArray returns
 * [1,2,3,4]; + copies only the list of array references, so the arrays themselves stay shared.
 */
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Collection {
  /// <summary>Arrays joined with `+` without copying; toArray copies them into one array.</summary>
  public sealed class Rope<A> {
    readonly IReadOnlyList<A[]> parts;
    Rope(IReadOnlyList<A[]> parts) { this.parts = parts; }

    public Rope(A[] array) : this(new[] { array }) {}

    public static Rope<A> operator +(Rope<A> a, Rope<A> b) {
      var parts = new List<A[]>(a.parts);
      parts.AddRange(b.parts);
      return new Rope<A>(parts);
    }

    public A[] toArray() {
      var list = new List<A>();
      foreach (var p in parts) list.AddRange(p);
      return list.ToArray();
    }
  }

  public static class Rope {
    public static Rope<A> a<A>(A[] array) => new Rope<A>(array);
  }
}
