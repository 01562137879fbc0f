/*
 * Turns on-screen touches and controller actions into button event streams, and reads a tilt value
 * for the play screen on each physics step. PlayUIButton merges the down, up and click events from
 * its GameObjects with press and release edges found by polling actions every frame. It also
 * mirrors controller presses onto the objects' press-scale and rotation visuals. Subclasses
 * override the virtual hooks for setup, back handling and level completion.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using InControl;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class PlayUI : MonoBehaviour {
    [SerializeField] private UIDownUp leftTilt;
    [SerializeField] private UIDownUp rightTilt;

    public class PlayUIButton {
      /// <summary>
      /// Holds one Option per object in constructor order, empty where the object has no
      /// UIDownScale.
      /// </summary>
      private readonly ImmutableList<Option<UIDownScale>> uiDownScales;
      private readonly ImmutableList<Option<UIRotation>> uiRotations;

      public readonly IObservable<Unit> onUp;
      public readonly IObservable<Unit> onDown;
      public readonly IObservable<Unit> onClick;
      public IList<PlayerAction> actions;

      /// <summary>
      /// The others delegates are extra pressed-tests polled alongside actions. isActive gates
      /// touch down, click and the controller press, but not touch up.
      /// </summary>
      public PlayUIButton(MonoBehaviour mono, ICollection<GameObject> objects, IList<PlayerAction> actions, IList<Fn<bool>> others = null, Fn<bool> isActive = null) {
        this.actions = actions;
        isActive = isActive ?? (() => true);
        others = others ?? ImmutableList<Fn<bool>>.Empty;

        var onControllerUp = new Subject<Unit>();
        var onControllerDown = new Subject<Unit>();

        var uiDowns = objects.Select(go => go.EnsureComponent<UIDownUpForwarder>().onDown).ToList();
        var onDown = uiDowns.joinAll().filter(_ => isActive());
        var uiUps = objects.Select(go => go.EnsureComponent<UIDownUpForwarder>().onUp).ToList();
        var onUp = uiUps.joinAll();
        var uiClicks = objects.Select(go => go.EnsureComponent<UIClickForwarder>().onClick).ToList();
        var onClick = uiClicks.joinAll().filter(_ => isActive());

        uiDownScales = objects.Select(go => F.opt(go.GetComponent<UIDownScale>())).ToImmutableList();
        uiRotations = objects.Select(go => F.opt(go.GetComponent<UIRotation>())).ToImmutableList();

        this.onUp = onUp.join(onControllerUp);
        this.onDown = onDown.join(onControllerDown);
        // A controller release also counts as a click, so pressing and letting go of a mapped
        // action acts like a tap.
        this.onClick = onClick.join(onControllerUp);

        // The per-frame callback captures this flag so that only changes fire events. Holding an
        // action for many frames pushes one down, then one up on release or when isActive turns
        // false.
        bool isDown = false;
        mono.EveryFrame(() => {
          // Each action is tested through its conversion from OneAxisInputControl to bool.
          var nowIsDown = isActive() && (this.actions.anyGCFree(a => (OneAxisInputControl) a) || others.anyGCFree(a => a()));
          if (nowIsDown) {
            if (!isDown) {
              onControllerDown.push(F.unit);
              isDown = true;
              simulateUITouch(isDown);
            }
          }
          else {
            if (isDown) {
              onControllerUp.push(F.unit);
              isDown = false;
              simulateUITouch(isDown);
            }
          }
          return true;
        });
      }

      private void simulateUITouch(bool isDown) {
        foreach (var opt in uiDownScales)
        foreach (var uiDownScale in opt) {
          if (uiDownScale.isActiveAndEnabled) {
            if (isDown) uiDownScale.pointerDown();
            else uiDownScale.pointerUp();
          }
        }
        foreach (var opt in uiRotations)
        foreach (var uiRotation in opt) {
          if (uiRotation.isActiveAndEnabled) uiRotation.rotate = isDown;
        }
      }
    }

    public virtual PlayScreen.CarInput fixedUpdateControls() {
      // Right subtracts and left adds, so left alone gives 1, right alone gives -1, and both at
      // once cancel to 0.
      float tilt = 0;
      if (tiltRightTouching()) tilt--;
      if (tiltLeftTouching()) tilt++;

      return new PlayScreen.CarInput(false, false, tilt);
    }

    public virtual void init(WorldBinding selectedWorld) {}
    public virtual bool handleBack() { return false; }
    public virtual void completedLevel(float totalTime) { }

    private bool tiltLeftTouching() { return Input.GetKey(KeyCode.LeftArrow) || leftTilt.isDown; }
    private bool tiltRightTouching() { return Input.GetKey(KeyCode.RightArrow) || rightTilt.isDown; }
  }
}
