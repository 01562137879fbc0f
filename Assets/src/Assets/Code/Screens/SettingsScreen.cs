/*
 * Sets up the settings buttons. Restore purchases is shown only on Android, and only when billing
 * support turns out to be available. Close pushes a back-clicked event. The redeem code line
 * starts hidden with its field cleared.
 */
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Endless;
using com.beltelor.LORVARELLib.Concurrent;
using Assets.Code.Init;
using Assets.Code.Screens.Events;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELGame.Analytics;

namespace Assets.Code.Screens {
    public class SettingsScreen : Screen {
        public UIClickForwarder restorePurchases, close;
        [SerializeField] private GameObject redeemCodeLine;
        public InputField redeemField;

        public void init(Option<ITLPIAB> iabOpt) {
            restorePurchases.gameObject.SetActive(false);
            // On other platforms the filter leaves None, and getOrElse then supplies a completed
            // future of None, so both cases go through the same onComplete path.
            var supportedOptFuture =
                iabOpt
                .filter(AppUtils.targetPlatform == AppTargetPlatform.Android)
                .map(_ => _.billingSupported)
                .getOrElse(Future.successful<Option<ITLPSupportedIAB>>(Option<ITLPSupportedIAB>.None));

            supportedOptFuture.onComplete(supportedOpt => {
                foreach (var supportedIab in supportedOpt) {
                    // The click handler is only attached once billing support has resolved to a
                    // supported IAB, so the button has no handler before then.
                    restorePurchases.onClick.subscribe(_ => {
                        analytics.report(new AE_UIButtonClick("Restore purchases"));
                        supportedIab.restorePurchases();
                    });
                }
                restorePurchases.gameObject.SetActive(supportedOpt.isSome);
            });

            close.onClick.subscribe(_ => eventStream.push(ScreenEventBackClicked.once));
            
            redeemField.text = "";
            redeemCodeLine.gameObject.SetActive(false);
        }
    }
}
