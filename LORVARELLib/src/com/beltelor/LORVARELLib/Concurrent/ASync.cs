using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// Runs code later on the engine's frames. Coroutines without an owner run on a hidden behaviour
  /// that lives on a DontDestroyOnLoad object, so they survive scene changes. Each call returns a
  /// subscription that stops the coroutine when unsubscribed or disposed.
  /// </summary>
  public static class ASync {
    static ASyncHelperBehaviour _behaviour;

    static ASyncHelperBehaviour behaviour {
      get {
        if (!_behaviour) {
          var go = new GameObject("ASync helper");
          Object.DontDestroyOnLoad(go);
          _behaviour = go.AddComponent<ASyncHelperBehaviour>();
        }
        return _behaviour;
      }
    }

    public static Coroutine StartCoroutine(IEnumerator coroutine) => behaviour.StartCoroutine(coroutine);

    /// <summary>Runs on owner, or on the hidden behaviour without one; a destroyed owner runs nothing.</summary>
    static ISubscription run(MonoBehaviour owner, IEnumerator enumerator) {
      if (!ReferenceEquals(owner, null) && !owner) return Subscription.empty;
      var runner = ReferenceEquals(owner, null) ? behaviour : owner;
      var coroutine = runner.StartCoroutine(enumerator);
      return new Subscription(() => { if (runner) runner.StopCoroutine(coroutine); });
    }

    static MonoBehaviour ownerOn(GameObject go) {
      var b = go.GetComponent<ASyncHelperBehaviour>();
      return b ? b : go.AddComponent<ASyncHelperBehaviour>();
    }

    /// <summary>Runs act once the delay has passed on the given time scale.</summary>
    public static ISubscription WithDelay(
      float seconds, Action act, MonoBehaviour behaviour = null, TimeScale ts = TimeScale.Unity
    ) => run(behaviour, withDelayEnum(seconds, act, ts));

    static IEnumerator withDelayEnum(float seconds, Action act, TimeScale ts) {
      yield return wait(seconds, ts);
      act();
    }

    /// <summary>Runs act after the fixed steps have added up to the delay.</summary>
    public static ISubscription WithDelayFixedUpdate(GameObject go, float seconds, Action act) =>
      run(ownerOn(go), withDelayFixedEnum(seconds, act));

    static IEnumerator withDelayFixedEnum(float seconds, Action act) {
      var passed = 0f;
      while (passed < seconds) {
        yield return new WaitForFixedUpdate();
        passed += Time.fixedDeltaTime;
      }
      act();
    }

    /// <summary>Calls f on every frame from the next one on, until it returns false.</summary>
    public static ISubscription EveryFrame(Fn<bool> f) => run(null, everyFrameEnum(f));
    public static ISubscription EveryFrame(this MonoBehaviour behaviour, Fn<bool> f) =>
      run(behaviour, everyFrameEnum(f));

    static IEnumerator everyFrameEnum(Fn<bool> f) {
      while (true) {
        yield return null;
        if (!f()) yield break;
      }
    }

    /// <summary>Calls f every `seconds` of scaled time, until it returns false.</summary>
    public static ISubscription EveryXSeconds(float seconds, Fn<bool> f) => run(null, everyXSecondsEnum(seconds, f));

    static IEnumerator everyXSecondsEnum(float seconds, Fn<bool> f) {
      while (true) {
        yield return wait(seconds, TimeScale.Unity);
        if (!f()) yield break;
      }
    }

    /// <summary>Runs act on the next frame.</summary>
    public static ISubscription NextFrame(Action act) => run(null, nextFrameEnum(act));
    public static ISubscription NextFrame(MonoBehaviour behaviour, Action act) => run(behaviour, nextFrameEnum(act));
    public static ISubscription NextFrame(GameObject go, Action act) => run(ownerOn(go), nextFrameEnum(act));

    static IEnumerator nextFrameEnum(Action act) {
      yield return null;
      act();
    }

    /// <summary>
    /// Runs act on the engine's thread: from another thread it is queued for the next frame, on the
    /// engine's thread it runs at once.
    /// </summary>
    public static void OnMainThread(Action act) {
      if (ASyncHelperBehaviour.isMainThread) act();
      else ASyncHelperBehaviour.enqueue(act);
    }

    /// <summary>Waits the given seconds on the time scale (delta scales add the frame delta).</summary>
    internal static IEnumerator wait(float seconds, TimeScale ts) {
      if (ts.isDelta()) {
        var passed = 0f;
        while (passed < seconds) {
          yield return null;
          passed += Time.deltaTime;
        }
      }
      else {
        var end = ts.now() + seconds;
        while (ts.now() < end) yield return null;
      }
    }
  }

  /// <summary>The hidden behaviour ASync runs its coroutines on; drains OnMainThread's queue.</summary>
  public class ASyncHelperBehaviour : MonoBehaviour {
    static readonly int mainThreadId = Environment.CurrentManagedThreadId;
    static readonly Queue<Action> queue = new Queue<Action>();

    public static bool isMainThread => Environment.CurrentManagedThreadId == mainThreadId;

    public static void enqueue(Action act) {
      lock (queue) queue.Enqueue(act);
    }

    public void Update() {
      while (true) {
        Action act;
        lock (queue) {
          if (queue.Count == 0) return;
          act = queue.Dequeue();
        }
        act();
      }
    }
  }
}
