using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  /// <summary>The level finished screen's "double coins" button with its attention animation.</summary>
  public class DoubleAdsBinding : MonoBehaviour {
    public UIClickForwarder doubleCoins;
    public DOTweenAnimation doubleAdAnimation;
  }

  /// <summary>An on/off button: shows `on` or `off`, and reports clicks.</summary>
  public class ToggleBinding : MonoBehaviour {
    [SerializeField] GameObject on, off;

    public IObservable<Unit> uiClick => gameObject.uiClick();

    public void setEnabled(bool enabled) {
      if (on) on.SetActive(enabled);
      if (off) off.SetActive(!enabled);
    }
  }
}
