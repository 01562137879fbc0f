using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public enum FinishPlace : byte { First = 1, Second = 2, Third = 3, Fourth = 4 }

  /// <summary>
  /// The player's place at the finish, shown in placeText: no other racer crosses the finish line
  /// in this game, so it is first.
  /// </summary>
  public class FinishPlaceCounter : MonoBehaviour {
    [SerializeField] Text placeText;

    public FinishPlace playerFinished() {
      const FinishPlace place = FinishPlace.First;
      if (placeText) placeText.text = ((int) place).ToString();
      return place;
    }
  }
}
