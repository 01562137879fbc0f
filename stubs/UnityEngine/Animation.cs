// Stand-in for the Unity engine (UnityEngine.Animator): keeps the parameters code sets; plays
// nothing.
using System.Collections.Generic;

namespace UnityEngine {
  public class Animator : Behaviour {
    readonly Dictionary<string, float> floats = new Dictionary<string, float>();

    public void SetFloat(string name, float value) => floats[name] = value;
  }
}
