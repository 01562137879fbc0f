using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.gradient {
  /// <summary>
  /// Vertical two-colour gradient for the UI graphic on the same object: topColor at its top edge,
  /// bottomColor at its bottom edge. The engine stand-in draws nothing, so the colours are kept
  /// for whoever reads them.
  /// </summary>
  public class GradientSimple : MonoBehaviour {
    public Color topColor = Color.white, bottomColor = Color.white;
  }
}
