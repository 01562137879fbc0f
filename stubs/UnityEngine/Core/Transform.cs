// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform, RectTransformUtility,
// Space): the hierarchy of GameObjects and their position, rotation and scale, local and in the
// world, with real math. A RectTransform keeps its size; nothing lays it out.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public enum Space { World, Self }

  // Enumerates its children in order.
  public class Transform : Component, IEnumerable {
    Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();
    Vector3 _localPosition = Vector3.zero;
    Quaternion _localRotation = Quaternion.identity;
    Vector3 _localScale = Vector3.one;

    public Vector3 localPosition {
      get => _localPosition;
      set => _localPosition = value;
    }

    public Quaternion localRotation {
      get => _localRotation;
      set => _localRotation = value;
    }

    public Vector3 localScale {
      get => _localScale;
      set => _localScale = value;
    }

    public Vector3 localEulerAngles {
      get => _localRotation.eulerAngles;
      set => _localRotation = Quaternion.Euler(value);
    }

    public Vector3 position {
      get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
      set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
    }

    public Quaternion rotation {
      get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
      set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }

    public Vector3 eulerAngles {
      get => rotation.eulerAngles;
      set => rotation = Quaternion.Euler(value);
    }

    Vector3 lossyScale => _parent == null ? _localScale : mul(_parent.lossyScale, _localScale);

    public Vector3 right => rotation * Vector3.right;

    public Transform parent {
      get => _parent;
      set => SetParent(value);
    }

    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    public Transform root => _parent == null ? this : _parent.root;

    public void SetParent(Transform parent) => SetParent(parent, true);

    // With worldPositionStays the object keeps its place, rotation and size in the world.
    public void SetParent(Transform parent, bool worldPositionStays) {
      if (ReferenceEquals(parent, _parent)) return;
      var pos = position;
      var rot = rotation;
      var scale = lossyScale;
      var scene = root.gameObject.sceneData;
      _parent?.children.Remove(this);
      _parent = parent;
      if (parent == null) gameObject.sceneData = scene;
      else parent.children.Add(this);
      if (worldPositionStays) {
        position = pos;
        rotation = rot;
        _localScale = div(scale, parent == null ? Vector3.one : parent.lossyScale);
      }
      EngineLoop.syncTree(gameObject);
    }

    public void SetSiblingIndex(int index) {
      if (_parent == null) return;
      _parent.children.Remove(this);
      _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
    }

    public void SetAsFirstSibling() => SetSiblingIndex(0);

    public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z, Space.Self);

    public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) {
      var r = Quaternion.Euler(xAngle, yAngle, zAngle);
      if (relativeTo == Space.Self) _localRotation = _localRotation * r;
      else rotation = r * rotation;
    }

    public Vector3 TransformPoint(Vector3 point) {
      var inParent = _localPosition + _localRotation * mul(_localScale, point);
      return _parent == null ? inParent : _parent.TransformPoint(inParent);
    }

    public Vector3 InverseTransformPoint(Vector3 point) {
      var inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
      return div(Quaternion.Inverse(_localRotation) * (inParent - _localPosition), _localScale);
    }

    // World to local space, built from where the world's origin and axes land locally.
    public Matrix4x4 worldToLocalMatrix {
      get {
        var o = InverseTransformPoint(Vector3.zero);
        var x = InverseTransformPoint(Vector3.right) - o;
        var y = InverseTransformPoint(Vector3.up) - o;
        var z = InverseTransformPoint(Vector3.forward) - o;
        return new Matrix4x4 {
          m00 = x.x, m01 = y.x, m02 = z.x, m03 = o.x,
          m10 = x.y, m11 = y.y, m12 = z.y, m13 = o.y,
          m20 = x.z, m21 = y.z, m22 = z.z, m23 = o.z,
          m33 = 1
        };
      }
    }

    static Vector3 mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

    // A zero scale gives zero rather than infinity.
    static Vector3 div(Vector3 a, Vector3 b) => new Vector3(
      b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z
    );

    // Takes the local values (and a RectTransform's size) of another transform.
    internal virtual void copyFrom(Transform other) {
      _localPosition = other._localPosition;
      _localRotation = other._localRotation;
      _localScale = other._localScale;
    }

    internal void detach() => _parent?.children.Remove(this);

    // Takes the place of the transform it replaces (AddComponent<RectTransform>).
    internal void takeOver(Transform old) {
      copyFrom(old);
      _parent = old._parent;
      if (_parent != null) _parent.children[_parent.children.IndexOf(old)] = this;
      children.AddRange(old.children);
      foreach (var child in children) child._parent = this;
    }
  }

  public sealed class RectTransform : Transform {
    public Vector2 sizeDelta = Vector2.zero;

    // Centred on the pivot, which is the middle.
    public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

    internal override void copyFrom(Transform other) {
      base.copyFrom(other);
      if (other is RectTransform r) sizeDelta = r.sizeDelta;
    }
  }

  public static class RectTransformUtility {
    // With nothing rendered, screen points are taken as world points of the canvas, as on an
    // overlay canvas; so the camera is not needed.
    public static bool ScreenPointToLocalPointInRectangle(
      RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint
    ) {
      localPoint = rect.InverseTransformPoint(screenPoint);
      return true;
    }
  }
}
