using System.Collections;
using UnityEngine;

namespace com.beltelor.LORVARELLib {
  public static class RigidBody2DUtils {
    /// <summary>
    /// Coroutine that brakes the body to a stop over duration seconds: each fixed step its
    /// velocity and spin are scaled down linearly from the values at the start, ending at zero.
    /// </summary>
    public static IEnumerator breakRoutineV2(Rigidbody2D body, float duration) {
      var startVelocity = body.velocity;
      var startAngular = body.angularVelocity;
      var passed = 0f;
      while (passed < duration) {
        yield return new WaitForFixedUpdate();
        if (!body) yield break;
        passed += Time.fixedDeltaTime;
        var left = Mathf.Clamp01(1 - passed / duration);
        body.velocity = startVelocity * left;
        body.angularVelocity = startAngular * left;
      }
    }
  }
}
