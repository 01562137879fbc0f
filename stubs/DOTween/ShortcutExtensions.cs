// Stand-in for DOTween (DG.Tweening.ShortcutExtensions, DOTweenModuleUI): the tweens the game
// starts on transforms, UI graphics and materials. Each one targets the object it is called on.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  public static class ShortcutExtensions {
    public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
      vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

    public static Tweener DOScale(this Transform target, float endValue, float duration) =>
      target.DOScale(new Vector3(endValue, endValue, endValue), duration);

    public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
      vector(target, () => target.position, v => target.position = snapping ? round(v) : v, endValue, duration);

    public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
      number(target, () => target.localPosition.y, y => {
        var p = target.localPosition;
        p.y = y;
        target.localPosition = p;
      }, endValue, duration);

    // FastBeyond360: the euler angles run to the end value as given, past 360 if it says so.
    public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
      vector(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);

    public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
      alpha(target, () => target.color, c => target.color = c, endValue, duration);

    public static Tweener DOFade(this Material target, float endValue, float duration) =>
      alpha(target, () => target.color, c => target.color = c, endValue, duration);

    static Vector3 round(Vector3 v) =>
      new Vector3((float) System.Math.Round(v.x), (float) System.Math.Round(v.y), (float) System.Math.Round(v.z));

    internal static Tweener vector(object target, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 end, float duration) =>
      DOTween.add(new ValueTweener<Vector3>(target, get, set, (a, b, f) => a + (b - a) * f, end, duration));

    static Tweener alpha(object target, System.Func<Color> get, System.Action<Color> set, float end, float duration) =>
      number(target, () => get().a, a => {
        var c = get();
        c.a = a;
        set(c);
      }, end, duration);

    static Tweener number(object target, System.Func<float> get, System.Action<float> set, float end, float duration) =>
      DOTween.add(new ValueTweener<float>(target, get, set, (a, b, f) => a + (b - a) * f, end, duration));
  }
}
