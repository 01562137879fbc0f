using UnityEngine;

namespace Assets.MiniScripts.Util {
  /// <summary>
  /// Tweens a component's colour from its original colour to targetColor and back, over duration
  /// seconds each way, while enabled. Subclasses read and write the colour of their component.
  /// </summary>
  public abstract class TweenColorBase<T> : MonoBehaviour where T : Component {
    [SerializeField] protected Color targetColor = Color.white;
    [SerializeField] protected float duration = 1;
    [SerializeField] protected bool loop = true;
    [SerializeField] protected bool useStartColor;
    [SerializeField] protected Color startColor = Color.white;

    protected T component;
    protected Color originalColor;
    float elapsed;

    protected abstract Color setColor(Color color = new Color());
    protected abstract Color setOriginalColor();
    protected abstract Color getComponentColor();

    public void Awake() {
      component = GetComponent<T>();
      originalColor = setOriginalColor();
    }

    public void OnEnable() => elapsed = 0;

    public void Update() {
      if (duration <= 0) return;
      elapsed += Time.deltaTime;
      var phase = elapsed / duration;
      if (!loop && phase >= 2) { setColor(originalColor); enabled = false; return; }
      var f = phase % 2;
      setColor(Color.Lerp(originalColor, targetColor, f <= 1 ? f : 2 - f));
    }

    public void OnDisable() { if (component) setColor(originalColor); }
  }
}
