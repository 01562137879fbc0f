using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Init {
  /// <summary>First-launch dialog asking the player to accept the privacy policy.</summary>
  public class ConsentGate : MonoBehaviour {
    // A placeholder: the policy's address is not in the code.
    public const string PRIVACY_POLICY_LINK = "https://example.com/privacy-policy";

    [UsedImplicitly, SerializeField, NotNull] UIClickForwarder continueButton;
    [UsedImplicitly, SerializeField, NotNull] UIClickForwarder privacyPolicy;

    public class Init {
      public readonly IObservable<Unit> continueClicked;

      public Init(ConsentGate binding) {
        binding.gameObject.SetActive(true);
        continueClicked = binding.continueButton.onClick.map(_ => F.unit);
        binding.privacyPolicy.onClick.subscribeWhileAlive(
          binding.gameObject, _ => Application.OpenURL(PRIVACY_POLICY_LINK)
        );
      }
    }
  }
}
