/*
 * Provides the shared behaviour of a 2D physics car. A subclass supplies the per-step forces
 * through updatePhysicsInner, and updatePhysics wraps that call with stuck-car loss detection and,
 * for the real player, publishes the last wheel-touched sprite and a fixed-update tick. init must
 * run before updatePhysics: it sets the center of mass, builds the trigger and collision streams,
 * and ends with one updatePhysics call. addSprites supplies carSprites, which LateUpdate, init's
 * particle setup and the material methods read.
 */
using Assets.Code.Screens.PlayUI;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Concurrent;
using System.Linq;
using JetBrains.Annotations;
using Smooth.Pools;
using UnityEngine;

namespace Assets.Code {
  public class BaseCar : MonoBehaviour {
    public Rigidbody2D body;
    [CanBeNull] public Rigidbody2D leftWheel, rightWheel;

    [SerializeField] protected float tiltStrength = 250;
    [SerializeField] protected float maxTiltSpeed = 150;

    [SerializeField] Transform centerOfMass = null;

    public float maxSpeed = 20;
    public float calculatedMaxSpeed => maxSpeed * calculatedBoost;

    /// <summary>
    /// boostEndTime starts at float.MinValue, so this is 1 until speedBoost runs. For example,
    /// speedBoost(1.5f, 2) at time 10 with maxSpeed 20 gives calculatedMaxSpeed 30 until time 12,
    /// then 20 again.
    /// </summary>
    public float calculatedBoost =>
      Time.time < boostEndTime ? boostSpeedMultiplier : 1;

    public PlayUI customGameUIPrefab;

    private readonly Subject<Unit> _onFixedUpdate =
      new Subject<Unit>();
    public IObservable<Unit> onFixedUpdate => _onFixedUpdate;

    public IObservable<Collider2D> finishTrigger;
    public IObservable<Collider2D> carTrigger;
    public IObservable<Collision2D> collisions;

    [SerializeField] protected float cantMoveDelaySeconds = 4f;
    [SerializeField] protected float movingVelocityThreshold = 3f;

    protected bool flippedOver = false;
    private float lastMoveTime = 0;
    /// <summary>
    /// Gates the wheel-touch sprite, the onFixedUpdate tick and the collision subscriptions, so
    /// other cars skip that work.
    /// </summary>
    private bool realPlayer = false;
    public bool lost = false;

    public CarSprites carSprites { get; private set; }
    public bool wheelPositionsLocked = false;

    /// <summary>
    /// Collects the sprite from wheel contacts between physics steps. updatePhysics copies it into
    /// _wheelTouch and then clears it, so _wheelTouch is none after any step with no wheel contact.
    /// </summary>
    Option<Sprite> wheelTouchSprite = F.none<Sprite>();
    private RxRef<Option<Sprite>> _wheelTouch = new RxRef<Option<Sprite>>(F.none<Sprite>());
    public IRxVal<Option<Sprite>> wheelTouch => _wheelTouch;

    public Option<ChhotaCarParticles> chhotaParticles = F.none<ChhotaCarParticles>();

    Material originalMaterial;
    [System.NonSerialized] public bool materialChanged;

    public void updatePhysics(
      bool accelerate, bool goBack = false, float tilt = 0
    ) {
      updatePhysicsInner(accelerate, goBack, tilt);

      if (realPlayer) {
        _wheelTouch.value = wheelTouchSprite;
        wheelTouchSprite = F.none<Sprite>();

        _onFixedUpdate.push(Unit._);
      }

      // A flipped car is lost once it has stayed below the speed threshold for longer than the
      // delay. With a threshold of 3 and a delay of 4, a flipped car crawling at 2 since time 10
      // is lost at the first step after time 14. Nothing here resets lost.
      if (body.velocity.magnitude >= movingVelocityThreshold) refreshLastMoveTime();
      if (flippedOver && Time.time - lastMoveTime > cantMoveDelaySeconds) lost = true;
    }

    public void refreshLastMoveTime() => lastMoveTime = Time.time;

    public virtual void updatePhysicsInner(
      bool accelerate, bool goBack, float tilt
    ) {
    }

    void LateUpdate() {
      if (carSprites) carSprites.lateUpdate(wheelPositionsLocked);
    }

    public virtual bool disableCarAudio => false;

