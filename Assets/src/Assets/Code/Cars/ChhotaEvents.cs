/*
 * Runs scripted ChhotaEvent sequences for a car. Trigger enter and exit on the car body, limited
 * to the Chhota_event layer, keep a list of overlapping colliders, and the first usable one
 * becomes activeTarget. Each frame the target is refreshed, the character follows the car unless
 * animations run, and the time-scale slowdown turns on while a usable event is not waiting for the
 * player. activate either advances a waiting event or starts eventRoutine, which moves the car,
 * plays each step, decides the reward and restores controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using Assets.modules.code_events.Events;
using UnityEngine;
using static com.beltelor.LORVARELLib.Concurrent.ASync;
using static com.beltelor.LORVARELLib.Functional.F;
using Object = UnityEngine.Object;


namespace Assets.Code.Cars {
  public class ChhotaEvents {
    private readonly BaseCar car;

    [CanBeNull]
    private Collider2D activeTarget;

    private readonly List<Collider2D> activeColliders = new List<Collider2D>();

    /// <summary>
    /// Halves the pitch when active. everyFrame toggles it, and it is forced off when the car is
    /// disabled and at the end of an event.
    /// </summary>
    private readonly TimeScaleMultiplier timeScale = TimeScaleMultiplier.a(pitchMultiplier: .5f);

    private bool animationsRunning;

    public bool eventRunning;
    private readonly Subject<Unit> _onActivateEvent = new Subject<Unit>();
    public IObservable<Unit> onActivateEvent => _onActivateEvent;

    private readonly PlayScreen ps;
    private readonly GameObject coinPrefab;

    private readonly ChhotaAnimations.Init initedCharacter;

    private static readonly WaitForFixedUpdate waitFixed = new WaitForFixedUpdate();

    /// <summary>
    /// Looks for the event on the target collider, then on its parent. It returns none when the
    /// event is canceled, or already used and not waiting to advance.
    /// </summary>
    public Option<ChhotaEvent> getChhotaEvent() {
      var eventOpt = activeTarget.opt().flatMap(col => {
        var ce = col.GetComponent<ChhotaEvent>();
        if (!ce) ce = col.transform.parent.GetComponent<ChhotaEvent>();
        return ce.opt();
      });

      return eventOpt
        .filter(ce => (!ce.used || ce.canAdvance) && !ce.canceled);
    }

    public ChhotaEvents(
      [NotNull] BaseCar car,
      ChhotaAnimations gummyBear,
      PlayScreen ps,
      ChhotaCarSpritesBinding chhotaCarSprites,
      GameObject coinPrefab
    ) {
      this.car = car;
      this.ps = ps;
      this.coinPrefab = coinPrefab;

      car.gameObject.EnsureComponent<OnDisableObs>().onDisable.subscribe(_ => {
        timeScale.active = false;
      });

      initedCharacter = new ChhotaAnimations.Init(
        gummyBear,
        chhotaCarSprites.driveAnimation,
        car.carSprites.alpha,
        chhotaCarSprites.characterPosition
      );

      car.body.gameObject.EnsureComponent<TriggerEnter2D>().triggerEnter
        .filter(filter)
        .subscribe(c => {
          // Enter adds the collider without a duplicate check, and exit removes only one
          // occurrence of it. refreshColliders later strips every copy of a destroyed or disabled
          // target.
          activeColliders.Add(c);
          refreshColliders();
        });
      car.body.gameObject.EnsureComponent<TriggerExit2D>().triggerExit
        .filter(filter)
        .subscribe(c => {
          if (activeColliders.Contains(c)) {
            activeColliders.Remove(c);
            refreshColliders();
          }
        });

      car.EveryFrame(everyFrame);
    }

    private IDisposable coroutineTracker = Subscription.empty;

    /// <summary>
    /// rewardAct is set in both branches so the event can spawn coins itself. A waiting event gets
    /// nextStep; otherwise onActivateEvent fires and the full routine starts.
    /// </summary>
    public void activate() {
      foreach (var ce in getChhotaEvent()) {
        ce.rewardAct = spawnReward;
        if (ce.canAdvance) {
          ce.nextStep();
        } else {
          _onActivateEvent.push(unit);
          car.StartCoroutine(eventRoutine(ce));
        }
      }
    }

    private IEnumerator eventRoutine(ChhotaEvent ce) {
      coroutineTracker.Dispose();
      ps.animationsSkippable.value = true;

      var firstEvent = ce.events[0];
      firstEvent.buttonClicked.invoke();
      eventRunning = true;
      ce.used = true;
      ps.pauseShake = true;
      ps.setControlsActive(false);

      var body = car.body;

      yield return waitFixed;

      var startX = body.position.x;
      var endX = ce.carPosition.position.x;

      // Slides the car to the event's x over 0.04 s per unit of distance, keeping its current y.
      // For example, 50 units take 2 s.
      foreach (var _ in new CoroutineInterval(
        (Mathf.Abs(startX - endX) * .04f).seconds(),
        TimeScale.ScaledDeltaTime
      )) {
        body.MovePosition(
          new Vector2(Mathf.Lerp(startX, endX, _.value), body.position.y)
        );
        yield return waitFixed;
      }

      // Counts consecutive fixed steps with vertical speed below 1. The loop ends after 10 such
      // steps or after 3 scaled seconds, whichever comes first.
      var stableFrames = 0;

      foreach (var _ in new CoroutineInterval(3.seconds(), TimeScale.ScaledDeltaTime)) {
        //stop moving sideways
        body.velocity = new Vector2(0, body.velocity.y);

        //the car has stopped jumping
        if (Mathf.Abs(body.velocity.y) < 1) stableFrames++;
        else stableFrames = 0;

        //after been stable for 10 frames let the events start
        if (stableFrames >= 10) break;

        yield return waitFixed;
      }

      animationsRunning = true;

      ce.beforeJump.invoke();
      foreach (var _ in new CoroutineInterval(
        ce.delayBeforeJump.seconds(),
        TimeScale.Delta
      )) yield return null;

      var characterAnim = null as Coroutine;

      // ce.step indexes the current event, and events[0] already had buttonClicked invoked before
      // the loop.
      while (ce.step < ce.events.Length) {
        var isFirstEvent = ce.step == 0;
        var currentEvent = ce.events[ce.step];

        // Each later step waits for the player. canAdvance makes activate call nextStep, and
        // skipping stays off while waiting; steps with autoStartEvent skip this wait.
        if (!isFirstEvent) {
          ce.canAdvance = true;
          ps.animationsSkippable.value = false;

          if (!currentEvent.autoStartEvent) {
            // Waits up to customTimeout, or 7 s when it has no value. On timeout, ReturnToCar
            // cancels the event, while any other OnTimeout value runs the step as if advanced.
            var timeoutReached = true;
            foreach (var _ in new CoroutineInterval(
              currentEvent.customTimeout.value.getOrElse(7f).seconds(),
              TimeScale.Delta
            )) {
              if (ce.advanceStep || ce.canceled) {
                timeoutReached = false;
                break;
              }

              yield return null;
            }

            if (timeoutReached) {
              if (currentEvent.onTimeout == ChhotaEvent.OnTimeout.ReturnToCar) {
                ce.canceled = true;
              }
            }
          }

          if (ce.canceled) break;

          currentEvent.buttonClicked.invoke();
          ce.canAdvance = false;
          ce.advanceStep = false;
          ps.animationsSkippable.value = true;
        }

        // The first step jumps the character out of the car; later steps move it from the previous
        // spot.
        if (isFirstEvent) {
          initedCharacter.animation.loop = false;
          ce.jumpStart.invoke();
          yield return car.StartCoroutine(
            initedCharacter.jumpOutRoutine(
              currentEvent.character.position.position,
              currentEvent.moveDuration
            )
          );
        }
        else {
          yield return car.StartCoroutine(
            initedCharacter.goToSpotRoutine(
              currentEvent.character.position.position,
              currentEvent.moveDuration
            )
          );
        }

        initedCharacter.scaleMovement(currentEvent.character.lookForwards);
        foreach (var _ in new CoroutineInterval(
          currentEvent.delayBeforeAction.seconds(),
          TimeScale.Delta
        )) yield return null;

        characterAnim = car.StartCoroutine(
          initedCharacter.eventAnimationRoutine(
            currentEvent.character
          )
        );

        currentEvent.actionStart.invoke();

        // actionStart fires as the animation starts and action fires 0.3 s later. The step then
        // waits for the animation to end.
        yield return new WaitForSeconds(.3f);
        currentEvent.action.invoke();

        yield return characterAnim;

        foreach (var _ in new CoroutineInterval(
          currentEvent.delayAfterAction.seconds(),
          TimeScale.Delta
        )) yield return null;

        ce.step++;
      }

      // Normally the reward comes only when the event was not canceled. If the last event is evil,
      // it comes only when canceled while waiting on that last step: with 3 events, a cancel at
      // step 2 rewards, a cancel at step 1 does not.
      var giveReward = ce.lastEventIsEvil
        ? ce.canceled && (ce.step == ce.events.Length - 1)
        : !ce.canceled;

      if (ce.useDefaultRewarding && giveReward) spawnReward();

      yield return car.StartCoroutine(initedCharacter.goBackRoutine());

      ce.finishedEverything.invoke();
      // Controls return only if the event asks for it. Clearing animationsRunning lets everyFrame
      // resume moving the character with the car.
      ps.setControlsActive(ce.turnOnControlsAfterEvent);
      ps.pauseShake = false;

      animationsRunning = false;
      timeScale.active = false;
      eventRunning = false;
      ps.animationsSkippable.value = false;
    }

    private void spawnReward() {
      var pos = new Vector3(15, 0, 0);
      Object.Instantiate(
        coinPrefab,
        (Vector3) car.body.position + pos,
        Quaternion.identity
      );
    }

    private bool everyFrame() {
      refreshColliders();
      if (!animationsRunning) {
        initedCharacter.moveToCarPos();
      }

      // Slowdown stays on only while a usable event is targeted and not waiting to advance; with
      // no event it is off.
      timeScale.active = getChhotaEvent()
        .map(ce => !ce.canAdvance)
        .getOrElse(false);

      return true;
    }

    //there are times when the active target is kept even when you leave the collider
    //this method aims to clears those null colliders
    private void refreshColliders() {
      if (
        !activeTarget ||
        !activeTarget.enabled
      ) {
        while (activeColliders.Contains(activeTarget)) activeColliders.Remove(activeTarget);
      }

      // If the target is no longer tracked, the earliest added remaining collider takes its place,
      // or null when none remain.
      if (!activeColliders.Contains(activeTarget)) {
        activeTarget = null;
        if (activeColliders.Count > 0) {
          activeTarget = activeColliders.First();
        }
      }
    }

    private bool filter(Collider2D collider) {
      return collider.gameObject.layer == (int) SRLayers.Chhota_event;
    }

    /// <summary>
    /// Plays the happy drive for playFor seconds, then goes back to the drive animation unless an
    /// event has begun. A new call disposes the previous pending switch.
    /// </summary>
    public void tryPlayHappyDriveAnim(float playFor) {
      if (!eventRunning) {
        coroutineTracker.Dispose();
        initedCharacter.animateHappyDrive();
        coroutineTracker = ASync.WithDelay(
          playFor,
          act(() => {
            if (!eventRunning) initedCharacter.animateDrive();
          })
        );
      }
    }
  }
}
