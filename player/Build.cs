// What the editor's saved scenes hold, made in code: objects, components and their serialized
// fields (private [SerializeField] ones too, set by reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player {
  public static class B {
    public const BindingFlags NONPUBLIC = BindingFlags.NonPublic;
    const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // A UI object (with a RectTransform) under parent.
    public static GameObject ui(string name, Transform parent, bool active = true) {
      var go = new GameObject(name);
      go.AddComponent<RectTransform>();
      if (parent != null) go.transform.SetParent(parent, false);
      if (!active) go.SetActive(false);
      return go;
    }

    public static T add<T>(Transform parent, string name) where T : Component => ui(name, parent).AddComponent<T>();

    // A drawn UI part: the component on a new UI object with a graphic (an Image unless it is one).
    public static Component part(string name, Transform parent, Type t) {
      var go = ui(name, parent);
      if (!typeof(UnityEngine.UI.Graphic).IsAssignableFrom(t)) go.AddComponent<UnityEngine.UI.Image>();
      return add(go, t);
    }

    public static Component add(GameObject go, Type t) =>
      (Component) typeof(GameObject).GetMethod(nameof(GameObject.AddComponent)).MakeGenericMethod(t).Invoke(go, null);

    static FieldInfo field(Type t, string name) {
      for (; t != null; t = t.BaseType) {
        var f = t.GetField(name, FIELDS);
        if (f != null) return f;
      }
      throw new MissingFieldException(name);
    }

    // Sets a field (public or private, of the type or a base); boxed structs are set in place.
    public static T set<T>(this T o, string name, object value) {
      field(o.GetType(), name).SetValue(o, value);
      return o;
    }

    public static object get(this object o, string name) => field(o.GetType(), name).GetValue(o);
    public static T get<T>(this object o, string name) => (T) o.get(name);

    // A value of a serializable type (a private nested struct too) with the named fields set.
    public static object make(Type t, params (string name, object value)[] values) {
      var o = Activator.CreateInstance(t, true);
      foreach (var (n, v) in values) o.set(n, v);
      return o;
    }

    public static Array array(Type element, IEnumerable items) {
      var list = items.Cast<object>().ToList();
      var a = Array.CreateInstance(element, list.Count);
      for (var i = 0; i < list.Count; i++) a.SetValue(list[i], i);
      return a;
    }

    public static readonly Sprite blankSprite = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 4, 4), Vector2.zero);

    static bool serialized(FieldInfo f) =>
      !f.IsInitOnly && !f.Name.Contains("<") && !f.IsDefined(typeof(NonSerializedAttribute)) &&
      (f.IsPublic || f.IsDefined(typeof(SerializeField)));

    static bool has(FieldInfo f, string attribute) => f.GetCustomAttributes().Any(a => a.GetType().Name == attribute);

    static bool ours(Type t) => t.Assembly != typeof(Object).Assembly && !t.IsGenericType;

    // As the engine's deserializer (and an editor user) leaves a component: strings, arrays, lists
    // and [Serializable] values never null; missing art is blank; on a UI object, a missing part
    // (a GameObject, Transform or component field) is a new child named after the field, made
    // the same way (with a graphic; an abstract kind made as its first concrete one); a part whose
    // type is being made further up is that object; a field named *prefab* gets a prefab; a
    // [NotNull] ScriptableObject (sound info) is a new one with a blank clip.
    public static T fill<T>(T target, int depth = 4) {
      fill(target, (target as Component)?.transform as RectTransform, depth, new List<object>());
      return target;
    }

    static void fill(object target, Transform home, int depth, List<object> chain) {
      chain.Add(target);
      for (var t = target.GetType(); t != null && ours(t); t = t.BaseType)
        foreach (var f in t.GetFields(FIELDS).Where(serialized)) {
          var v = f.GetValue(target);
          var made = v == null || v is Object o && !o ? value(f, home, depth, chain) : v;
          if (made == null) continue;
          if (made != v) f.SetValue(target, made);
          var mt = made.GetType();
          if (depth > 0 && !(made is Object) && ours(mt) && mt.IsDefined(typeof(SerializableAttribute)) && !mt.IsEnum) {
            fill(made, home, depth - 1, chain);
            if (mt.IsValueType) f.SetValue(target, made);
          }
        }
      chain.Remove(target);
    }

    static object value(FieldInfo f, Transform home, int depth, List<object> chain) {
      var ft = f.FieldType;
      var name = f.Name.TrimStart('_');
      if (ft == typeof(string)) return "";
      if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
      if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
      if (ft == typeof(Sprite)) return blankSprite;
      if (ft == typeof(Texture) || ft == typeof(Texture2D)) return Texture2D.whiteTexture;
      if (ft == typeof(AudioClip)) return new AudioClip();
      if (typeof(ScriptableObject).IsAssignableFrom(ft)) {
        if (!has(f, "NotNullAttribute") || ft.IsAbstract) return null;
        var so = Activator.CreateInstance(ft, true);
        if (so is Object soo) soo.name = name;
        if (so.GetType().GetField("clips") is FieldInfo clips) clips.SetValue(so, new[] { new AudioClip() });
        return so;
      }
      if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.IsPrimitive && !ft.IsEnum && !ft.IsGenericType &&
          ft.IsDefined(typeof(SerializableAttribute)))
        return ft.GetConstructor(FIELDS & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
          ? Activator.CreateInstance(ft, true) : RuntimeHelpers.GetUninitializedObject(ft);
      if (home == null || depth <= 0) return null;
      if (ft == typeof(GameObject)) return name.ToLower().Contains("prefab") ? EngineHost.prefab(() => ui(name, null)) : ui(name, home);
      if (ft == typeof(Transform) || ft == typeof(RectTransform)) return ui(name, home).transform;
      if (ft.IsAbstract) ft = ft.Assembly.GetTypes().FirstOrDefault(t => ft.IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType) ?? ft;
      if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.IsGenericType) {
        var up = chain.FirstOrDefault(ft.IsInstanceOfType);
        if (up != null) return up;
        Func<Transform, Component> build = parent => {
          var c = part(name, parent, ft);
          fill(c, c.transform, depth - 1, chain);
          return c;
        };
        if (!name.ToLower().Contains("prefab")) return build(home);
        Component made = null;
        EngineHost.prefab(() => (made = build(null)).gameObject);
        return made;
      }
      return null;
    }
  }
}
