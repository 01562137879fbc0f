/*
 * A code event that, when fired, passes its serialized rotation offset, duration and DOTween ease
 * to every play screen that PlayScreen.instance yields, doing nothing when it yields none.
 */
using Assets.Code.Screens;
using UnityEngine;
using DG.Tweening;

namespace Assets.MiniScripts.CodeEvents {
  [AddComponentMenu("")]
  class CameraRotationOffsetOverTime : modules.code_events.Events.CodeEvent {
    [SerializeField] Vector3 rotation;
    [SerializeField] float duration = 1.0f;
    [SerializeField] Ease easeType = Ease.Linear;

    public override void onEvent() {
      // Applies the rotation offset only when a play screen exists.
      foreach (PlayScreen playScreen in PlayScreen.instance) {
        playScreen.setRotationOffset(rotation, duration, easeType);
      }
    }
  }
}
