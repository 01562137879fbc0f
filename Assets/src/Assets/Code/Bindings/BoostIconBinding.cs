using Assets.Code.Screens.PlayUI.DrasatorPlayUI;
using UnityEngine;

namespace Assets.Code.Bindings {
  /// <summary>A boost's icon on car select, with its gradients for the enabled and disabled looks.</summary>
  public class BoostIconBinding : MonoBehaviour {
    public BoostType boostType;
    public string boostName;
    public GameObject boostEnabledGradient, boostDisabledGradient;
  }
}