    public virtual void init(bool realPlayer = false) {
      this.realPlayer = realPlayer;

      body.centerOfMass = centerOfMass.localPosition;

      // Only non-kinematic bodies get a trigger component and continuous collision detection.
      var rigidBodies =
        gameObject.GetComponentsInChildren<Rigidbody2D>().Where(rb => !rb.isKinematic);

      var triggers =
        rigidBodies
          .Select(b => b.gameObject.AddComponent<TriggerEnter2D>().triggerEnter.asObservable)
          .ToArray();

      // All per-body trigger streams are merged into one, and finishTrigger keeps only colliders
      // tagged "finish".
      var allTriggers = triggers.joinAll();
      carTrigger = allTriggers;

      finishTrigger = allTriggers.filter(c => c.CompareTag("finish"));

      foreach (var rb in rigidBodies)
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

      // Emission and the particle object are switched off now and switched back on, then played,
      // one frame later through ASync.NextFrame.
      if (carSprites && carSprites.particles) {
        var particles = carSprites.particles;
        var emission = particles.emission;
        emission.enabled = false;
        particles.gameObject.SetActive(false);

        ASync.NextFrame(this, delegate {
          particles.gameObject.SetActive(true);
          emission.enabled = true;
          particles.Play();
        });
      }

      // collisions always exists, but only the real player's wheels and body push into it, so for
      // other cars it never emits.
      var collSubj = new Subject<Collision2D>();
      collisions = collSubj;
      if (realPlayer) {
        // Collisions
        if (leftWheel) {
          var leftObs = leftWheel.gameObject.EnsureComponent<Collision2DObs>();
          leftObs.collisionEnter.subscribe(collSubj.push);
          leftObs.collisionEnterStay.subscribe(onWheelTouch);
        }

        if (rightWheel) {
          var rightObs = rightWheel.gameObject.EnsureComponent<Collision2DObs>();
          rightObs.collisionEnter.subscribe(collSubj.push);
          rightObs.collisionEnterStay.subscribe(onWheelTouch);
        }

        body.gameObject.EnsureComponent<Collision2DObs>()
          .collisionEnter.subscribe(collSubj.push);
      }

      updatePhysics(false);
    }

    /// <summary>
    /// Skips contacts without a sprite; the last qualifying contact before the next updatePhysics
    /// wins.
    /// </summary>
    void onWheelTouch(Collision2D col) {
      if (!col.gameObject) return;
      var sRenderer = col.gameObject.GetComponent<SpriteRenderer>();
      if (!sRenderer) return;
      if (!sRenderer.sprite) return;
      wheelTouchSprite = sRenderer.sprite.some();
    }

    public virtual void addSprites(CarSprites carSpritesPrefab, UnityEngine.Audio.AudioMixerGroup carAudioGroup) {
      carSprites = Instantiate(carSpritesPrefab);

      // When the prefab has chhota particles, a copy is parented to the sprites at their local
      // origin.
      foreach (var cp in F.opt(carSprites.chhotaParticles)) {
        var instance = Instantiate(cp);
        instance.transform.SetParent(carSprites.transform);
        instance.transform.localPosition = Vector3.zero;
        chhotaParticles = instance.some();
      }
      carSprites.init(this, carAudioGroup);
    }

    public void lockWheelPositions(bool locked) { wheelPositionsLocked = locked; }

    public void setMaterial(Material mat) {
      materialChanged = true;
      setMaterialInner(mat);
    }

    /// <summary>
    /// originalMaterial is taken from the first renderer on the first call only, so restoreMaterial
    /// does nothing until setMaterial has run once.
    /// </summary>
    void setMaterialInner(Material mat) {
      foreach (var r in carSprites.GetComponentsInChildren<SpriteRenderer>()) {
        if (!originalMaterial) {
          originalMaterial = r.sharedMaterial;
        }
        r.sharedMaterial = mat;
      }
    }

    public void restoreMaterial() {
      if (!originalMaterial) return;
      materialChanged = false;
      setMaterialInner(originalMaterial);
    }

    public float getCurrentSpeedRatio() {
      return Mathf.Clamp01(body.velocity.magnitude / calculatedMaxSpeed);
    }

    float boostSpeedMultiplier = 1;
    float boostEndTime = float.MinValue;

    public void speedBoost(float speedMultiplier, float boostDuration) {
      boostSpeedMultiplier = speedMultiplier;
      boostEndTime = Time.time + boostDuration;
    }

    /// <summary>
    /// Unlike init, this includes kinematic bodies; the pooled list is returned after use.
    /// </summary>
    public void setGravityScale(float gravity) {
      var list = ListPool<Rigidbody2D>.Instance.Borrow();
      GetComponentsInChildren(list);
      foreach (var rb in list) rb.gravityScale = gravity;
      ListPool<Rigidbody2D>.Instance.Release(list);
    }
  }
}
