// Stand-in for the Unity engine (UnityEngine.Events: UnityEvent, UnityAction): an event calling its
// listeners in the order added. The listeners stand for the ones set in the editor (the host's
// builders add them): Instantiate copies them onto the clone, pointed at the cloned objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
  public delegate void UnityAction();

  [Serializable]
  public class UnityEvent {
    [SerializeField] List<UnityAction> listeners = new List<UnityAction>();

    public void AddListener(UnityAction call) => listeners.Add(call);

    public void Invoke() {
      foreach (var call in listeners.ToArray()) call();
    }
  }
}
