// Stand-in for the Unity engine (UnityEngine.Coroutine, YieldInstruction, WaitForSeconds,
// WaitForFixedUpdate): routines of a MonoBehaviour resumed with the frames. A yielded IEnumerator
// runs nested; a yielded Coroutine or AsyncOperation is waited for; null (or any other value) waits
// one frame. Routines stop with StopCoroutine or when their object goes inactive or is destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class YieldInstruction { }

  // Scaled time (Time.time), resumed after Update.
  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;

    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  // Resumed after the next FixedUpdate.
  public sealed class WaitForFixedUpdate : YieldInstruction { }

  public sealed class Coroutine : YieldInstruction {
    internal readonly MonoBehaviour owner;
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object waitingFor;
    float resumeAt;
    int yieldedFrame, yieldedFixedStep;
    internal bool done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
      this.owner = owner;
      stack.Push(routine);
    }

    // Runs the innermost routine to its next yield; a finished inner routine hands back to the
    // one that yielded it at once.
    internal void advance() {
      while (!done) {
        var top = stack.Peek();
        bool more;
        try {
          more = top.MoveNext();
        }
        catch (Exception e) {
          Debug.LogException(e);
          done = true;
          return;
        }
        if (!more) {
          stack.Pop();
          if (stack.Count == 0) finish();
          continue;
        }
        if (top.Current is IEnumerator nested) {
          stack.Push(nested);
          continue;
        }
        waitingFor = top.Current;
        yieldedFrame = Time.frameCount;
        yieldedFixedStep = Time.fixedStepCount;
        if (waitingFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
        return;
      }
    }

    // Those waiting for this routine go on at once, as in the engine.
    void finish() {
      done = true;
      foreach (var c in Coroutines.waitingFor(this)) c.advance();
    }

    internal bool ready(Coroutines.Stage stage) => waitingFor switch {
      WaitForFixedUpdate _ => stage == Coroutines.Stage.FixedUpdate && Time.fixedStepCount > yieldedFixedStep,
      WaitForSeconds _ => stage == Coroutines.Stage.Update && Time.frameCount > yieldedFrame && Time.time >= resumeAt,
      Coroutine c => stage == Coroutines.Stage.Update && c.done,
      AsyncOperation op => stage == Coroutines.Stage.Update && op.isDone,
      _ => stage == Coroutines.Stage.Update && Time.frameCount > yieldedFrame
    };
  }

  static class Coroutines {
    internal enum Stage { FixedUpdate, Update }

    static readonly List<Coroutine> running = new List<Coroutine>();

    internal static Coroutine start(MonoBehaviour owner, IEnumerator routine) {
      var c = new Coroutine(owner, routine);
      running.Add(c);
      c.advance();
      return c;
    }

    internal static List<Coroutine> waitingFor(Coroutine c) =>
      running.Where(w => !w.done && w.waitingFor == c).ToList();

    internal static void stop(Coroutine c) {
      if (c != null) c.done = true;
    }

    internal static void stopAll(MonoBehaviour owner) {
      foreach (var c in running)
        if (ReferenceEquals(c.owner, owner)) c.done = true;
    }

    // Resumes, once, every routine whose wait ends at this point of the frame.
    internal static void resume(Stage stage) {
      foreach (var c in running.ToList())
        if (!c.done && c.ready(stage)) c.advance();
      running.RemoveAll(c => c.done);
    }
  }
}
