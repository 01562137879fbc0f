using UnityEngine;

namespace Assets.Code.UI {
  /// <summary>A game's logo shown on the start screen.</summary>
  public class LogoUIBinding : MonoBehaviour { }
}
