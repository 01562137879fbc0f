/*
 * Wheel sprite that only slides along the line from its start position toward the anchor, and
 * never rotates, not even in the menu.
 */
using UnityEngine;

namespace Assets.Code {
  public class WheelPistonSprite : WheelSprite {
    public Transform anchor;
    private Vector3 direction;
    
    public override void init(Rigidbody2D carWheel, BaseCar car) {
      base.init(carWheel, car);
      direction = Vector3.Normalize(anchor.localPosition - initialPos);
    }
    
    public override void rotateWheelsInMenu(float amount) { }
    
    public override void onLateUpdate(bool wheelPositionsLocked) {
      var worldToLocalMatrix = car.body.transform.worldToLocalMatrix;
      var localSpaceWheelPosition = worldToLocalMatrix.MultiplyVector(currentWheelRelativePos());
      var positionDelta = localSpaceWheelPosition - initialPhysicsPos;
      // The dot product keeps only the motion along the axis; for example, a delta of (0.3, 0.4)
      // on an axis of (0, 1) moves the sprite 0.4.
      var projectedDelta = Vector2.Dot(positionDelta, direction);
      transform.localPosition = initialPos + (direction * projectedDelta);
    }
  }
}
