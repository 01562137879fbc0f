using UnityEngine;

namespace Assets.Code.Endless {
  /// <summary>
  /// One block of an endless or parts-built level. Elements listed for a mode show only in that
  /// mode; each randomly enabled element shows with its chance.
  /// </summary>
  public class EndlessPartBinding : MonoBehaviour {
    public Transform startPos, endPos, playerStartPos, playerFinishPos;
    /// <summary>Offset from startPos.y to the death line while the car is in this part.</summary>
    public float deathOffset = -30;
    public GameObject[] endlessOnly = new GameObject[0];
    public GameObject[] normalOnly = new GameObject[0];
    public GameObject[] randomlyEnabled = new GameObject[0];
    [Range(0, 1)] public float randomEnableChance = 0.5f;

    public void initRandomlyEnabledElements(EndlessLevel.GameMode gameMode) {
      foreach (var go in endlessOnly) if (go) go.SetActive(gameMode == EndlessLevel.GameMode.Endless);
      foreach (var go in normalOnly) if (go) go.SetActive(gameMode == EndlessLevel.GameMode.Normal);
      foreach (var go in randomlyEnabled) if (go) go.SetActive(Random.value < randomEnableChance);
    }
  }
}
