// Stand-in for the Unity engine (UnityEngine.GameObject): a named object holding its components, the
// first of which is its Transform; active state with the messages it brings (EngineLoop.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public sealed class GameObject : Object {
    // Every GameObject not destroyed, in creation order.
    internal static readonly List<GameObject> all = new List<GameObject>();

    internal readonly List<Component> components = new List<Component>();
    // The scene of a root object; null for a prefab (EngineHost.prefab), which gets no messages.
    internal SceneData sceneData;
    internal bool _activeSelf = true;

    public int layer;
    public string tag = "Untagged";

    public GameObject() : this("New Game Object") { }

    public GameObject(string name) {
      this.name = name;
      sceneData = SceneManager.sceneForNew;
      attach(new Transform());
      all.Add(this);
    }

    public Transform transform => (Transform) components[0];

    public GameObject gameObject => this;

    public bool activeSelf => _activeSelf;

    public bool activeInHierarchy =>
      _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    internal bool inLoadedScene {
      get {
        var scene = transform.root.gameObject.sceneData;
        return scene != null && scene.isLoaded;
      }
    }

    // Whether its behaviours get messages now.
    internal bool live => activeInHierarchy && inLoadedScene;

    public void SetActive(bool value) {
      if (_activeSelf == value) return;
      _activeSelf = value;
      EngineLoop.syncTree(this);
    }

    public bool CompareTag(string tag) => this.tag == tag;

    public T AddComponent<T>() where T : Component => (T) add(typeof(T));

    // Adding a Transform kind (RectTransform) replaces the Transform, as the engine does.
    internal Component add(Type componentType) {
      var c = (Component) Activator.CreateInstance(componentType, true);
      if (c is Transform t) {
        t.takeOver(transform);
        components[0] = t;
        t.gameObject = this;
        return t;
      }
      attach(c);
      if (c is MonoBehaviour mb) EngineLoop.sync(mb);
      return c;
    }

    void attach(Component c) {
      c.gameObject = this;
      components.Add(c);
      if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
    }

    public T GetComponent<T>() {
      foreach (var c in components)
        if (c is T t) return t;
      return default;
    }

    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

    // Itself first, then its children depth first; objects inactive in the hierarchy are skipped
    // unless includeInactive.
    public T[] GetComponentsInChildren<T>(bool includeInactive) =>
      selfAndDescendants().Where(go => includeInactive || go.activeInHierarchy)
        .SelectMany(go => go.components.OfType<T>()).ToArray();

    internal IEnumerable<GameObject> selfAndDescendants() =>
      new[] { this }.Concat(transform.children.ToList().SelectMany(c => c.gameObject.selfAndDescendants()));

    // The first object with that name that is active in a loaded scene.
    public static GameObject Find(string name) =>
      all.FirstOrDefault(go => go.name == name && go.live);
  }
}
