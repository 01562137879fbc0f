// Stand-in for Smooth.Foundation (Smooth.Collections): the collection extension the game calls.
using System.Collections.Generic;

namespace Smooth.Collections {
  public static class ICollectionExtensions {
    // Adds every value, in order.
    public static void AddAll<T>(this ICollection<T> collection, IEnumerable<T> values) {
      foreach (var v in values) collection.Add(v);
    }
  }
}
