/*
 * Adds a go button to the base play UI and lets the layout shift for a banner. Each physics step,
 * the base input is read and forward is forced on when the go button, joystick button 0, the up
 * arrow or space is held. Back and tilt are passed through unchanged. Init runs the base setup,
 * then moves the UI up while moveGUIUp is true.
 */
using System;
using UnityEngine.Events;
using Assets.Code.Screens.PlayUI;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using TypeSafe;
using UnityEngine;
using Random = System.Random;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Reactive;


namespace Assets.Code.Screens.PlayUI {
  public class StandardPlayUI : PlayUI {
    [SerializeField]
    private Transform uIPosition;
    public UIDownUp goButton;

    [SerializeField]
    private int bannerOffsetY = 75;

    /// <summary>
    /// If base input has forward false but space is held, the result is forward true, with the base
    /// back and tilt.
    /// </summary>
    public override PlayScreen.CarInput fixedUpdateControls() {
      var orig = base.fixedUpdateControls();
      var goPressed = goButton.isDown;
      goPressed |= Input.GetKey(KeyCode.JoystickButton0);
      goPressed |= Input.GetKey(KeyCode.UpArrow);
      goPressed |= Input.GetKey(KeyCode.Space);
      return new PlayScreen.CarInput(goPressed || orig.forward, orig.back, orig.tilt);
    }

    public void init(WorldBinding selectedWorld, IRxVal<bool> moveGUIUp) {
      // An exception from base init or the subscription is logged as a warning rather than thrown,
      // so any step after the throw is skipped.
      foreach (var e in F.doTry(() => {
        base.init(selectedWorld);
        moveGUIUp.subscribeWhileAlive(
          gameObject,
          (b) => uIPosition.localPosition = new Vector3(0, b ? bannerOffsetY : 0)
        );
      }).exception) {
        if (Log.d.isWarn()) Log.d.warn(e.Message);
      }
    }
  }
}
