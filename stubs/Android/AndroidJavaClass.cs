// Stand-in for the Unity engine's Android Java bridge (UnityEngine.AndroidJavaClass): a Java
// class, for its static members. Calls are logged and nothing answers (see AndroidJavaObject).
namespace UnityEngine {
  public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) : base(className) { }
  }
}
