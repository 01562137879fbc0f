using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// Keeps released copies of a prefab under a hidden root and hands them out again before
  /// cloning new ones. T is GameObject or a component on the prefab's root.
  /// </summary>
  public class GameObjectPool<T> where T : Object {
    readonly T prefab;
    readonly Stack<T> free = new Stack<T>();
    readonly Transform root;

    public GameObjectPool(string name, T prefab) {
      this.prefab = prefab;
      var go = new GameObject(name);
      Object.DontDestroyOnLoad(go);
      root = go.transform;
    }

    static GameObject goOf(T t) => t is GameObject go ? go : ((Component) (Object) t).gameObject;

    public T borrow() {
      while (free.Count > 0) {
        var t = free.Pop();
        if (!t) continue;
        var go = goOf(t);
        go.transform.SetParent(null, false);
        go.SetActive(true);
        return t;
      }
      return Object.Instantiate(prefab);
    }

    public void release(T t) {
      if (!t) return;
      var go = goOf(t);
      go.SetActive(false);
      go.transform.SetParent(root, false);
      free.Push(t);
    }
  }
}
