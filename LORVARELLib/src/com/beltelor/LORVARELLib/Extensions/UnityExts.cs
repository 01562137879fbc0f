using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class GameObjectExts {
    /// <summary>The object's component of type A, added first if it has none.</summary>
    public static A EnsureComponent<A>(this GameObject go) where A : Component {
      var c = go.GetComponent<A>();
      return c ? c : go.AddComponent<A>();
    }

    /// <summary>Clicks on the object (through its UIClickForwarder).</summary>
    public static IObservable<Unit> uiClick(this GameObject go) => go.EnsureComponent<UIClickForwarder>().onClick;

    /// <summary>Sets the layer of the object and all its children.</summary>
    public static void setLayerRecursively(this GameObject go, int layer) {
      go.layer = layer;
      foreach (Transform child in go.transform) child.gameObject.setLayerRecursively(layer);
    }
  }

  public static class ObjectExts {
    /// <summary>
    /// A copy of the prefab; with a parent it is placed under it (keeping local values), then moved
    /// to the position and rotation when given.
    /// </summary>
    public static A clone<A>(
      this A prefab, Vector3? position = null, Quaternion? rotation = null, Transform parent = null
    ) where A : Object {
      var a = Object.Instantiate(prefab);
      var t = a is GameObject go ? go.transform : (a as Component)?.transform;
      if (t) {
        if (parent) t.SetParent(parent, false);
        if (position.HasValue) t.position = position.Value;
        if (rotation.HasValue) t.rotation = rotation.Value;
      }
      return a;
    }

    /// <summary>Keeps the object (a component's whole object) across scene loads.</summary>
    public static A dontDestroyOnLoad<A>(this A a) where A : Object {
      Object.DontDestroyOnLoad(a is Component c ? c.gameObject : a);
      return a;
    }
  }

  public static class TransformExts {
    /// <summary>Sets the local scale's given axes; the others keep their value.</summary>
    public static void setScale(
      this Transform t, Option<float> x = default, Option<float> y = default, Option<float> z = default
    ) {
      var s = t.localScale;
      t.localScale = new Vector3(x.getOrElse(s.x), y.getOrElse(s.y), z.getOrElse(s.z));
    }
  }

  public static class ImageExts {
    /// <summary>Shows the whole texture as the sprite, pivot in the middle.</summary>
    public static void replaceSpriteTexture(this Image image, Texture2D texture) =>
      image.sprite = wholeSprite(texture);
    public static void replaceSpriteTexture(this SpriteRenderer renderer, Texture2D texture) =>
      renderer.sprite = wholeSprite(texture);

    static Sprite wholeSprite(Texture2D t) => Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
  }

  public static class PointerEventDataExts {
    /// <summary>The event's screen point in the rect's local space.</summary>
    public static Vector2 screenPointToLocalPointInRectangle(this PointerEventData data, RectTransform rect) {
      RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, data.position, data.pressEventCamera, out var local);
      return local;
    }
  }

  public static class ColorExts {
    public static Color withAlpha(this Color c, float alpha) => new Color(c.r, c.g, c.b, alpha);
  }

  public static class GraphicExts {
    public static void applyAlpha(this Graphic g, float alpha) => g.color = g.color.withAlpha(alpha);
  }

  public static class IntExts {
    /// <summary>The remainder in 0..b-1, also for negative a: (-1).modPositive(15) is 14.</summary>
    public static int modPositive(this int a, int b) {
      var r = a % b;
      return r < 0 ? r + b : r;
    }
  }

  public static class AnyExts {
    /// <summary>Names a value whose computation is only needed for its side effects.</summary>
    public static void forSideEffects<A>(this A a) {}

    public static CastBuilder<A> cast<A>(this A a) => new CastBuilder<A>(a);
  }

  /// <summary>`a.cast().to&lt;B&gt;()`: a as B, failing with a clear message when it is not one.</summary>
  public readonly struct CastBuilder<A> {
    readonly A a;
    public CastBuilder(A a) { this.a = a; }

    public B to<B>() where B : A {
      if (a is B b) return b;
      throw new System.InvalidCastException($"Can't cast {a} ({a?.GetType()}) to {typeof(B)}");
    }
  }
}
