using UnityEngine;

namespace Assets.Code {
  /// <summary>Developer shortcuts (devel analytics, ...) are on only in the editor.</summary>
  public static class TestingShortcuts {
    public static bool enabled => Application.isEditor;
  }
}
