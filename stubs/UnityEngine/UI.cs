// Stand-in for the Unity engine's UI (UnityEngine.UI: Graphic, Text, Image, Slider, InputField,
// Canvas): keeps the values code sets; draws and lays out nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
  public class Graphic : UIBehaviour {
    public Color color = Color.white;
    public bool raycastTarget = true;

    // Nothing is drawn, so there is no mesh to rebuild.
    public void SetVerticesDirty() { }
  }

  public class MaskableGraphic : Graphic { }

  public class Text : MaskableGraphic {
    public string text = "";
  }

  public class Image : MaskableGraphic {
    public Sprite sprite;
    public float fillAmount = 1;
  }

  public class Selectable : UIBehaviour { }

  public class Slider : Selectable {
    float _value;

    // Kept within the slider's range, 0 to 1.
    public float value {
      get => _value;
      set => _value = Mathf.Clamp01(value);
    }
  }

  public class InputField : Selectable {
    string _text = "";
    public Graphic placeholder;

    // As the engine's: the placeholder shows only while the text is empty.
    public string text {
      get => _text;
      set {
        _text = value ?? "";
        if (placeholder) placeholder.enabled = _text == "";
      }
    }
  }
}

namespace UnityEngine {
  public class Canvas : Behaviour {
    public int sortingOrder;
    public string sortingLayerName = "Default";
  }
}
