// Stand-in for Smooth.Foundation (Smooth.Pools.ListPool): one shared pool of lists per element
// type. Borrow hands out a pooled empty list (or a new one when the pool is empty); Release
// clears the list and keeps it for the next Borrow.
using System.Collections.Generic;

namespace Smooth.Pools {
  public class ListPool<T> {
    public static readonly ListPool<T> Instance = new ListPool<T>();

    readonly Stack<List<T>> free = new Stack<List<T>>();

    ListPool() { }

    public List<T> Borrow() => free.Count > 0 ? free.Pop() : new List<T>();

    public void Release(List<T> list) {
      list.Clear();
      free.Push(list);
    }
  }
}
