using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// Keeps released copies of a prefab (under parent, else under a hidden root) and hands them out
  /// again, under parent, before cloning new ones. T is GameObject or a component on the prefab's root.
  /// </summary>
  public class GameObjectPool<T> where T : Object {
    readonly T prefab;
    readonly Stack<T> free = new Stack<T>();
    readonly Transform parent, root;

    public GameObjectPool(string name, T prefab, Transform parent = null) {
      this.prefab = prefab;
      this.parent = parent;
      root = parent ? parent : new GameObject(name).dontDestroyOnLoad().transform;
    }

    static GameObject goOf(T t) => t is GameObject ? (GameObject) (Object) t : ((Component) (Object) t).gameObject;

    public T borrow() {
      while (free.Count > 0) {
        var t = free.Pop();
        if (!t) continue;
        var go = goOf(t);
        go.transform.SetParent(parent, false);
        go.SetActive(true);
        return t;
      }
      return prefab.clone(parent: parent);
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
