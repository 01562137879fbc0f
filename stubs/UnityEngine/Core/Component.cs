// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): parts of a
// GameObject; a MonoBehaviour gets its message methods called by name (EngineLoop.cs) and runs
// coroutines (Coroutines.cs).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class Component : Object {
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public override string name {
      get => gameObject.name;
      set => gameObject.name = value;
    }

    public bool CompareTag(string tag) => gameObject.CompareTag(tag);

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    // On its object or the nearest parent, among objects active in the hierarchy.
    public T GetComponentInParent<T>() {
      for (var t = transform; t != null; t = t.parent)
        if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found) return found;
      return default;
    }

    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

    public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

    // Fills results (cleared first) with the active ones.
    public void GetComponentsInChildren<T>(List<T> results) {
      results.Clear();
      results.AddRange(GetComponentsInChildren<T>());
    }
  }

  public class Behaviour : Component {
    bool _enabled = true;

    public bool enabled {
      get => _enabled;
      set {
        if (_enabled == value) return;
        _enabled = value;
        if (this is MonoBehaviour mb) EngineLoop.sync(mb);
      }
    }

    public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
  }

  public class MonoBehaviour : Behaviour {
    // Message state: Awake called, OnEnable called without a later OnDisable, Start called.
    internal bool awoken, enabledNow, started;

    // Runs the routine up to its first yield now; the rest follows the frames. Refused, as by the
    // engine, while the object is inactive.
    public Coroutine StartCoroutine(IEnumerator routine) {
      if (!gameObject.live) {
        Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
        return null;
      }
      return Coroutines.start(this, routine);
    }

    // Starts this behaviour's IEnumerator method of that name.
    public Coroutine StartCoroutine(string methodName) {
      return StartCoroutine((IEnumerator) EngineLoop.findMethod(GetType(), methodName).Invoke(this, null));
    }

    public void StopCoroutine(Coroutine routine) => Coroutines.stop(routine);
  }
}
