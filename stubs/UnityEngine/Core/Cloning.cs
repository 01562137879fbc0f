// Stand-in for the Unity engine (Object.Instantiate): clones an object as the engine does through
// its serializer. A GameObject (or a component's GameObject) is cloned with its whole hierarchy and
// every component; fields are copied as the engine serializes them: public or [SerializeField]
// ones of serializable types (the engine's own component types keep all such fields), lists,
// arrays and [Serializable] classes deep-copied; references to objects inside the cloned hierarchy
// point at the clones. Awake and OnEnable follow once the clone is whole.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
  static class Cloning {
    const BindingFlags instanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

    internal static Object instantiate(
      Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation
    ) {
      var go = original as GameObject ?? (original as Component)?.gameObject;
      var map = new Dictionary<Object, Object>();
      if (ReferenceEquals(go, null)) {
        var copy = (Object) Activator.CreateInstance(original.GetType(), true);
        copyFields(original, copy, map);
        copy.name = original.name + "(Clone)";
        return copy;
      }
      EngineLoop.building++;
      GameObject clone;
      try {
        clone = cloneTree(go, null, map);
        foreach (var pair in map)
          if (pair.Key is Component c && !(c is Transform)) {
            copyFields(c, pair.Value, map);
            if (c is Behaviour b) ((Behaviour) pair.Value).enabled = b.enabled;
          }
        clone.name = go.name + "(Clone)";
        var t = clone.transform;
        if (parent == null || worldPositionStays) {
          t.position = position ?? go.transform.position;
          t.rotation = rotation ?? go.transform.rotation;
        }
        if (parent != null) t.SetParent(parent, worldPositionStays);
      }
      finally {
        EngineLoop.building--;
      }
      EngineLoop.syncTree(clone);
      return map[original];
    }

    // The objects and their components, no fields yet.
    static GameObject cloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
      var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag, _activeSelf = src.activeSelf };
      map[src] = dst;
      if (src.transform.GetType() != typeof(Transform)) dst.add(src.transform.GetType());
      dst.transform.copyFrom(src.transform);
      map[src.transform] = dst.transform;
      if (parent != null) dst.transform.SetParent(parent, false);
      foreach (var c in src.components.Skip(1)) map[c] = dst.add(c.GetType());
      foreach (var child in src.transform.children.ToList()) cloneTree(child.gameObject, dst.transform, map);
      return dst;
    }

    static void copyFields(object src, object dst, Dictionary<Object, Object> map) {
      for (var t = src.GetType(); t != null && t != typeof(object) && !engineBases.Contains(t); t = t.BaseType)
        foreach (var f in t.GetFields(instanceMembers | BindingFlags.DeclaredOnly))
          if (serialized(f)) f.SetValue(dst, copy(f.GetValue(src), map));
    }

    static bool serialized(FieldInfo f) =>
      !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) &&
      (f.IsPublic || f.IsDefined(typeof(SerializeField)) || isEngineType(f.DeclaringType)) &&
      serializable(f.FieldType);

    static bool isEngineType(Type t) => t.Assembly == typeof(Object).Assembly;

    static bool isSystemType(Type t) => t.Namespace != null && t.Namespace.StartsWith("System");

    // As the engine: values, objects, lists and arrays of those, the engine's structs, and
    // [Serializable] classes and structs of the game.
    static bool serializable(Type t) =>
      t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
      (t.IsArray ? serializable(t.GetElementType()) :
      t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? serializable(t.GetGenericArguments()[0]) :
      isEngineType(t) && t.IsValueType ||
      !isSystemType(t) && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false));

    static object copy(object value, Dictionary<Object, Object> map) {
      switch (value) {
        case null:
          return null;
        case Object o:
          return map.TryGetValue(o, out var clone) ? clone : o;
        case string _:
          return value;
        case Array a: {
          var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
          for (var i = 0; i < a.Length; i++) r.SetValue(copy(a.GetValue(i), map), i);
          return r;
        }
        case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>): {
          var r = (IList) Activator.CreateInstance(value.GetType());
          foreach (var e in list) r.Add(copy(e, map));
          return r;
        }
      }
      var t = value.GetType();
      if (t.IsPrimitive || t.IsEnum || isSystemType(t) || isEngineType(t) && t.IsValueType) return value;
      var result = t.IsValueType || t.GetConstructor(instanceMembers, Type.EmptyTypes) == null
        ? RuntimeHelpers.GetUninitializedObject(t)
        : Activator.CreateInstance(t, true);
      copyFields(value, result, map);
      return result;
    }
  }
}
