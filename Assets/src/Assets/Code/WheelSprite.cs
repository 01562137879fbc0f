/*
 * Makes a wheel sprite track its physics wheel. init must run first, because it stores the
 * references and starting offsets that each onLateUpdate uses. onLateUpdate copies the wheel's
 * rotation, places the sprite at the stored gap from the wheel's body-space position, and limits
 * its drift from the start.
 */
using UnityEngine;

namespace Assets.Code {
  public class WheelSprite : MonoBehaviour {
    protected Rigidbody2D carWheel;
    protected Vector3 spriteToRealDiff;
    protected Vector3 initialPos;
    protected Vector3 initialPhysicsPos;
    protected BaseCar car;
    protected const float maxWheelDist = 0.8f;

    public virtual void init(Rigidbody2D carWheel, BaseCar car) {
      this.carWheel = carWheel;
      this.car = car;
      initialPos = transform.localPosition;
      initialPhysicsPos = car.body.transform.worldToLocalMatrix.MultiplyVector(currentWheelRelativePos());
      // Fixed gap between sprite and physics wheel in the body's space, captured before any motion
      // so the sprite keeps its authored placement.
      spriteToRealDiff = transform.localPosition - initialPhysicsPos;
    }

    public virtual void rotateWheelsInMenu(float amount) {
      transform.Rotate(new Vector3(0, 0, amount));
    }

    protected Vector3 currentWheelRelativePos() {
      return carWheel.transform.position - car.body.transform.position;
    }
    
    public virtual void onLateUpdate(bool wheelPositionsLocked) {
      transform.localRotation = carWheel.transform.localRotation;
      var worldToLocalMatrix = car.body.transform.worldToLocalMatrix;
      transform.localPosition = spriteToRealDiff + worldToLocalMatrix.MultiplyVector(currentWheelRelativePos());
      // Drift from initialPos is capped at 0.8 units, or at 0 when the wheels are locked, which
      // holds the sprite at its start.
      transform.localPosition = initialPos + Vector3.ClampMagnitude(transform.localPosition - initialPos, wheelPositionsLocked ? 0 : maxWheelDist);
    }
  }
}
