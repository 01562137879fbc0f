// Stand-in for the Unity engine (UnityEngine.Debug): log lines go to standard error, one per
// message, tagged with their kind; nothing is drawn.
using System;

namespace UnityEngine {
  public static class Debug {
    static void write(string kind, object message) => Console.Error.WriteLine($"[{kind}] {message}");

    public static void Log(object message) => write("Log", message);
    public static void LogWarning(object message) => write("Warning", message);
    public static void LogError(object message) => write("Error", message);
    public static void LogException(Exception exception) => write("Exception", exception);

    // Debug lines are drawn in the editor's scene view only.
    public static void DrawLine(Vector3 start, Vector3 end) { }
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
  }
}
