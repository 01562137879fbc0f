/*
 * The daily rewards screen pushes a single back event on its event stream when its close button is
 * clicked.
 */
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Components;
using UnityEngine;

namespace Assets.Code.Daily {
  /// <summary>The daily rewards screen; close goes back.</summary>
  public class DailyRewards : Assets.Code.Screens.Screen {
    [SerializeField] UIClickForwarder close;

    protected override void init() {
      base.init();
      // Close is optional; without it nothing is subscribed and the screen has no close action of
      // its own.
      if (close) close.onClick.subscribe(_ => eventStream.push(ScreenEventBackClicked.once));
    }
  }
}
