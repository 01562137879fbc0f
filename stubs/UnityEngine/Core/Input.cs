// Stand-in for the Unity engine (UnityEngine.Input, KeyCode): keys pressed and released by the
// host (EngineHost.keyDown/keyUp), the primary mouse button by its pointer presses
// (EngineHost.pointerDown, click); a press shows in GetKeyDown/GetMouseButtonDown for the next
// frame only. Key codes have the engine's values.
using System.Collections.Generic;

namespace UnityEngine {
  public enum KeyCode {
    Escape = 27,
    Space = 32,
    R = 114,
    UpArrow = 273,
    RightArrow = 275,
    LeftArrow = 276,
    JoystickButton0 = 330
  }

  public static class Input {
    static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
    static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
    static bool mousePressed;

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

    // Button 0 only: the primary button, which touches also drive.
    public static bool GetMouseButtonDown(int button) => button == 0 && mousePressed;

    internal static void mouseDown() => mousePressed = true;

    internal static void keyDown(KeyCode key) {
      if (held.Add(key)) pressed.Add(key);
    }

    internal static void keyUp(KeyCode key) => held.Remove(key);

    internal static void endFrame() {
      pressed.Clear();
      mousePressed = false;
    }
  }
}
