using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>A speech bubble: its text and the pop-up animation.</summary>
  public class TextBubbleBinding : MonoBehaviour {
    public Text text;
    public DOTweenAnimation popupAnim;
  }

  /// <summary>Rate-us prompt entry on the start screen.</summary>
  public class RateUs : MonoBehaviour { }

  /// <summary>Where the offerwall button goes on the screens that show it.</summary>
  public class OfferwallButtonPositions : MonoBehaviour { }
}
