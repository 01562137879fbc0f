/*
 * The public init stores the world, event stream, analytics, boost type and dialog factory in
 * protected fields and then calls the protected init hook. Subclasses can therefore use every
 * field there. enable and disable only switch the object on and off.
 */
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.PlayUI.DrasatorPlayUI;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// A world-specific screen that a ScreenForwarder instantiates for the selected world and
  /// forwards enable, disable and back to.
  /// </summary>
  public abstract class ForwardedScreen : MonoBehaviour {
    protected WorldModel world;
    protected IObserver<ScreenEvent> eventStream;
    protected LORVARELAnalytics analytics;
    protected IRxRef<BoostType> boostType;
    protected DialogFactory dialogFactory;

    public void init(
      WorldModel world, IObserver<ScreenEvent> eventStream, LORVARELAnalytics analytics,
      IRxRef<BoostType> boostType, DialogFactory dialogFactory
    ) {
      this.world = world;
      this.eventStream = eventStream;
      this.analytics = analytics;
      this.boostType = boostType;
      this.dialogFactory = dialogFactory;
      // Called after every field is set, so overrides may use all of them.
      init();
    }

    protected virtual void init() { }

    public virtual void enable() => gameObject.SetActive(true);
    public virtual void disable() => gameObject.SetActive(false);
    /// <summary>
    /// False means this screen did not handle back.
    /// </summary>
    public virtual bool handleBack() => false;

    protected virtual void OnDisable() { }
  }
}
