/*
 * Drives a Spine skeleton for a character that rides a vehicle: the MonoBehaviour holds animation
 * names set in the inspector, and the nested Init wraps it with per-instance state. Init starts
 * the drive animation when constructed, counts how many times in a row the last completed
 * animation finished, and mirrors a reactive alpha onto the skeleton. Its coroutines move the
 * transform between the seat and other spots with CoroutineInterval lerps, flip horizontal scale
 * to face the direction of travel, and finish in idle or drive. eventAnimationRoutine relies on
 * the completion counter to wait until an event animation has played the required number of times.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using Spine;
using Spine.Unity;
using Assets.Code.Screens.PlayUI;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.validations;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine.Serialization;

namespace Assets.Code.Cars {
  public class ChhotaAnimations: MonoBehaviour {
    [SerializeField, NotNull]
    public SkeletonAnimation animation;
    [SerializeField, NotNull]
    public MeshRenderer skeletonRenderer;

    [SerializeField, SpineAnimation] public string
    carDrive, motorcycleDrive, jump, run, idle, grab, dance, repair, throwAnimation, fall, fun, fun2,
    carHappyDrive, motorcycleHappyDrive;

    /// <summary>
    /// Runtime controller for one ChhotaAnimations; every animation change goes through
    /// runAnimation so the completion bookkeeping stays in step.
    /// </summary>
    public class Init {
      private readonly ChhotaAnimations backing;
      private readonly ChhotaCarSpritesBinding.DriveAnimation driveAnimation;
      private readonly Transform t;
      private readonly Transform positionOnCar;
      /// <summary>
      /// Name last requested through runAnimation; compared against lastCompletedAnimationName so
      /// counted completions only apply to the animation currently requested.
      /// </summary>
      [CanBeNull] private string lastRunAnimation;
      /// <summary>
      /// Consecutive completions of lastCompletedAnimationName; reset to 1 whenever a different
      /// animation completes.
      /// </summary>
      private int lastCompletedAnimationCount;
      public SkeletonAnimation animation => backing.animation;
      private string lastCompletedAnimationName = "";

      public Init(
        ChhotaAnimations backing,
        ChhotaCarSpritesBinding.DriveAnimation driveAnimation,
        IRxVal<float> carSpritesAlpha,
        Transform positionOnCar
      ) {
        this.backing = backing;
        this.driveAnimation = driveAnimation;
        this.positionOnCar = positionOnCar;
        t = backing.transform;
        animateDrive();
        
        // Spine raises Complete at the end of each cycle, so a looping animation bumps the count
        // once per loop; for example dance, dance, dance gives 3, then an idle completion sets
        // name to idle and count to 1.
        backing.animation.state.Complete += (state, index, loop) => {
          var name = state.GetCurrent(index).animation.Name;
          if (name == lastCompletedAnimationName) lastCompletedAnimationCount++;
          else {
            lastCompletedAnimationName = name;
            lastCompletedAnimationCount = 1;
          }
        };

        // The subscription lives as long as the character's GameObject and copies each alpha value
        // into the skeleton, so the character fades together with the car sprites.
        carSpritesAlpha.subscribeWhileAlive(
          backing.gameObject,
          alpha => {
            backing.animation.skeleton.A = alpha;
          }
        );
      }

      public void moveToCarPos() {
        t.position = positionOnCar.position;
        t.rotation = positionOnCar.rotation;
      }

      /// <summary>
      /// Unknown event types log an error and fall back to the dance animation instead of throwing.
      /// </summary>
      private string eventAnimationName(ChhotaEvent.EventType type) {
        switch (type) {
          case ChhotaEvent.EventType.Dance: return backing.dance;
          case ChhotaEvent.EventType.Grab: return backing.grab;
          case ChhotaEvent.EventType.Jump: return backing.jump;
          case ChhotaEvent.EventType.Repair: return backing.repair;
          case ChhotaEvent.EventType.Throw: return backing.throwAnimation;
          case ChhotaEvent.EventType.Fall: return backing.fall;
          case ChhotaEvent.EventType.Fun: return backing.fun;
          case ChhotaEvent.EventType.Fun2: return backing.fun2;
          default:
            Log.d.error(new ArgumentOutOfRangeException(nameof(type), type, null));
            return backing.dance;
        }
      }

      private string driveAnimationName(ChhotaCarSpritesBinding.DriveAnimation type) {
        switch (type) {
          case ChhotaCarSpritesBinding.DriveAnimation.CAR: return backing.carDrive;
          case ChhotaCarSpritesBinding.DriveAnimation.MOTORCYCLE: return backing.motorcycleDrive;
          default:
            Log.d.error(new ArgumentOutOfRangeException(nameof(type), type, null));
            return backing.carDrive;
        }
      }

      public void jump() => runAnimation(backing.jump);

      public void idle() => runAnimation(backing.idle);

      public void run() => runAnimation(backing.run);

      /// <summary>
      /// Loops the event animation at actionTimeScale until it has completed eventTimes times, then
      /// restores normal speed and switches to idle; with eventTimes 3 the routine yields frame by
      /// frame until the counter reads 3.
      /// </summary>
      public IEnumerator eventAnimationRoutine(ChhotaEvent.AnimData animData) {
        backing.animation.loop = true;
        backing.animation.timeScale = animData.actionTimeScale;
        runAnimation(eventAnimationName(animData.eventType));
        while (lastAnimationCompletedTimes < animData.eventTimes) {
          yield return null;
        }

        backing.animation.timeScale = 1f;
        idle();
      }

      public void animateDrive() => runAnimation(driveAnimationName(driveAnimation));

      public void animateHappyDrive() => runAnimation(
        driveAnimation == ChhotaCarSpritesBinding.DriveAnimation.MOTORCYCLE ? backing.motorcycleHappyDrive : backing.carHappyDrive
      );

      /// <summary>
      /// Records the requested name before switching the skeleton so lastAnimationCompletedTimes
      /// can tell which animation the completions belong to.
      /// </summary>
      private void runAnimation(string animationName) {
        lastRunAnimation = animationName;
        backing.animation.AnimationName = animationName;
      }
      
      /// <summary>
      /// Yields 0 when the most recent completion was of another animation; for example after
      /// requesting dance while the last completion was idle with count 5, the result is 0.
      /// </summary>
      private int lastAnimationCompletedTimes =>
        lastCompletedAnimationName == lastRunAnimation ? lastCompletedAnimationCount : 0;

      public void timeScale(float timeScale) => backing.animation.timeScale = timeScale;

      /// <summary>
      /// x scale 1 faces the positive x direction and -1 mirrors the character; callers pass
      /// whether the destination lies at a greater x.
      /// </summary>
      public void scaleMovement(bool forward) => t.localScale = new Vector3(forward ? 1 : -1, 1, 1);

      /// <summary>
      /// Splits duration into 10% rising from the seat to 1.5 units above it, a 20% pause, 35%
      /// climbing to an apex 4 units above the midpoint and 35% descending to the target; with 2
      /// seconds that is 0.2, 0.4, 0.7 and 0.7 seconds.
      /// </summary>
      public IEnumerator jumpOutRoutine(Vector3 targetPos, float duration) {
        jump();
        var carPos = t.position;
        scaleMovement(targetPos.x > carPos.x);
        var standingPos = carPos + new Vector3(0, 1.5f, 0);
        var middleJump = (standingPos + targetPos) / 2 + new Vector3(0, 4, 0);

        // Clears any tilt copied from the seat by moveToCarPos so the arc is played upright.
        t.rotation = Quaternion.identity;
        foreach (var _ in new CoroutineInterval(0.1f * duration.seconds())) {
          t.position = Vector3.Lerp(carPos, standingPos, _.value);
          yield return null;
        }

        // Snaps to the standing point so the pause and the following arc start exactly there.
        t.position = standingPos;
        foreach (var _ in new CoroutineInterval(0.2f * duration.seconds())) {
          yield return null;
        }

        foreach (var _ in new CoroutineInterval(0.35f * duration.seconds())) {
          t.position = Vector3.Lerp(standingPos, middleJump, _.value);
          yield return null;
        }
        
        foreach (var _ in new CoroutineInterval(0.35f * duration.seconds())) {
          t.position = Vector3.Lerp(middleJump, targetPos, _.value);
          yield return null;
        }

        scaleMovement(true);
        idle();
      }

      /// <summary>
      /// Runs in a straight line over duration seconds, snaps onto endPos, then faces positive x
      /// and idles.
      /// </summary>
      public IEnumerator goToSpotRoutine(Vector3 endPos, float duration) {
        run();
        var startPos = t.position;
        scaleMovement(endPos.x > startPos.x);
        foreach (var _ in new CoroutineInterval(duration.seconds())) {
          t.position = Vector3.Lerp(startPos, endPos, _.value);
          yield return null;
        }

        t.position = endPos;
        scaleMovement(true);
        idle();
      }

      /// <summary>
      /// Runs for one second to an approach point (1.5 units above the seat for a car, 1 unit below
      /// it for a motorcycle), switches to the drive animation, slides onto the seat over 0.2
      /// seconds and snaps there.
      /// </summary>
      public IEnumerator goBackRoutine() {
        run();
        var carPos = positionOnCar.position;
        var startPos = t.position;
        var standingPos = carPos + new Vector3(0, 1.5f, 0);
        var returnStandingPos = driveAnimation == ChhotaCarSpritesBinding.DriveAnimation.CAR
          ? standingPos
          : (carPos + new Vector3(0, -1, 0));
        var endPos = returnStandingPos;
        scaleMovement(endPos.x > startPos.x);
        foreach (var _ in new CoroutineInterval(1.seconds())) {
          t.position = Vector3.Lerp(startPos, endPos, _.value);
          yield return null;
        }

        scaleMovement(true);
        animateDrive();
        foreach (var _ in new CoroutineInterval(0.2f.seconds())) {
          t.position = Vector3.Lerp(returnStandingPos, carPos, _.value);
          yield return null;
        }

        t.position = carPos;
      }
    }
  }

  /// <summary>
  /// Serializable holder for a reference to one ChhotaAnimations.
  /// </summary>
  [Serializable]
  public class GummyBearAnims {
    [NotNull] public ChhotaAnimations gummyBear;
  }
}
