using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// Root of a level: where the car starts and the height below which a car is lost. A level in
  /// test mode is started by its own scripts rather than by the play screen. A set carPrefab
  /// (an RC or firefighter car, say) replaces the play screen's default car body.
  /// </summary>
  public class Level : MonoBehaviour {
    public bool isTestMode;
    public Transform playerStartPos;
    public float bottomLineZ = -100;
    public BaseCar carPrefab;
  }
}
