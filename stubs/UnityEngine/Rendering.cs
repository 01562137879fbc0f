// Stand-in for the Unity engine's rendering (Renderer, SpriteRenderer, MeshRenderer, MeshFilter,
// Mesh, Material, Texture, Texture2D, Sprite, Camera, RenderSettings, GUI): keeps the values code sets,
// draws nothing.
namespace UnityEngine {
  public class Renderer : Component {
    public int sortingOrder;
    public string sortingLayerName = "Default";
    Material _sharedMaterial, _material;

    public Material sharedMaterial {
      get => _sharedMaterial;
      set { _sharedMaterial = value; _material = null; }
    }

    // As the engine's: the first read gives this renderer its own copy of the shared material.
    public Material material {
      get {
        if (_material == null && _sharedMaterial != null) _sharedMaterial = _material = new Material(_sharedMaterial);
        return _material;
      }
      set { _sharedMaterial = _material = value; }
    }

    public Material[] materials => material == null ? new Material[0] : new[] { material };
  }

  public class SpriteRenderer : Renderer {
    public Sprite sprite;
    public Color color = Color.white;
    public bool flipX, flipY;
  }

  public class MeshRenderer : Renderer { }

  public class MeshFilter : Component {
    public Mesh mesh, sharedMesh;
  }

  public class Mesh : Object { }

  public class Material : Object {
    public Color color = Color.white;

    public Material(Material source) { color = source.color; }

    // Every material stands for one with a main colour.
    public bool HasProperty(string name) => name == "_Color";
  }

  public class Texture : Object { }

  public class Texture2D : Texture {
    public static readonly Texture2D whiteTexture = new Texture2D(4, 4);

    public readonly int width, height;

    public Texture2D(int width, int height) { this.width = width; this.height = height; }
  }

  public class Sprite : Object {
    public Texture2D texture { get; private set; }

    // Rect and pivot place the sprite on its texture; nothing is drawn, so only the texture is kept.
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
  }

  public class Camera : Behaviour { }

  public enum FogMode { }

  public static class RenderSettings {
    public static Color fogColor;
    public static FogMode fogMode;
    public static float fogDensity, fogStartDistance, fogEndDistance;
  }

  public class GUIStyleState {
    public Texture2D background;
  }

  public class GUIStyle {
    public GUIStyleState normal = new GUIStyleState();
  }

  public class GUIContent {
    public static readonly GUIContent none = new GUIContent();
  }

  public static class GUI {
    public static Color color = Color.white;

    public static void Box(Rect position, GUIContent content, GUIStyle style) { }
  }
}
