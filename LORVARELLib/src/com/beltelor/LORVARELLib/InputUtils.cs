using UnityEngine;

namespace com.beltelor.LORVARELLib {
  public static class InputUtils {
    /// <summary>The pointer: the mouse's primary button, which the engine also drives from touches.</summary>
    public static class Pointer {
      /// <summary>True on the frame the pointer went down.</summary>
      public static bool isDown => Input.GetMouseButtonDown(0);
    }
  }
}
