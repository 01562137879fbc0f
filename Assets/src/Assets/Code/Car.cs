/*
 * Drives a physics car each physics step by turning accelerate, brake and tilt input into motor
 * settings on its child wheel and hinge joints and into forces and torque on the body. init must
 * run first: it collects the joints and subscribes to wheel contact events, which stamp the times
 * that updatePhysicsInner later reads. Motor speed is wheelSpeed times the boost, scaled down by
 * optional coefficients for easing towards top speed, easing from a standstill and slowing while
 * the front wheel is off the ground. lastState carries the previous accelerate value between steps
 * so that unchanged joints need not be rewritten.
 */
using System;
using AdvancedInspector;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code {
  public class Car : BaseCar {
    ////	Settings
    private bool lastState = true;
    public float wheelSpeed = 1500;
    public float wheelForce = 50;

    public float forceRight = 100;
    public Vector2 relativeForce = Vector2.zero;

    public float rotationForce = 0;

    /// <summary>
    /// The private properties below return these flags under the names given to the Inspect
    /// attributes, which use them to show the related fields.
    /// </summary>
    [SerializeField] private bool smoothMaxSpeed = false;
    /// <summary>
    /// Width of the speed band just under calculatedMaxSpeed in which motor speed fades linearly to
    /// zero.
    /// </summary>
    [Inspect("smoothMaxSpeedOn")]
    [SerializeField] private float smoothMaxSpeedWindow = 5;

    [NonSerialized]
    public Subject<float> collisionForcesWithTerrain = new Subject<float>();

    [SerializeField] private bool isMotorcycle = false;

    [SerializeField] private bool smoothSpeedup = false;
    [Inspect("smoothSpeedupOn")]
    [SerializeField] private float smoothSpeedupThreshold = 0.0f;
    [Inspect("smoothSpeedupOn")]
    [SerializeField] private float smoothSpeedupRatio = 0.1f;

    [SerializeField] private bool disableMotorOnHighSpeed = false;
    [SerializeField] private bool lowerSpeedWhenFrontWheelNotTouching = false;
    [Inspect("lowerSpeedOn")]
    [SerializeField] private float lowerSpeedDelay = 0.1f;
    [Inspect("lowerSpeedOn")]
    [SerializeField] private float lowerSpeedAngularVelocityThreshold = 20f;
    [Inspect("lowerSpeedOn")]
    [SerializeField] private float lowerSpeedRatio = 0.5f;

    [Header("Stop when button is released")]
    [SerializeField] private bool brakeWhenReleased = false;
    [Inspect("brakeWhenReleasedOn")]
    [SerializeField] private float brakeWheelForce = 50;

    private bool tiltLimitActive = true;
    /// <summary>
    /// Tilt input may push the body's z angle up to this many degrees either way while the limit is
    /// active.
    /// </summary>
    [SerializeField] private float tiltLimit = 45;

    private WheelJoint2D[] wheelJoints;
    private HingeJoint2D[] hingeJoints;
    private SliderJoint2D[] sliders;
    private Rigidbody2D[] wheels;
    private HingeJoint2D leftWheelJoint;

    /// <summary>
    /// Time.time of the latest right wheel contact.
    /// </summary>
    [NonSerialized]
    public float lastWheelCollision = 0f;
    /// <summary>
    /// Time.time of the latest left wheel contact, used to tell whether the front wheel has left
    /// the ground.
    /// </summary>
    private float lastWheelLeftCollision = 0f;

    [Serializable] public class UnityOptionTweenAnimation : UnityOption<DOTweenAnimation> {};
    [SerializeField] private UnityOptionTweenAnimation carLightsOpt;
    public Option<DOTweenAnimation> getCarLightsOpt() => carLightsOpt.value;

    #pragma warning disable 169
    private void onLeftWheelContact(Collision2D c) => lastWheelLeftCollision = Time.time;

    private bool smoothMaxSpeedOn => smoothMaxSpeed;
    private bool smoothSpeedupOn => smoothSpeedup;
    private bool lowerSpeedOn => lowerSpeedWhenFrontWheelNotTouching;
    private bool brakeWhenReleasedOn => brakeWhenReleased;

    public override void init(bool realPlayer = false) {
      wheelJoints = GetComponentsInChildren<WheelJoint2D>();
      hingeJoints = GetComponentsInChildren<HingeJoint2D>();
      sliders = GetComponentsInChildren<SliderJoint2D>();
      if (leftWheel) leftWheel.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(onLeftWheelContact);
      if (rightWheel) rightWheel.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(onRightWheelContact);
      base.init(realPlayer);
    }

    //	This function does all the real work, i.e. applies forces to the car
    public override void updatePhysicsInner(bool accelerate, bool goBack, float tilt) {
      float absVel = body.velocity.magnitude;
      float forwardVel = calcForwardVelocity();
      float angVel = body.angularVelocity;

      // Releasing the button brakes only when brakeWhenReleased is set.
      bool backBrake = !accelerate && brakeWhenReleased;

      // Cuts acceleration only while moving rightwards above the maximum speed.
      if (body.velocity.x > 0 && absVel > calculatedMaxSpeed) accelerate = false;
      #region Calculate motor strength
      float speedCoef = 1f;
      float speedLowerCoef = 1f;

      //	Smooth max speed
      if (accelerate && smoothMaxSpeed) {
        float swMin = calculatedMaxSpeed - smoothMaxSpeedWindow;
        if (absVel > swMin) {
          // Example: max 20 and window 5 give swMin 15, so at speed 17.5 the coefficient is 0.5;
          // Mathf.Lerp clamps, so above 20 it stays 0.
          speedCoef = Mathf.Lerp(1.0f, 0.0f, (absVel - swMin) / smoothMaxSpeedWindow);
        }
      }
      
      if (accelerate && smoothSpeedup) {
        if (forwardVel < smoothSpeedupThreshold) {
          // Example: threshold 4, ratio 0.1 and forward speed 2 give 0.55; a backward speed clamps
          // to 0.1. Min keeps the smaller of this and the max speed fade.
          speedCoef = Math.Min(speedCoef, Mathf.Lerp(smoothSpeedupRatio, 1.0f, forwardVel / smoothSpeedupThreshold));
        }
      }

      if (lowerSpeedWhenFrontWheelNotTouching) {
        // The front wheel counts as airborne once no contact has come for lowerSpeedDelay seconds
        // while the body spins faster than the threshold.
        if (Time.time - lastWheelLeftCollision > lowerSpeedDelay && angVel > lowerSpeedAngularVelocityThreshold) {
          speedLowerCoef = Math.Min(speedLowerCoef, lowerSpeedRatio);
        }
      }

      float motorSpeed = accelerate ? wheelSpeed * calculatedBoost * speedCoef * speedLowerCoef : 0.0f;
      float motorTorque = wheelForce;
      bool useMotor = accelerate;

      // Braking holds the wheels at speed 0 with brakeWheelForce as the torque limit.
      if (backBrake) {
        motorSpeed = 0.0f;
        motorTorque = brakeWheelForce;
        useMotor = true;
      }
      #endregion

      //	Apply forces to wheel joints
      if (!(lastState == accelerate && !smoothMaxSpeed && !smoothSpeedup && !disableMotorOnHighSpeed) || brakeWhenReleased) {
        for (int i = 0; i < wheelJoints.Length; i++) {
          var joint = wheelJoints[i];
          JointMotor2D motor = joint.motor;
          // Wheel joints take the negated speed, and hinge joints take it unchanged.
          motor.motorSpeed = -motorSpeed;
          motor.maxMotorTorque = motorTorque;
          joint.motor = motor;
          bool enableMotor = useMotor;
          // A wheel already spinning faster than the target is left free, so the motor does not
          // slow it.
          if (!backBrake && disableMotorOnHighSpeed && joint.jointSpeed < -motorSpeed) {
            enableMotor = false;
          }
          joint.useMotor = enableMotor;
        }
        for (int i = 0; i < hingeJoints.Length; i++) {
          var joint = hingeJoints[i];
          JointMotor2D motor = joint.motor;
          motor.motorSpeed = motorSpeed;
          motor.maxMotorTorque = motorTorque;
          joint.motor = motor;
          bool enableMotor = useMotor;
          if (!backBrake && disableMotorOnHighSpeed && joint.jointSpeed > motorSpeed) {
            enableMotor = false;
          }
          joint.useMotor = enableMotor;
        }
      }
      for (int i = 0; i < sliders.Length; i++) {
        SliderJoint2D slider = sliders[i];
        JointMotor2D motor = slider.motor;
        motor.maxMotorTorque = 100f;
        motor.motorSpeed = slider.jointTranslation * 100f;
        slider.motor = motor;
        slider.useMotor = false;
      }

      float angle = body.transform.eulerAngles.z;
      if (!isMotorcycle) {
        // eulerAngles.z lies in 0 to 360, so 90 to 270 means the roof points down; motorcycles
        // count as flipped only in the narrower 100 to 240 band.
        flippedOver = angle >= 90 && angle <= 270;
      } else {
        flippedOver = angle >= 100 && angle <= 240;
      }

      //Apply impulse forces
      if (accelerate) {
        if (!flippedOver) {
          body.AddForce(new Vector2(forceRight * speedCoef, 0));
          if (relativeForce.x != 0 || relativeForce.y != 0) body.AddRelativeForce(relativeForce);
          // Torque is added only when its sign differs from the current spin, including when the
          // body is not spinning.
          if (!Mathf.Approximately(rotationForce, 0) && Math.Sign(rotationForce) != Math.Sign(angVel)) {
            body.AddTorque(rotationForce);
          }
        }
      }

      if (isMotorcycle && mudParticles) {
        ParticleSystem.EmissionModule emis = mudParticles.emission;
        emis.enabled = doMud;
        // Emission follows the left wheel speed, one particle rate unit per 5 units of joint
        // speed.
        emis.rate = new ParticleSystem.MinMaxCurve(Mathf.Abs(leftWheelJoint.jointSpeed) / 5);
        // Cleared each step so emission stays on only while contacts keep setting it.
        doMud = false;
      }

      if (tilt > 0) {
        if (body.angularVelocity < maxTiltSpeed) {
          // Example with tiltLimit 45: angles 30 or 200 let positive tilt act, 60 blocks it; the
          // negative branch mirrors this, allowing above 315 or below 270.
          if (!tiltLimitActive || angle > 90 || (angle < tiltLimit)) {
            body.AddTorque(tilt * tiltStrength);
          }
        }
      } else if (tilt < 0) {
        if (body.angularVelocity > -maxTiltSpeed) {
          if (!tiltLimitActive || angle < 270 || (angle > 360 - tiltLimit)) {
            body.AddTorque(tilt * tiltStrength);
          }
        }
      }
      lastState = accelerate;
    }

    protected float calcForwardVelocity() {
      return Vector3.Dot(body.transform.right.normalized, body.velocity);
    }

    private bool doMud = false;
    private ParticleSystem mudParticles;

    public void toggleLimitTilt(bool tiltLimitActive) => this.tiltLimitActive = tiltLimitActive;

    #pragma warning disable 169
    private void onTerrainContact(Collision2D c) { if (c.gameObject.layer == (int) SRLayers.Terrain) doMud = true; }
    private void onRightWheelContact(Collision2D c) => lastWheelCollision = Time.time;
  }
}
