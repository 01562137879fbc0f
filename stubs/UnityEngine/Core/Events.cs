// Stand-in for the Unity engine (UnityEngine.Events: UnityEvent): an event whose listeners are the
// ones set in the editor. No scene built here sets any, so Invoke calls nothing.
using System;

namespace UnityEngine.Events {
  [Serializable]
  public class UnityEvent {
    public void Invoke() { }
  }
}
