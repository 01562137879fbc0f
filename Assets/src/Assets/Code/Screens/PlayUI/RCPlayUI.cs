/*
 * Adds a turbo button to the standard play UI for RC levels and reports the finishing place when
 * the level is completed. init snapshots the car's speed settings. Each accepted turbo tap then
 * applies the turbo settings, starts the cooldown, plays the sound and turns on the particles,
 * until a delayed call restores the snapshot. Update counts the cooldown down and draws it on the
 * turbo image.
 */
using System;
using Assets.Code.Models;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public class RCPlayUI : StandardPlayUI, IMB_Update {
    [Serializable]
    public class CarSpeedParameters {
      [SerializeField] private float maxSpeed;
      [SerializeField] private float wheelSpeed;
      [SerializeField] private float wheelForce;
      [SerializeField] private float forceRight;
      [SerializeField] private float rotationForce;
      [SerializeField] private Vector2 relativeForce;

      /// <summary>
      /// Copies the six tuning values from the car so that apply can later write them back
      /// unchanged.
      /// </summary>
      public CarSpeedParameters(Car car) {
        maxSpeed = car.maxSpeed;
        wheelSpeed = car.wheelSpeed;
        wheelForce = car.wheelForce;
        forceRight = car.forceRight;
        rotationForce = car.rotationForce;
        relativeForce = car.relativeForce;
      }

      public void apply(Car car) {
        car.maxSpeed = maxSpeed;
        car.wheelSpeed = wheelSpeed;
        car.wheelForce = wheelForce;
        car.forceRight = forceRight;
        car.rotationForce = rotationForce;
        car.relativeForce = relativeForce;
      }
    }

    [SerializeField] private UIClickForwarder turbo;
    [SerializeField] private CarSpeedParameters turboParameters;
    [SerializeField] private float turboDuration;
    [SerializeField] private float turboCooldown;
    [SerializeField] private Image turboImage;
    [SerializeField] private SoundInfo turboSound;
    [SerializeField] private FinishPlaceCounter finishCounter;

    private readonly Subject<FinishPlace> _onRCFinished = new Subject<FinishPlace>();
    public IObservable<FinishPlace> onRCFinished => _onRCFinished;

    private float cooldownLeft;

    /// <summary>
    /// A turbo tap outside the cooldown swaps in turboParameters for turboDuration, then puts the
    /// car's own parameters back.
    /// </summary>
    public void init(Car car) {
      // The snapshot is taken once here, so any tuning changed on the car after init is replaced
      // by these values when each turbo ends.
      var normal = new CarSpeedParameters(car);
      var particles = car.GetComponentsInChildren<RCTurboParticles>();
      turbo.onClick.subscribe(_ => {
        if (cooldownLeft > 0) return;
        cooldownLeft = turboCooldown;
        turboParameters.apply(car);
        turboSound.playIfSet();
        foreach (var p in particles) p.setEmission(true);
        ASync.WithDelay(turboDuration, () => {
          normal.apply(car);
          foreach (var p in particles) p.setEmission(false);
        }, this);
      });
    }

    public override void completedLevel(float totalTime) => _onRCFinished.push(finishCounter.playerFinished());

    public void Update() {
      // This keeps falling below zero between turbos, and the click handler only tests for a
      // positive value.
      cooldownLeft -= Time.deltaTime;
      // The fill goes from 0 just after a turbo to 1 when it is ready. With turboCooldown 4 and 1
      // second left, InverseLerp gives 0.75. Once cooldownLeft drops below zero, the fill stays at
      // 1.
      turboImage.fillAmount = Mathf.InverseLerp(turboCooldown, 0, cooldownLeft);
    }
  }
}
