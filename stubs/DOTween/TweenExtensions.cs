// Stand-in for DOTween (DG.Tweening.TweenSettingsExtensions, TweenExtensions): the settings and
// controls the game calls on tweens and sequences.
namespace DG.Tweening {
  public static class TweenSettingsExtensions {
    public static T SetEase<T>(this T t, Ease ease) where T : Tween {
      t.ease = ease;
      return t;
    }

    public static T SetDelay<T>(this T t, float delay) where T : Tween {
      t.delay = delay;
      return t;
    }

    public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
      t.loops = loops;
      t.loopType = loopType;
      return t;
    }

    public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween {
      t.autoKill = autoKillOnCompletion;
      return t;
    }

    // true: advances on unscaled time, so it plays while Time.timeScale is 0.
    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween {
      t.isIndependentUpdate = isIndependentUpdate;
      return t;
    }

    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
      t.onComplete = action;
      return t;
    }

    // Runs from the given value to the current one; the given value is set at once.
    public static T From<T>(this T t) where T : Tweener {
      t.makeFrom();
      return t;
    }
  }

  public static class TweenExtensions {
    public static T Play<T>(this T t) where T : Tween {
      t.playForward();
      return t;
    }

    public static T Pause<T>(this T t) where T : Tween {
      t.isPlaying = false;
      return t;
    }

    public static void Restart(this Tween t) => t.restart();

    public static void Kill(this Tween t, bool complete = false) => t.kill(complete);
  }
}
