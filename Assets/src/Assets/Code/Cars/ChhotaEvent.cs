/*
 * Inspector-configured data for a multi-step character event at a car: each EventData step names a
 * button spot, delays, timeout behaviour, the character's animation and code events fired at its
 * stages. The component itself only keeps runtime flags that other code reads and sets, such as
 * step, advanceStep, canceled and used, plus an optional reward callback. Awake adds one to the
 * play screen's total event count when a PlayScreen instance is present.
 */
using System;
using Spine;
using Spine.Unity;

using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine.Serialization;
using com.beltelor.LORVARELLib.validations;
using com.beltelor.LORVARELLib.Extensions;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Cars {
  public class ChhotaEvent : MonoBehaviour, IMB_Awake {
    [NotNull] public Transform carPosition;
    public float delayBeforeJump;
    
    [Serializable]
    public class EventData {
      [Expandable(AlwaysExpanded = true), FormerlySerializedAs("motu")] public AnimData character;
      [NotNull] public Transform buttonPosition;
      public float delayBeforeAction, delayAfterAction;
      [FormerlySerializedAs("autoNextEvent")] public bool autoStartEvent;
      [Inspect("_autoStartEvent", false)] public OnTimeout onTimeout;
      [Inspect("_autoStartEvent", false)] public com.beltelor.LORVARELLib.unity_serialization.UnityOptionFloat customTimeout;
      public float moveDuration = 1;

      [CreateDerived] public Assets.modules.code_events.Events.CodeEvent[] buttonClicked, actionStart, action;

      /// <summary>
      /// Exists so the Inspect attributes above can refer to autoStartEvent by name.
      /// </summary>
      bool _autoStartEvent => autoStartEvent;
    }

    [Serializable]
    public class AnimData {
      [NotNull] public Transform position;
      public EventType eventType = EventType.Dance;
      public float actionTimeScale = 1;
      /// <summary>
      /// Number of completions of the event animation before the character returns to idle, as
      /// counted by ChhotaAnimations.Init.eventAnimationRoutine.
      /// </summary>
      public int eventTimes = 1;
      public bool lookForwards = true;
    }

    /// <summary>
    /// Explicit values are what serialized data stores, so renumbering would change saved choices;
    /// 5 and 6 are unused.
    /// </summary>
    public enum EventType {
      Dance = 0,
      Grab = 1,
      Jump = 2,
      Repair = 3,
      Throw = 4,
      Fall = 7, Fun = 8, Fun2 = 9, // HD addons
    }

    public bool lastEventIsEvil = false;

    public bool useDefaultRewarding = true;
    public bool turnOnControlsAfterEvent = true;
    [NonEmpty]
    public EventData[] events = new EventData[1];

    [CreateDerived] public Assets.modules.code_events.Events.CodeEvent[] beforeJump, jumpStart, finishedEverything;

    /// <summary>
    /// Runtime-only state, not serialized, so it starts from defaults on every load.
    /// </summary>
    [NonSerialized] public bool used, advanceStep, canAdvance, canceled;
    [NonSerialized] public int step;
    [CanBeNull, NonSerialized] public Action rewardAct;

    public enum OnTimeout : byte {
      ReturnToCar, AutoPlayEvent
    }

    public void Awake() {
      foreach (var playScreen in Assets.Code.Screens.PlayScreen.instance)
        playScreen.totalChhotaEventsCount ++;
    }

    public void nextStep() {
      advanceStep = true;
    }

    public void cancelEvent() {
      canceled = true;
    }

    public void giveReward() {
      // Does nothing when no reward action has been assigned.
      rewardAct?.Invoke();
    }
  }
}
