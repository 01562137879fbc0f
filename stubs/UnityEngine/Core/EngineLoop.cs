// Stand-in for the Unity engine (its player loop): calls the message methods of MonoBehaviours by
// name, in the engine's order: Awake and OnEnable when an object becomes active in a loaded scene,
// Start before its first Update, FixedUpdate, Update and LateUpdate each frame, OnDisable when it
// goes inactive, OnDestroy when destroyed (OnValidate after a scene or prefab is built,
// SceneManagement.cs); Destroy takes effect at the end of the frame. An exception in a message is
// logged and the frame goes on, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  static class EngineLoop {
    // Every MonoBehaviour not destroyed, in creation order.
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    // While above 0 (a scene, prefab or clone being built) no Awake or OnEnable is sent; the
    // builder sends them once the whole hierarchy is in place.
    internal static int building;
    static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    // An instance method of that name, private ones of base classes too, as the engine finds them.
    internal static MethodInfo findMethod(Type type, string name) {
      if (methods.TryGetValue((type, name), out var found)) return found;
      MethodInfo m = null;
      for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
          .FirstOrDefault(mi => mi.Name == name);
      return methods[(type, name)] = m;
    }

    // Calls the message on the behaviour if it has it; the argument is passed when the method takes
    // one. A method returning IEnumerator (Start, for one) runs as a coroutine.
    internal static void send(MonoBehaviour b, string message, object arg = null) {
      var m = findMethod(b.GetType(), message);
      if (m == null) return;
      try {
        var result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
        if (result is IEnumerator routine && b.gameObject.live) Coroutines.start(b, routine);
      }
      catch (TargetInvocationException e) {
        Debug.LogException(e.InnerException);
      }
    }

    // Brings the behaviour's messages in line with its state: Awake once it is first active in a
    // loaded scene; OnEnable/OnDisable as "active and enabled" turns on/off. Coroutines stop when
    // its object goes inactive.
    internal static void sync(MonoBehaviour b) {
      if (building > 0 || b.destroyed) return;
      if (b.gameObject.live && !b.awoken) {
        b.awoken = true;
        send(b, "Awake");
      }
      if (b.destroyed) return;
      var on = b.gameObject.live && b.enabled;
      if (on && !b.enabledNow) {
        b.enabledNow = true;
        send(b, "OnEnable");
      }
      else if (!on && b.enabledNow) {
        b.enabledNow = false;
        send(b, "OnDisable");
      }
      if (!b.gameObject.live) Coroutines.stopAll(b);
    }

    // sync for every behaviour of the object and its descendants, parents first.
    internal static void syncTree(GameObject go) {
      if (building > 0) return;
      foreach (var g in go.selfAndDescendants().ToList())
        foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
          sync(b);
    }

    internal static void step(float deltaSeconds) {
      Time.beginFrame(deltaSeconds);
      SceneManager.runOperations();
      runStarts();
      while (Time.beginFixedStep()) {
        sendAll("FixedUpdate");
        Coroutines.resume(Coroutines.Stage.FixedUpdate);
      }
      sendAll("Update");
      Coroutines.resume(Coroutines.Stage.Update);
      sendAll("LateUpdate");
      destroyDue();
      Input.endFrame();
    }

    // Start for every active and enabled behaviour not started yet, again for those the Starts make.
    static void runStarts() {
      var any = true;
      while (any) {
        any = false;
        foreach (var b in behaviours.ToList())
          if (b.enabledNow && !b.started && !b.destroyed) {
            b.started = true;
            any = true;
            send(b, "Start");
          }
      }
    }

    static void sendAll(string message) {
      foreach (var b in behaviours.ToList())
        if (b.enabledNow && b.started && !b.destroyed) send(b, message);
    }

    internal static void destroyLater(Object obj, float due) => doomed.Add((obj, due));

    static void destroyDue() {
      var due = doomed.Where(d => d.due <= Time.time).ToList();
      doomed.RemoveAll(d => d.due <= Time.time);
      foreach (var d in due) destroyNow(d.obj);
    }

    internal static void destroyNow(Object obj) {
      if (!obj) return;
      switch (obj) {
        case GameObject go:
          destroyTree(go);
          break;
        case Transform t:
          Debug.LogError($"Can't destroy Transform component of '{t.name}'.");
          break;
        case Component c:
          if (c is MonoBehaviour b) {
            quit(new List<MonoBehaviour> { b });
            behaviours.Remove(b);
          }
          c.gameObject.components.Remove(c);
          c.destroyed = true;
          break;
        default:
          obj.destroyed = true;
          break;
      }
    }

    // Deactivates, then destroys, the object and its descendants, as the engine does.
    static void destroyTree(GameObject go) {
      var tree = go.selfAndDescendants().ToList();
      var scripts = tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
      quit(scripts);
      go.transform.detach();
      foreach (var g in tree) {
        foreach (var c in g.components) c.destroyed = true;
        g.destroyed = true;
        GameObject.all.Remove(g);
      }
      behaviours.RemoveAll(b => b.destroyed);
    }

    static void quit(List<MonoBehaviour> scripts) {
      foreach (var b in scripts) {
        Coroutines.stopAll(b);
        if (!b.enabledNow) continue;
        b.enabledNow = false;
        send(b, "OnDisable");
      }
      foreach (var b in scripts)
        if (b.awoken) send(b, "OnDestroy");
    }
  }
}
