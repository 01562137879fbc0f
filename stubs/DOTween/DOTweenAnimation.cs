// Stand-in for DOTween Pro (DG.Tweening.DOTweenAnimation): a component that builds one tween of its
// own transform from the values set on it (in Unity, from the inspector; here, by whoever builds
// the scene) when it wakes, plays it at once if autoPlay, and is played, rewound and paused by the
// DO... methods the game calls.
using UnityEngine;

namespace DG.Tweening {
  public class DOTweenAnimation : MonoBehaviour {
    public enum AnimationType { None, LocalMove, Scale }

    public AnimationType animationType;
    public Vector3 endValueV3;
    public float delay;
    public float duration = 1;
    public Ease easeType = Ease.OutQuad;
    public int loops = 1;
    public LoopType loopType = LoopType.Restart;
    public bool autoPlay = true;
    public bool autoKill = true;

    [System.NonSerialized] public Tween tween;

    void Awake() {
      switch (animationType) {
        case AnimationType.LocalMove:
          tween = ShortcutExtensions.vector(
            transform, () => transform.localPosition, v => transform.localPosition = v, endValueV3, duration
          );
          break;
        case AnimationType.Scale:
          tween = transform.DOScale(endValueV3, duration);
          break;
        default:
          return;
      }
      tween.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetAutoKill(autoKill);
      if (!autoPlay) tween.Pause();
    }

    public void DOPlay() => tween?.playForward();

    public void DOPlayBackwards() => tween?.playBackwards();

    public void DORestart() => tween?.restart();

    public void DOPause() => tween?.Pause();
  }
}
