// Stand-in for DOTween (DG.Tweening.Tween, Tweener, Sequence, TweenCallback, Ease, LoopType,
// RotateMode): a tween runs its delay once, then its loops; each loop maps time through the ease to
// the value it sets. Top-level tweens are advanced by DOTween's hidden runner (DOTween.cs); tweens
// put into a Sequence are advanced by that sequence along its timeline.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening {
  public delegate void TweenCallback();

  public enum Ease { Linear, InSine, OutQuad, InOutElastic, OutBounce }

  public enum LoopType { Restart, Yoyo }

  public enum RotateMode { FastBeyond360 }

  public abstract class Tween {
    internal object target;
    internal float delay;
    internal float duration;
    // -1 loops forever.
    internal int loops = 1;
    internal LoopType loopType = LoopType.Restart;
    internal Ease ease = Ease.OutQuad;
    internal bool isIndependentUpdate;
    internal bool autoKill = true;
    internal TweenCallback onComplete;

    internal Sequence owner;
    internal bool isPlaying = true, isBackwards, isComplete, killed;
    // Delay already waited, and the position in the loops (0 .. duration * loops).
    internal float elapsedDelay, position;
    // Set once the tween has first rendered; a tween not yet reached leaves its target alone.
    internal bool started;

    internal float loopsDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
    internal float fullDuration => delay + loopsDuration;

    // Sets the target to the given time within one loop (0 .. duration), with the ease applied.
    internal abstract void render(float loopTime);

    internal virtual bool targetGone => target is UnityEngine.Object o && !o;

    internal float easeTime(float loopTime) =>
      duration <= 0 ? duration : EaseCurves.apply(ease, loopTime / duration) * duration;

    // Renders the given position in the loops; moving forward it passes each loop end on the way,
    // so a sequence fires the callbacks of every loop it crosses.
    internal void moveTo(float to) {
      to = Math.Max(0, loops < 0 ? to : Math.Min(to, loopsDuration));
      var forward = to >= position;
      if (duration <= 0) {
        position = to;
        renderLoop(0, 0);
        if (forward) reachedEnd();
        return;
      }
      if (forward) {
        var loop = loopIndex(position);
        while (loop < loopIndex(to)) {
          renderLoop(loop, duration);
          loop++;
          if (this is Sequence s) s.beginLoop();
        }
      }
      position = to;
      var idx = loopIndex(to);
      renderLoop(idx, to - idx * duration);
      if (forward) reachedEnd();
    }

    int loopIndex(float pos) {
      var idx = (int) Math.Floor(pos / duration);
      return loops < 0 ? idx : Math.Min(idx, loops - 1);
    }

    void renderLoop(int loop, float loopTime) {
      started = true;
      render(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - loopTime : loopTime);
    }

    void reachedEnd() {
      if (loops < 0 || position < loopsDuration || isComplete) return;
      isComplete = true;
      if (owner == null) isPlaying = false;
      onComplete?.Invoke();
    }

    // Moves by a frame's time: the delay first, then the loops, backwards down to the start.
    internal void advance(float dt) {
      if (isBackwards) {
        moveTo(position - dt);
        if (position <= 0) isPlaying = false;
        return;
      }
      if (elapsedDelay < delay) {
        elapsedDelay += dt;
        if (elapsedDelay < delay) return;
        dt = elapsedDelay - delay;
        elapsedDelay = delay;
      }
      moveTo(position + dt);
    }

    // Back to the start values, delay included.
    internal virtual void rewind() {
      elapsedDelay = 0;
      isComplete = false;
      if (started) moveTo(0);
      position = 0;
    }

    internal void restart() {
      rewind();
      isBackwards = false;
      isPlaying = true;
    }

    internal void playForward() {
      isBackwards = false;
      isPlaying = true;
    }

    internal void playBackwards() {
      isBackwards = true;
      isPlaying = true;
    }

    internal void kill(bool complete) {
      if (killed) return;
      if (complete && loops >= 0) {
        elapsedDelay = delay;
        moveTo(loopsDuration);
      }
      killed = true;
      DOTween.remove(this);
    }

    internal virtual bool hasTarget(object t) => target == t;
  }

  public abstract class Tweener : Tween {
    internal abstract void makeFrom();
  }

  // A tween of one value between a start, read when it first renders (or set by From), and an end.
  class ValueTweener<T> : Tweener {
    readonly Func<T> getter;
    readonly Action<T> setter;
    readonly Func<T, T, float, T> lerp;
    internal T startValue, endValue;
    bool hasStart;

    internal ValueTweener(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp,
      T endValue, float duration) {
      this.target = target;
      this.getter = getter;
      this.setter = setter;
      this.lerp = lerp;
      this.endValue = endValue;
      this.duration = duration;
    }

    // From: the given end becomes the start, the current value the end, and the start shows now.
    internal override void makeFrom() {
      startValue = endValue;
      endValue = getter();
      hasStart = true;
      setter(startValue);
    }

    internal override void render(float loopTime) {
      if (!hasStart) {
        startValue = getter();
        hasStart = true;
      }
      var frac = duration <= 0 ? 1 : easeTime(loopTime) / duration;
      setter(lerp(startValue, endValue, frac));
    }
  }

  public class Sequence : Tween {
    class Entry {
      internal float at;
      internal Tween tween;
      internal TweenCallback callback;
    }

    readonly List<Entry> entries = new List<Entry>();
    float lastAppendAt;
    // The eased timeline time rendered last in this loop; -1 before the loop's first render.
    float lastTime = -1;

    // Unlike a tweener, a sequence runs its timeline linearly unless SetEase says otherwise.
    internal Sequence() => ease = Ease.Linear;

    public Sequence Append(Tween t) {
      lastAppendAt = duration;
      add(duration, t);
      duration += t.fullDuration;
      return this;
    }

    public Sequence Join(Tween t) {
      add(lastAppendAt, t);
      duration = Math.Max(duration, lastAppendAt + t.fullDuration);
      return this;
    }

    public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

    public Sequence InsertCallback(float atPosition, TweenCallback callback) {
      entries.Add(new Entry { at = atPosition, callback = callback });
      duration = Math.Max(duration, atPosition);
      return this;
    }

    public Sequence AppendInterval(float interval) {
      duration += interval;
      return this;
    }

    void add(float at, Tween t) {
      DOTween.remove(t);
      t.owner = this;
      t.isPlaying = true;
      entries.Add(new Entry { at = at, tween = t });
    }

    // A restarting loop first puts its tweens back to their start, latest first.
    internal void beginLoop() {
      if (loopType == LoopType.Yoyo) return;
      foreach (var e in entries.OrderByDescending(e => e.at))
        if (e.tween != null && e.tween.started) renderChild(e, 0);
      lastTime = -1;
    }

    internal override void rewind() {
      base.rewind();
      lastTime = -1;
    }

    internal override void render(float loopTime) {
      var time = easeTime(loopTime);
      var ordered = entries.OrderBy(e => e.at).ToList();
      if (time >= lastTime) {
        foreach (var e in ordered) {
          if (e.callback != null) {
            if (e.at > lastTime && e.at <= time) e.callback();
          }
          else if (e.at <= time) renderChild(e, time);
        }
      }
      else {
        ordered.Reverse();
        foreach (var e in ordered)
          if (e.tween != null && e.tween.started) renderChild(e, time);
      }
      lastTime = time;
    }

    static void renderChild(Entry e, float time) {
      var t = e.tween;
      var local = time - e.at;
      t.elapsedDelay = Math.Min(Math.Max(local, 0), t.delay);
      t.isComplete = t.isComplete && local >= t.fullDuration;
      t.moveTo(Math.Min(Math.Max(local - t.delay, 0), t.loopsDuration));
    }

    internal override bool targetGone => base.targetGone || entries.Any(e => e.tween != null && e.tween.targetGone);

    internal override bool hasTarget(object t) =>
      base.hasTarget(t) || entries.Any(e => e.tween != null && e.tween.hasTarget(t));
  }

  static class EaseCurves {
    internal static float apply(Ease ease, float t) {
      switch (ease) {
        case Ease.InSine: return 1 - (float) Math.Cos(t * Math.PI / 2);
        case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
        case Ease.InOutElastic: {
          if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
          var c = 2 * Math.PI / 4.5;
          return t < 0.5f
            ? (float) (-Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * c) / 2)
            : (float) (Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * c) / 2 + 1);
        }
        case Ease.OutBounce: {
          const float n = 7.5625f, d = 2.75f;
          if (t < 1 / d) return n * t * t;
          if (t < 2 / d) return n * (t -= 1.5f / d) * t + 0.75f;
          if (t < 2.5 / d) return n * (t -= 2.25f / d) * t + 0.9375f;
          return n * (t -= 2.625f / d) * t + 0.984375f;
        }
        default: return t;
      }
    }
  }
}
