using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class IEnumerableExts {
    /// <summary>The elements' strings joined with separator, e.g. "[a, b]".</summary>
    public static string mkStringEnum<A>(
      this IEnumerable<A> e, string separator = ", ", string start = "[", string end = "]"
    ) => start + mkString(e, separator) + end;

    public static string mkString<A>(this IEnumerable<A> e, string separator) {
      var sb = new StringBuilder();
      var first = true;
      foreach (var a in e) {
        if (!first) sb.Append(separator);
        sb.Append(a);
        first = false;
      }
      return sb.ToString();
    }

    public static string mkString<A>(this IEnumerable<A> e, char separator) => e.mkString(separator.ToString());

    /// <summary>The elements followed by a.</summary>
    public static IEnumerable<A> Concat<A>(this IEnumerable<A> e, A a) => e.Append(a);

    /// <summary>For logs: the elements in brackets, or "null".</summary>
    public static string asDebugString<A>(this IEnumerable<A> e) => e == null ? "null" : e.mkStringEnum();

    /// <summary>The first Some that f gives, or None.</summary>
    public static Option<B> collectFirst<A, B>(this IEnumerable<A> e, Fn<A, Option<B>> f) {
      foreach (var a in e) {
        var b = f(a);
        if (b.isSome) return b;
      }
      return Option<B>.None;
    }

    /// <summary>The first element that matches, or None.</summary>
    public static Option<A> find<A>(this IEnumerable<A> e, Fn<A, bool> predicate) {
      foreach (var a in e) if (predicate(a)) return a.some();
      return Option<A>.None;
    }

    public static Dictionary<K, V> toDict<A, K, V>(this IEnumerable<A> e, Fn<A, K> key, Fn<A, V> value) =>
      e.ToDictionary(a => key(a), a => value(a));

    public static Dictionary<K, V> toDict<K, V>(this IEnumerable<KeyValuePair<K, V>> e) =>
      e.ToDictionary(kv => kv.Key, kv => kv.Value);
  }

  public static class IListExts {
    /// <summary>The element at index; out of range fails with the index and the count.</summary>
    public static A a<A>(this IList<A> list, int index) {
      if (index < 0 || index >= list.Count)
        throw new System.ArgumentOutOfRangeException(nameof(index), $"Index {index} is out of range for {list.Count} elements");
      return list[index];
    }

    /// <summary>The element at index, or None when out of range.</summary>
    public static Option<A> get<A>(this IList<A> list, int index) =>
      index >= 0 && index < list.Count ? list[index].some() : Option<A>.None;

    /// <summary>A random element, or None for an empty list.</summary>
    public static Option<A> random<A>(this IList<A> list) =>
      list.randomIndex().map(i => list[i]);

    /// <summary>A random index, or None for an empty list.</summary>
    public static Option<int> randomIndex<A>(this IList<A> list) =>
      list.Count == 0 ? Option<int>.None : UnityEngine.Random.Range(0, list.Count).some();

    /// <summary>Like Any, with an index loop (no enumerator); a null list has none.</summary>
    public static bool anyGCFree<A>(this IList<A> list, Fn<A, bool> predicate) {
      if (list == null) return false;
      for (var i = 0; i < list.Count; i++) if (predicate(list[i])) return true;
      return false;
    }
  }

  public static class ArrayExts {
    public static B[] map<A, B>(this A[] arr, Fn<A, B> f) {
      var res = new B[arr.Length];
      for (var i = 0; i < arr.Length; i++) res[i] = f(arr[i]);
      return res;
    }
  }

  public static class IDictionaryExts {
    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) =>
      dict.TryGetValue(key, out var v) ? v.some() : Option<V>.None;
  }
}
