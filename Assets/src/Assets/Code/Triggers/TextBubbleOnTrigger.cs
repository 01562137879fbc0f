/*
 * Shows a speech bubble when an object on the Body layer enters this trigger, then types out the
 * bubble's own text letter by letter. Entering takes the text already in the bubble as the message
 * and clears it. It then opens the popup, turns off player controls if configured, and brakes the
 * car for breakingDuration before typing starts. Update, the typing coroutine and closePopup
 * coordinate through the shared state field. A click speeds up typing, and after typing ends a
 * click or a delay closes the bubble. Closing reverses the popup, restores controls, hides the
 * bubble and invokes onClose.
 */
using System.Collections;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using static com.beltelor.LORVARELLib.Concurrent.ASync;
using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Triggers {
[RequireComponent(typeof(Collider2D))]
public class TextBubbleOnTrigger : MonoBehaviour, IMB_OnTriggerEnter2D, IMB_Update, IMB_Awake, IMB_OnValidate {
    /// <summary>
    /// The state moves from NotStarted to Ongoing (after braking), optionally to OngoingFast on a
    /// click, then to FinishedTyping. Closing can be reached from any of them and makes later
    /// closes and further typing stop.
    /// </summary>
    private enum State { NotStarted, Ongoing, OngoingFast, FinishedTyping, Closing }
    [SerializeField] private bool turnOffControlsDuringText = true;
    [SerializeField] private bool closeAfterDelay = true;
    [SerializeField] private bool closeOnClick = true;
    [SerializeField] private float delayBeforeClose = 1;
    [SerializeField] private float letterPopDuration = 0.1f;
    [SerializeField] private float letterPopFastDuration = 0.005f;
    [SerializeField] private float breakingDuration = 0.2f;
    [SerializeField] 
    [NotNull] 
    private TextBubbleBinding textBubble;
    [SerializeField] private UnityEvent onClose;

    State state = State.NotStarted;
    /// <summary>
    /// This is the current per-letter delay. typeText rereads it after each letter, so a switch to
    /// fast speed in Update takes effect on the next letter.
    /// </summary>
    private float _letterPopDuration;

    public void Awake() {
      textBubble.gameObject.SetActive(false);
    }

    /// <summary>
    /// The braking coroutine is kept so that a close during braking can stop it.
    /// </summary>
    Option<Coroutine> breakCorOpt = none<Coroutine>();

    IEnumerator typeText(System.Action onTypingFinished) {
      // Preallocating WaitForSeconds for speed.
      var dur = _letterPopDuration;
      var wait = new WaitForSeconds(dur);

      foreach (var letter in message) {
        textBubble.text.text += letter;
        // The cached WaitForSeconds is rebuilt only when the speed actually changed.
        if (dur != _letterPopDuration) {
          dur = _letterPopDuration;
          wait = new WaitForSeconds(dur);
        }
        yield return wait;
        // A close during the typing ends it, so no second close is scheduled.
        if (state == State.Closing) yield break;
      }
      state = State.FinishedTyping;
      // onTypingFinished is closePopup. Without closeAfterDelay, only a click can close the
      // bubble, and only if closeOnClick is set.
      if (closeAfterDelay)
        WithDelay(delayBeforeClose, onTypingFinished, this, TimeScale.Unity);
    }

    // public for unity event
    public void closePopup() {
      if (state == State.Closing) return;
      state = State.Closing;
      // The loop body runs only when the Option holds a coroutine.
      foreach (var cor in breakCorOpt)
        StopCoroutine(cor);
      breakCorOpt = none<Coroutine>();

      textBubble.popupAnim.DOPlayBackwards();
      // Hiding waits for the popup animation's length, so it happens after the reverse animation
      // has played.
      WithDelay(textBubble.popupAnim.duration, () => {
        if (turnOffControlsDuringText)
          foreach (var playScreen in PlayScreen.instance)
            playScreen.setControlsActive(true);
        textBubble.gameObject.SetActive(false);
        onClose.Invoke();
      }, this, TimeScale.Unity);
    }

    string message;
    bool triggered = false;

    public void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (triggered) return;
      if (collision.gameObject.layer == (int)SRLayers.Body) {
        state = State.NotStarted;
        message = textBubble.text.text;
        textBubble.text.text = "";
        _letterPopDuration = letterPopDuration;
        textBubble.gameObject.SetActive(true);
        textBubble.popupAnim.DOPlay();
        foreach (var playScreen in PlayScreen.instance) {
          // triggered is set only inside this loop, so entries are ignored afterwards only once a
          // PlayScreen instance existed.
          triggered = true;
          if (turnOffControlsDuringText)
            playScreen.setControlsActive(false);
          foreach (var car in PlayScreen.carInstance)
            breakCorOpt = some(StartCoroutine(RigidBody2DUtils.breakRoutineV2(car.body, breakingDuration)));
          // Typing starts once braking has had its full duration, for example after 0.2 s with the
          // default value.
          WithDelay(breakingDuration, () => {
            state = State.Ongoing;
            StartCoroutine(typeText(closePopup));
          }, this, TimeScale.Unity);
        }
      }
    }

    public void Update() {
      if (!textBubble.gameObject.activeSelf) return;
      if (InputUtils.Pointer.isDown) {
        // A click during normal typing switches to fast letters. A click during fast typing or
        // braking does nothing.
        if (state == State.Ongoing) {
          state = State.OngoingFast;
          _letterPopDuration = letterPopFastDuration;
        }
        else if (state == State.FinishedTyping) {
          if (closeOnClick)
            closePopup();
        }
      }
    }

    public void OnValidate() {
      var collider = GetComponent<Collider2D>();
      // Edits in the editor force the collider into a trigger, and a log line is written only when
      // the flag actually changed.
      if (!collider.isTrigger) {
        collider.isTrigger = true;
        Log.d.info($"Turning collider of {name} into trigger, as it is required by {nameof(TextBubbleOnTrigger)} script!");
      }
    }
  }
}
