/*
 * Two scene events forward their inspector values to each PlayScreen in PlayScreen.instance. One
 * starts a camera chase of a chosen transform with a duration and zoom depth; the other starts the
 * return over its own duration.
 */
using Assets.Code.Screens;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents {
  [AddComponentMenu("")]
  public class CameraChaseEvent : modules.code_events.Events.CodeEvent {
    [SerializeField, NotNull] Transform transformToChase;
    [SerializeField] float duration;
    [SerializeField] float zoom = -40f;

    public override void onEvent() {
      foreach (PlayScreen playScreen in PlayScreen.instance) {
        playScreen.setChase(transformToChase, duration, zoom);
      }
    }
  }

  [AddComponentMenu("")]
  public class CameraResetChaseEvent : modules.code_events.Events.CodeEvent {
    [SerializeField] float duration;

    public override void onEvent() {
      foreach (PlayScreen playScreen in PlayScreen.instance) {
        playScreen.resetChase(duration);
      }
    }
  }
}
