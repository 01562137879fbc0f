using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public enum FinishPlace : byte { First = 1, Second = 2, Third = 3, Fourth = 4 }

  /// <summary>
  /// Counts the racers that crossed the finish line; the player's place is one more than that
  /// count, shown in placeText.
  /// </summary>
  public class FinishPlaceCounter : MonoBehaviour {
    [SerializeField] Text placeText;
    public int finishedBefore { get; private set; }

    public void racerFinished() => finishedBefore++;

    public FinishPlace playerFinished() {
      var place = (FinishPlace) Mathf.Clamp(finishedBefore + 1, 1, 4);
      if (placeText) placeText.text = ((int) place).ToString();
      return place;
    }
  }
}
