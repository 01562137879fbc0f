using System;

namespace com.beltelor.LORVARELLib.Utilities {
  /// <summary>A scene chosen in the inspector, kept by name so it can be loaded at run time.</summary>
  [Serializable]
  public class RuntimeSceneRef {
    public string sceneName;
  }
}
