/*
 * Emits mud from a wheel while it touches layers in layerMask: the wheel's collision enter and
 * stay events set doMud, and each FixedUpdate switches emission by that flag, sets the rate to
 * wheel speed times emmisionRate, then clears the flag.
 */
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code {
  class WheelParticles : MonoBehaviour {
    public HingeJoint2D wheelJoint;
    public ParticleSystem mudParticles;
    public float emmisionRate = 1;
    public LayerMask layerMask;

    private ParticleSystem.EmissionModule emission;
    private bool doMud;

    public void Start () {
      wheelJoint.gameObject.EnsureComponent<Utils.Collision2DObs>().collisionEnterStay.subscribe(onCollision);
      emission = mudParticles.emission;
    }

    private void onCollision(Collision2D col) {
      // Tests the collider's layer bit against the mask.
      if (((1 << col.gameObject.layer) & layerMask.value) == 0) return;
      doMud = true;
    }

    public void FixedUpdate () {
      emission.enabled = doMud;
      emission.rate = new ParticleSystem.MinMaxCurve(Mathf.Abs(wheelJoint.jointSpeed) * emmisionRate);

      doMud = false;
    }
  }
}
