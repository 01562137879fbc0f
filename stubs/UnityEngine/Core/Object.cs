// Stand-in for the Unity engine (UnityEngine.Object): the base of every engine object; a destroyed
// object compares equal to null and is false as a bool; Instantiate clones (Cloning.cs), Destroy
// waits for the end of the frame.
using System.Linq;

namespace UnityEngine {
  public class Object {
    string _name = "";
    internal bool destroyed;

    public virtual string name {
      get => _name;
      set => _name = value;
    }

    public override string ToString() => $"{name} ({GetType().Name})";

    static bool alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

    public static implicit operator bool(Object o) => alive(o);

    public static bool operator ==(Object a, Object b) =>
      alive(a) || alive(b) ? ReferenceEquals(a, b) : true;

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T Instantiate<T>(T original) where T : Object =>
      (T) Cloning.instantiate(original, null, false, null, null);

    public static T Instantiate<T>(T original, Transform parent) where T : Object =>
      (T) Cloning.instantiate(original, parent, false, null, null);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
      (T) Cloning.instantiate(original, null, false, position, rotation);

    public static void Destroy(Object obj) => Destroy(obj, 0);

    // Destroyed at the end of the first frame whose Time.time reaches now + t.
    public static void Destroy(Object obj, float t) {
      if (alive(obj)) EngineLoop.destroyLater(obj, Time.time + t);
    }

    // Moves the object's root to the scene that no scene load unloads.
    public static void DontDestroyOnLoad(Object target) {
      var go = target as GameObject ?? (target as Component)?.gameObject;
      if (go) go.transform.root.gameObject.sceneData = SceneManagement.SceneManager.dontDestroyOnLoad;
    }

    // Components on GameObjects active in a loaded scene, in creation order.
    public static T FindObjectOfType<T>() where T : Object =>
      GameObject.all.ToList()
        .Where(go => go.live)
        .SelectMany(go => go.components.OfType<T>())
        .FirstOrDefault();
  }
}
