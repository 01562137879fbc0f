using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  public static class Droid {
    /// <summary>The Java class of that name.</summary>
    public static AndroidJavaClass jc(string className) => new AndroidJavaClass(className);
  }

  /// <summary>A C# object that implements the named Java interface.</summary>
  public class JavaProxy : AndroidJavaProxy {
    public JavaProxy(string javaInterface) : base(javaInterface) {}
  }

  /// <summary>The app's current Android activity.</summary>
  public class AndroidActivity {
    static AndroidActivity _current;

    public static AndroidActivity current =>
      _current ?? (_current = new AndroidActivity(
        Droid.jc("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity")
      ));

    public readonly AndroidJavaObject java;
    AndroidActivity(AndroidJavaObject java) { this.java = java; }
  }
}
