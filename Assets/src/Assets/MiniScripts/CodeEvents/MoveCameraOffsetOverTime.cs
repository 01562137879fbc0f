/*
 * When its event fires, it gives each PlayScreen that PlayScreen.instance yields a camera offset
 * and duration taken from the inspector fields. CameraOffsetData is the read-only pair that
 * carries these two values.
 */
using Assets.Code.Screens;
using Assets.modules.code_events.Events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents {
  [AddComponentMenu("")]
  class MoveCameraOffsetOverTime : CodeEvent {
    [SerializeField] private Vector3 offset;
    [SerializeField] private float duration = 1;

    public override void onEvent() {
      foreach (var playScreen in PlayScreen.instance) playScreen.customCameraOffset = new CameraOffsetData(offset, duration);
    }
  }

  public struct CameraOffsetData {
    public readonly Vector3 offset;
    public readonly float duration;
    public CameraOffsetData(Vector3 offset, float duration) {
      this.offset = offset;
      this.duration = duration;
    }
  }
}
