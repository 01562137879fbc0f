/*
 * Each call forwards a level event to whichever car or play screen the static PlayScreen accessors
 * hold at that moment; this class keeps no state of its own. Car calls log through logNoCarError
 * at error level when no car exists. Camera calls log at warn level, and only when that level is
 * enabled. The camera overrides are wrapped with some() to set a value and cleared with none.
 */
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// Public hooks for level events. Every call is ignored, with an error or warning logged, when no
  /// car or play screen exists.
  /// </summary>
  public class CarFunctions : MonoBehaviour {
    /// <summary>
    /// Both are expression-bodied properties, so every access reads PlayScreen afresh and no
    /// instance is cached between calls.
    /// </summary>
    private static Option<BaseCar> carOpt => PlayScreen.carInstance;
    private static Option<PlayScreen> playScreenOpt => PlayScreen.instance;

    public void setControlsActive(bool active) {
      // The Option is read once into os so that the empty check and the loop act on the same
      // value.
      var os = playScreenOpt;
      if (os.isNone) logNoCarError($"{nameof(setControlsActive)}({active})");
      // Iterating the Option runs the body once when it holds a value and not at all when it is
      // empty.
      foreach (PlayScreen screen in os) screen.setControlsActive(active);
    }

    public void lockWheelPositions(bool locked) {
      var os = carOpt;
      if (os.isNone) logNoCarError($"{nameof(lockWheelPositions)}({locked})");
      foreach (var car in os) car.lockWheelPositions(locked);
    }

    public void setMaterial(Material mat) {
      var os = carOpt;
      if (os.isNone) logNoCarError($"{nameof(setMaterial)}({mat})");
      foreach (var car in os) car.setMaterial(mat);
    }

    public void restoreMaterial() {
      var os = carOpt;
      if (os.isNone) logNoCarError($"{nameof(restoreMaterial)}()");
      foreach (var car in os) car.restoreMaterial();
    }
		
		public void gameOver () {
      var os = carOpt;
      if (os.isNone) logNoCarError($"{nameof(gameOver)}()");
      // Only the car's lost flag is set here; nothing else is triggered from this method.
      foreach (var car in os) car.lost = true;
		}

    private static void logNoCarError(string s) {
      // Unlike the camera warnings, this error is written without first checking whether the log
      // level is enabled.
      Log.d.error($"{nameof(CarFunctions)} - {s}: no car instance found!");
    }

    #region Camera custom settings
    public void setCameraMove(bool move) {
      // The return leaves the method after the single value is handled, so the warning below runs
      // only when the instance is empty.
      foreach (var instance in PlayScreen.instance) {
        instance.moveCamera = move;
        return;
      }
      // The isWarn check comes first, so with warnings filtered out the && stops early and the
      // message string is never built.
      if (PlayScreen.instance.isNone && Log.d.isWarn()) Log.d.warn($"{nameof(CarFunctions)}.{nameof(setCameraMove)}({move}): {nameof(PlayScreen)} is empty!");
    }

    public void setCameraMoveSpeed(float speed) {
      foreach (var instance in PlayScreen.instance) {
        // The speed is wrapped with some() to mark it as a custom override that stays in place
        // until resetCameraMoveSpeed clears it.
        instance.customCameraMoveSpeed = speed.some();
        return;
      }
      if (PlayScreen.instance.isNone && Log.d.isWarn()) Log.d.warn($"{nameof(CarFunctions)}.{nameof(setCameraMoveSpeed)}({speed}): {nameof(PlayScreen)} is empty!");
    }

    public void resetCameraMoveSpeed() {
      foreach (var instance in PlayScreen.instance) {
        // Setting none drops the custom camera speed.
        instance.customCameraMoveSpeed = F.none<float>();
        return;
      }
      if (PlayScreen.instance.isNone && Log.d.isWarn()) Log.d.warn($"{nameof(CarFunctions)}.{nameof(resetCameraMoveSpeed)}(): {nameof(PlayScreen)} is empty!");
    }

    public void setCameraZoom(float value) {
      foreach (var instance in PlayScreen.instance) {
        // The zoom works the same way: some() sets an override and resetCameraZoom puts back none.
        instance.customCameraZoom = value.some();
        return;
      }
      if (PlayScreen.instance.isNone && Log.d.isWarn()) Log.d.warn($"{nameof(CarFunctions)}.{nameof(setCameraZoom)}({value}): {nameof(PlayScreen)} is empty!");
    }

    public void resetCameraZoom() {
      foreach (var instance in PlayScreen.instance) {
        instance.customCameraZoom = F.none<float>();
        return;
      }
      if (PlayScreen.instance.isNone && Log.d.isWarn()) Log.d.warn($"{nameof(CarFunctions)}.{nameof(resetCameraZoom)}(): {nameof(PlayScreen)} is empty!");
    }

    public void setCameraZoomSpeed(float value) {
      foreach (var instance in PlayScreen.instance) {
        instance.customCameraZoomSpeed = value.some();
        return;
      }
      if (PlayScreen.instance.isNone && Log.d.isWarn()) Log.d.warn($"{nameof(CarFunctions)}.{nameof(setCameraZoomSpeed)}({value}): {nameof(PlayScreen)} is empty!");
    }

    public void resetCameraZoomSpeed() {
      foreach (var instance in PlayScreen.instance) {
        instance.customCameraZoomSpeed = F.none<float>();
        return;
      }
      if (PlayScreen.instance.isNone && Log.d.isWarn()) Log.d.warn($"{nameof(CarFunctions)}.{nameof(resetCameraZoomSpeed)}(): {nameof(PlayScreen)} is empty!");
    }
    #endregion

    /// <summary>
    /// The time is passed on unchecked, so a zero or negative value reaches carSprites as is.
    /// </summary>
    public void fadeOut(float time) {
      var os = carOpt;
      if (os.isNone) logNoCarError($"{nameof(fadeOut)}({time})");
      foreach (var car in os) car.carSprites.fadeOut(time, 0f);
    }

    public void fadeIn(float time) {
      var os = carOpt;
      if (os.isNone) logNoCarError($"{nameof(fadeIn)}({time})");
      foreach (var car in os) car.carSprites.fadeIn(time);
    }

    public void toggleTiltLimit(bool limit) {
      // Only a Car supports the tilt limit; other BaseCar types become none and are reported as a
      // missing car.
      var os = carOpt.flatMap(car => (car as Car).opt());
      if (os.isNone) logNoCarError($"{nameof(toggleTiltLimit)}({limit})");
      // Car.updatePhysicsInner reads this flag when it applies tilt torque, so the change takes
      // effect on the next physics step.
      foreach (var car in os) car.toggleLimitTilt(limit);
    }
  }
}
