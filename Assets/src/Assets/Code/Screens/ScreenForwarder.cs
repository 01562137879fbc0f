/*
 * Hosts a world-specific child screen and rebuilds it each time the selected world emits. For each
 * emission it drops the previous child's subscription, destroys the old child, instantiates the
 * prefab from getScreen, parents and initializes it, and caches its tick elements. Enable,
 * disable, back and tick are all passed on to the current child.
 */
using System;
using Assets.Code.Models;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using com.beltelor.LORVARELLib.Extensions;
using Assets.Code.Endless;
using Assets.Code.Init;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.PlayUI.DrasatorPlayUI;
using Assets.Code.Screens.Factories;

namespace Assets.Code.Screens {
    public abstract class ScreenForwarder<Scr> : Screen where Scr : ForwardedScreen {
        [System.NonSerialized] public Scr currentScreen;

        private IScreenElementTick[] tickElements = new IScreenElementTick[0];

        protected ScreenForwarder() { }

        protected override void init() {
            baseScreenName = screenName;
            var lastSub = Option<ISubscription>.None;
            selectedWorld.subscribe(w => {
                // Unsubscribes the previous child's initScreen subscription before that child is
                // destroyed and replaced.
                foreach (var sub in lastSub) sub.unsubscribe();
                if(currentScreen) Destroy(currentScreen.gameObject);
                currentScreen = Instantiate(getScreen(w));
                currentScreen.transform.SetParent(transform, false);
                currentScreen.init(selectedWorld.value, eventStream, analytics, boostType, dialogFactory);
                lastSub = initScreen().some();
                // The true argument includes inactive children, and the tick list is rebuilt for
                // each new child.
                tickElements = currentScreen.GetComponentsInChildren<IScreenElementTick>(true);
                screenAction(currentScreen);
            });
        }

        protected abstract Scr getScreen(WorldModel world);
        protected abstract ISubscription initScreen();
        protected abstract string screenName { get; }

        public override void tick() {
            foreach (var tick in tickElements) tick.tick();
        }

        public override void enable(IScreenChangeIntent intent) {
            base.enable(intent);
            currentScreen.enable();
        }

        public override void disable() {
            base.disable();
            currentScreen.disable();
        }

        public override bool handleBack() => currentScreen.handleBack();
    }
}
