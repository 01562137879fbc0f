// Stand-in for the Unity engine's Android Java bridge (UnityEngine.AndroidJavaObject): a Java
// object reached through JNI. No Java runs here: calls are logged and nothing answers (a read
// gives the default value, null for objects).
using System.Linq;

namespace UnityEngine {
  public class AndroidJavaObject {
    readonly string className;

    internal AndroidJavaObject(string className) {
      this.className = className;
    }

    public void CallStatic(string methodName, params object[] args) =>
      Debug.Log(
        $"[AndroidJava] {className}.{methodName}({string.Join(", ", args.Select(a => a ?? "null"))}) " +
        "called; no Java here, nothing answers"
      );

    public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) {
      CallStatic(methodName, args);
      return default;
    }

    public ReturnType Call<ReturnType>(string methodName, params object[] args) {
      Debug.Log($"[AndroidJava] {className}#{methodName} called; no Java here, nothing answers");
      return default;
    }

    public FieldType GetStatic<FieldType>(string fieldName) {
      Debug.Log($"[AndroidJava] {className}.{fieldName} read; no Java here, nothing answers");
      return default;
    }
  }
}
