/*
 * Moves a camera through three states: chase starts following a target, resetChase starts a timed
 * return, and getCameraPos is called repeatedly to give the position for the current state. While
 * chasing, the position eases from the camera's current position toward the target's x and y at
 * the zoom depth. While returning, it slides from a stored start position to the player camera
 * position, using unscaled time.
 */
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents {
  public class CameraChaseController {
    public enum ChaseState : byte {
      None,
      Chasing,
      Returning
    }
    public ChaseState state { get; private set; } = ChaseState.None;

    Transform target;
    float chaseDuration, zoom;
    float resetDuration, resetStartTime;
    Vector3 resetStartPos, cameraChaseVelocity;

    public void chase(Transform target, float chaseDuration, float zoom) {
      this.chaseDuration = chaseDuration;
      this.target = target;
      this.zoom = zoom;
      state = ChaseState.Chasing;
    }

    public void resetChase(float duration, Vector3 resetStartPos) {
      if (state != ChaseState.Chasing) return;
      this.resetStartPos = resetStartPos;
      this.resetDuration = duration;
      resetStartTime = Time.unscaledTime;
      state = ChaseState.Returning;
      // Clears the easing velocity so a later chase starts from rest.
      cameraChaseVelocity = Vector3.zero;
    }

    public Vector3 getCameraPos(Vector3 currentCameraPos, Vector3 playerCamPos) {
      Vector3 pos = Vector3.zero;
      if (state == ChaseState.Chasing) {
        var targetPos = new Vector3(target.transform.position.x, target.transform.position.y, zoom);
        pos = Vector3.SmoothDamp(currentCameraPos, targetPos, ref cameraChaseVelocity, chaseDuration);
      } else if (state == ChaseState.Returning) {
        // This is the fraction of the return that has elapsed: with a duration of 2 and 1 second
        // gone, t is 0.5, so the camera is halfway; Lerp clamps any t past 1.
        var t = (Time.unscaledTime - resetStartTime) / resetDuration;
        pos = Vector3.Lerp(resetStartPos, playerCamPos, t);
        if (t >= 1) {
          state = ChaseState.None;
        }
      }
      // In the None state the result is Vector3.zero.
      return pos;
    }
  }
}
