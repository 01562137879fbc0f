/*
 * Emits mud at the point where a wheel touches layers in layerMask, aimed along the surface.
 * Collision events store the first contact and set doMud; each FixedUpdate, emission is switched
 * by that flag, and only while it is set are the rate and start speed scaled by wheel speed and
 * the particle transforms moved to the contact. The flag is cleared afterwards, so emission stops
 * on the first physics step without a contact.
 */
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Assets.Code {
  class WheelParticlesAdvanced : MonoBehaviour {
    public HingeJoint2D wheelJoint;
    public ParticleSystem mudParticles;
    public float emmisionRate = 1;
    public float speedRate = 1;
    public LayerMask layerMask;

    public Vector3 rotationForward;
    public Vector3 rotationBack;

    public Vector3 posForward;
    public Vector3 posBack;

    public Transform particlesParent;
    public Transform particlesInner;

    private ParticleSystem.EmissionModule emission;
    private bool doMud;
    private ContactPoint2D contact;


    public void Start () {
      wheelJoint.gameObject.EnsureComponent<Utils.Collision2DObs>().collisionEnterStay.subscribe(onCollision);
      emission = mudParticles.emission;
    }

    private void onCollision(Collision2D col) {
      if (((1 << col.gameObject.layer) & layerMask.value) == 0) return;
      // Only the first contact point is kept.
      contact = col.contacts[0];
      doMud = true;
    }

    public void FixedUpdate () {
      emission.enabled = doMud;

      if (!doMud) return;

      float speed = wheelJoint.jointSpeed;
      emission.rate = new ParticleSystem.MinMaxCurve(Mathf.Abs(speed) * emmisionRate);
      mudParticles.startSpeed = Mathf.Abs(speed) * speedRate;

      particlesParent.position = new Vector3(contact.point.x, contact.point.y, transform.position.z);
      // The normal's angle minus 90° points the parent's up axis along the normal; flat ground
      // with normal (0,1) gives a rotation of 0.
      particlesParent.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(contact.normal.y, contact.normal.x) * Mathf.Rad2Deg - 90f);

      // The wheel's spin direction picks which preset offset and angle the inner emitter uses.
      particlesInner.localEulerAngles = speed > 0 ? rotationForward : rotationBack;
      particlesInner.localPosition = speed > 0 ? posForward : posBack;

      doMud = false;
    }
  }
}
