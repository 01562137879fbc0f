/*
 * Home screen. It swaps the logo for a downloaded texture once that texture arrives, wires the
 * Voot TV icon to open its view, and drops in the banner and play button with tweens. While the
 * screen is enabled it reports analytics for opening and for the app being abandoned. A back press
 * is consumed here and raised as a StartScreenBack event.
 */
using System;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Extensions;
using Assets.Code.Endless;
using Assets.Code.Init;
using com.beltelor.LORVARELGame.Configuration;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.UI;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Components;
using DG.Tweening;
using Assets.Code.Screens.Events;

namespace Assets.Code.Screens {
    public class StartScreen : Screen {
        public UIClickForwarder start;
        [SerializeField] GameObject playButton, banner, vootTv;
        private Action animate;
        [SerializeField] private Image logo, ggLogo;
        /// <summary>
        /// Starts as the empty subscription so disable can unsubscribe even when enable never ran.
        /// </summary>
        private ISubscription abandonedSubscription = Subscription.empty;

        public void init(Option<RateUs> rateUs, Future<LORVARELConfig> lorvarelConfig, Option<LogoUIBinding> logoUiPrefab, 
            Sprite playIcon, Future<Texture2D> mainLogoTextureReplacement)
        {
            // The replacement logo stays hidden until the texture future completes; after that,
            // the original logo Image is turned off.
            ggLogo.gameObject.SetActive(false);
            mainLogoTextureReplacement.onComplete(texture => {
                logo.enabled = false;
                ggLogo.gameObject.SetActive(true);
                ggLogo.replaceSpriteTexture(texture);
            });

            // Hidden by default. enable shows it when Parts.beltarix is set and sessionNumberOfDay
            // is above 1. No shown code hides it again.
            vootTv.gameObject.SetActive(false);
            vootTv.uiClick().subscribe(_ => VootView.show(analytics));

            // Waits one frame, then each element tweens from y = -1000 to its current local
            // position over 1 s; the banner starts after 0.2 s and the play button after 0.5 s, so
            // the banner lands first.
            animate = () => ASync.NextFrame(() => {
                banner.transform.DOLocalMoveY(-1000, 1f).From().SetDelay(0.2f).SetEase(Ease.OutBounce);
                playButton.transform.DOLocalMoveY(-1000, 1f).From().SetDelay(0.5f).SetEase(Ease.OutBounce);
            });
            animate();
        }

        private static void openUrl(string url, LORVARELAnalytics analytics) {
            Application.OpenURL(url);
            analytics.report(new AE_LinkClicked(url));
        }

        public void resetAnimations() { animate(); }

        public override void enable(IScreenChangeIntent intent) {
            base.enable(intent);
            analytics.report(new AE_DrasatorHomeScreen(ChhotaPrefs.instance, AE_DrasatorHomeScreen.Action.Opened));
            // A fresh subscription is taken on each enable and released in disable.
            abandonedSubscription = DrasatorAnalytics.onAppAbandoned.subscribe(_ => 
                analytics.report(new AE_DrasatorHomeScreen(ChhotaPrefs.instance, AE_DrasatorHomeScreen.Action.AppAbandoned))
            );
            if (Parts.beltarix) {
                if (ChhotaPrefs.instance.sessionNumberOfDay > 1) {
                    vootTv.gameObject.SetActive(true);
                    analytics.report(new AE_VootTV(AE_VootTV.Action.IconVisible));
                }
            }
        }

        public override void disable() {
            base.disable();
            ChhotaPrefs.instance.firstHomeExited();
            abandonedSubscription.unsubscribe();
        }

        /// <summary>
        /// Returning true stops ScreenController from popping history; the StartScreenBack event is
        /// left to whoever listens on the stream.
        /// </summary>
        public override bool handleBack() {
            eventStream.push(StartScreenBack.instance);
            return true;
        }
    }
}
