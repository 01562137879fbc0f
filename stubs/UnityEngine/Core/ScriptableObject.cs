// Stand-in for the Unity engine (UnityEngine.ScriptableObject): a data object outside any scene,
// made by the host's builders and referenced by components.
namespace UnityEngine {
  public class ScriptableObject : Object { }
}
