/*
 * Keeps one active screen and a stack of earlier screens, and routes back presses through several
 * handlers before it falls back to that stack. The constructor gives every screen in the binding
 * the same dependencies, starts on the loading screen, and polls Escape every frame. A back press
 * goes first to the modal dialog, then to the registered back checks, then to the active screen,
 * and only then pops history or quits the app. Each screen change reports a screen view to
 * analytics and turns the shared background on or off.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Models;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Screens {
    /// <summary>Handles back buttons, changing screens and keeping top screen active.</summary>
    public class ScreenController {
        private readonly ScreensBinding binding;
        private readonly Stack<ScreenChangeData> history = new Stack<ScreenChangeData>();
        /// <summary>
        /// Holds both the screen and the intent it was opened with; the public active value exposes
        /// only the screen.
        /// </summary>
        private readonly IRxRef<ScreenChangeData> _active;
        public readonly IRxVal<Screen> active;
        private readonly List<Fn<bool>> additionalBackHandlingFunctions = new List<Fn<bool>>();
        public readonly Subject<ScreenEvent> eventStream;
        private readonly LORVARELAnalytics analytics;
        public IRxVal<ScreenChangeData> activeWithChangeData { get { return _active; } }
        /// <summary>
        /// Reset to false on every screen change, so it only tells whether an ad was shown since
        /// the current screen opened.
        /// </summary>
        public bool adShownFromCurrentScreen { get; private set; }
        public readonly Action setAdInvokedToTrue;

        public ScreenController(
            ScreensBinding binding, IRxVal<WorldModel> selectedWorld, LORVARELAnalytics analytics,
            IRxRef<PlayUI.DrasatorPlayUI.BoostType> boostType, Act<MonoBehaviour> screenAction,
            DialogFactory dialogFactory
        ) {
            this.binding = binding;
            setAdInvokedToTrue = () => adShownFromCurrentScreen = true;
            var screenEventStream = new Subject<ScreenEvent>();
            eventStream = screenEventStream;
            this.analytics = analytics;
            
            foreach (var s in binding.allScreens) s.init(
                selectedWorld, screenEventStream, analytics, boostType, screenAction, dialogFactory
            );
            // The loading screen is shown with SetActive rather than enable, and it is never put
            // on the history stack.
            _active = new RxRef<ScreenChangeData>(new ScreenChangeData(binding.loading, DefaultIntent.instance));
            active = _active.map(a => a.screen);
            analytics.report(new AE_ScreenView(active.value.analyticsScreenName));
            active.value.gameObject.SetActive(true);

            refresh();
            ASync.EveryFrame(update);
        }

        public void subscribeBackCheck(Fn<bool> additionalBackCheck) {
            additionalBackHandlingFunctions.Add(additionalBackCheck);
        }

        private bool update() {
            if(Input.GetKeyDown(KeyCode.Escape)) back();
            return true;
        }

        public void back() {
            if (!ModalDialog.handleBack()) {
                // Checks run in the order they were registered, and the first one that returns
                // true ends the back handling.
                foreach (var check in additionalBackHandlingFunctions) 
                    if (check()) return;
                if (!_active.value.screen.handleBack()) {
                    realBack();
                }
            }
        }

        private void realBack() {
            // skipHistory keeps the screen being left from going back on the stack; without it,
            // two back presses would bounce between the same two screens.
            if (history.Count > 0) changeScreen(history.Pop(), skipHistory: true);
            else Application.Quit();
        }

        public void backTo([NotNull] Screen screen, IScreenChangeIntent intent = null) => 
            backTo(new ScreenChangeData(screen, intent ?? DefaultIntent.instance));

        /// <summary>
        /// Pops until the active data equals the target; if the target is not in history, this
        /// unwinds everything down to the bottom entry.
        /// </summary>
        public void backTo(ScreenChangeData data) {
            while (history.Count > 0 && _active.value != data) changeScreen(history.Pop(), true);
        }

        public void changeScreen([NotNull] Screen screen, IScreenChangeIntent intent = null)
            => changeScreen(new ScreenChangeData(screen, intent ?? DefaultIntent.instance));

        public void changeScreen(ScreenChangeData data) => changeScreen(data, false);
        
        private void changeScreen(ScreenChangeData data, bool skipHistory) {
            // A screen found in history only logs an error, and the change still goes ahead.
            foreach (var screenChangeData in history) {
                if (screenChangeData.screen == data.screen) {
                    Log.d.error(
                        $"Screen [{data}] already exists in history [{history.asDebugString()}]"
                    );
                    break;
                }
            }
            
            var oldData = _active.value;
            var oldScreen = oldData.screen;
            var newScreen = data.screen;
            // The old entry is pushed only when the old screen's disable call returns true and the
            // change is not a back step.
            if (oldScreen.disable(newScreen) && !skipHistory) history.Push(oldData);

            adShownFromCurrentScreen = false;
            _active.value = data;
            analytics.report(new AE_ScreenView(newScreen.analyticsScreenName));
            newScreen.enable(data.intent);

            refresh();
        }

        private void refresh() {
            binding.background.SetActive(_active.value.screen.useBackground);
        }
    }
}
