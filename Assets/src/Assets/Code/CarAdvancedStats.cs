/*
 * Per-car tuning values kept as component fields, each with a default the inspector can override.
 */
using UnityEngine;

namespace Assets.Code {
  public class CarAdvancedStats : MonoBehaviour {
    public Sprite buttonImage;
    public float wheelsFriction = 4;
    public float acceleration = 80;
    public float maxSpeed = 80;
    public float tilt = 250;
  }
}
