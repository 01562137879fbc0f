// Stand-in for the Unity engine's Android Java bridge (UnityEngine.AndroidJavaProxy): a C#
// object that implements a Java interface so Java can call it back. No Java runs here, so
// nothing ever calls it.
namespace UnityEngine {
  public class AndroidJavaProxy {
    readonly string javaInterface;

    public AndroidJavaProxy(string javaInterface) {
      this.javaInterface = javaInterface;
    }

    public override string ToString() => $"{GetType().Name} (proxy of {javaInterface})";
  }
}
