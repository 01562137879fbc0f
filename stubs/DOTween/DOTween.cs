// Stand-in for DOTween (DG.Tweening.DOTween): keeps the running top-level tweens and advances them
// each frame from a hidden MonoBehaviour that it creates on first use and keeps across scene loads,
// as the real library does: scaled time, or unscaled time for tweens set with SetUpdate(true).
// A tween whose target was destroyed is killed without its OnComplete (the library's safe mode).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening {
  public static class DOTween {
    static readonly List<Tween> active = new List<Tween>();
    static DOTweenComponent runner;

    public static Sequence Sequence() => add(new Sequence());

    // Kills the running tweens of that target, and the sequences holding a tween of it; complete
    // first moves them to their end.
    public static void Kill(object targetOrId, bool complete = false) {
      foreach (var t in active.Where(t => t.hasTarget(targetOrId)).ToList()) t.kill(complete);
    }

    internal static T add<T>(T t) where T : Tween {
      if (!runner) {
        var go = new GameObject("[DOTween]");
        Object.DontDestroyOnLoad(go);
        runner = go.AddComponent<DOTweenComponent>();
      }
      active.Add(t);
      return t;
    }

    internal static void remove(Tween t) => active.Remove(t);

    internal static void update(float deltaTime, float unscaledDeltaTime) {
      foreach (var t in active.ToList()) {
        if (t.killed || !t.isPlaying) continue;
        if (t.targetGone) {
          t.kill(false);
          continue;
        }
        t.advance(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
        if (t.isComplete && t.autoKill) t.kill(false);
      }
    }
  }

  class DOTweenComponent : MonoBehaviour {
    void Update() => DOTween.update(Time.deltaTime, Time.unscaledDeltaTime);
  }
}
