using UnityEngine;

namespace Assets.modules.code_events.Events {
  /// <summary>
  /// A step set up in the scene that runs when its owner invokes the list it sits in.
  /// </summary>
  public abstract class CodeEvent : MonoBehaviour {
    public abstract void onEvent();
  }

  public static class CodeEventExts {
    /// <summary>
    /// Runs every set event in order; empty slots and a null list are skipped.
    /// </summary>
    public static void invoke(this CodeEvent[] events) {
      if (events == null) return;
      foreach (var e in events) if (e) e.onEvent();
    }
  }
}
