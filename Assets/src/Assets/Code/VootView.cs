/*
 * On Android with Parts.beltarix on, reports a tap, then starts the Java VootView with the current
 * activity. A listener proxy is passed along, and its Java callbacks report page start, finish,
 * error and close as analytics events.
 */
using System;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Analytics.events;
using com.beltelor.LORVARELGame.Analytics.tlpgame;
using com.beltelor.LORVARELLib.Android;
using UnityEngine;

namespace Assets.Code {
  public static class VootView {
    public static void show(LORVARELAnalytics analytics) {
      // Outside Android, or without Parts.beltarix, nothing is opened and nothing is reported.
      if (Application.platform != RuntimePlatform.Android) return;
      if (!Parts.beltarix) return;

      analytics.report(new AE_VootTV(AE_VootTV.Action.Tap));

      // All handlers are attached before the listener is handed to Java, so each callback already
      // has its report in place.
      var listener = new IVootListener();
      listener.pageStarted += () => analytics.report(new AE_VootTV(AE_VootTV.Action.StartLoading));
      listener.pageFinished += () => analytics.report(new AE_VootTV(AE_VootTV.Action.FinishLoading));
      listener.error += () => analytics.report(new AE_VootTV(AE_VootTV.Action.FailLoading));
      listener.close += () => analytics.report(new AE_VootTV(AE_VootTV.Action.Close));
      Droid.jc("com.beltelor.chhotabheem.VootView").CallStatic(
        "start", AndroidActivity.current.java, listener
      );
    }
    public class IVootListener : JavaProxy {
      /// <summary>
      /// The string names the Java type this proxy stands for.
      /// </summary>
      public IVootListener() : base("com.beltelor.chhotabheem.IVootListener") { }
      public event Action pageStarted;
      public event Action pageFinished;
      public event Action error;
      public event Action close;
      /// <summary>
      /// Each Java callback raises the matching C# event; with no subscribers, ?. makes it do
      /// nothing.
      /// </summary>
      public void onPageStarted() => pageStarted?.Invoke();
      public void onPageFinished() => pageFinished?.Invoke();
      public void onError() => error?.Invoke();
      public void onClose() => close?.Invoke();
    }
  }
}
