// Stand-in for the Unity engine's 2D physics (Rigidbody2D, Collider2D, Collision2D, joints):
// keeps the values code sets and simulates nothing; forces are not integrated and bodies move
// only where code moves them. The host or a test sends trigger and collision messages; nothing
// here makes a Collision2D.
namespace UnityEngine {
  public enum ForceMode2D { Force, Impulse }

  public enum CollisionDetectionMode2D { Discrete, Continuous }

  public class Rigidbody2D : Component {
    public Vector2 velocity, centerOfMass;
    public float angularVelocity, gravityScale = 1;
    public bool isKinematic;
    public CollisionDetectionMode2D collisionDetectionMode;

    // The body sits where its transform is.
    public Vector2 position {
      get => transform.position;
      set => transform.position = new Vector3(value.x, value.y, transform.position.z);
    }

    // Degrees around z.
    public float rotation {
      get => transform.eulerAngles.z;
      set => transform.rotation = Quaternion.Euler(0, 0, value);
    }

    public void MovePosition(Vector2 position) => this.position = position;
    public void MoveRotation(float angle) => rotation = angle;

    // As the engine's: what was added since the step (nothing steps here, so until reset).
    public Vector2 totalForce;
    public float totalTorque;

    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) => totalForce += force;
    public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force) { }
    public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force) => totalTorque += torque;

    // No contacts are simulated, so the body touches nothing.
    public bool IsTouchingLayers() => false;
  }

  public class Collider2D : Behaviour {
    public bool isTrigger;

    // The body on this object or the nearest parent, as the engine's.
    public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
  }

  public struct ContactPoint2D {
    public Vector2 point, normal;
  }

  // One contact with another collider, as the engine reports it.
  public class Collision2D {
    public readonly Collider2D collider;
    public readonly ContactPoint2D[] contacts;

    public GameObject gameObject => collider.gameObject;
  }

  public struct JointMotor2D {
    public float motorSpeed, maxMotorTorque;
  }

  public class Joint2D : Behaviour { }

  public class AnchoredJoint2D : Joint2D { }

  public class HingeJoint2D : AnchoredJoint2D {
    public JointMotor2D motor;
    public bool useMotor;
    // Nothing turns the joint, so its speed is what was last set.
    public float jointSpeed;
  }

  public class WheelJoint2D : AnchoredJoint2D {
    public JointMotor2D motor;
    public bool useMotor;
    public float jointSpeed;
  }

  public class SliderJoint2D : AnchoredJoint2D {
    public JointMotor2D motor;
    public bool useMotor;
    public float jointTranslation;
  }
}
