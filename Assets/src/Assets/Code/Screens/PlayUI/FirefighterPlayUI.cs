/*
 * Wires the firefighter play screen's water and monkey buttons to the car's cannon. When the car
 * has a child cannon, holding the water button turns it on and releasing turns it off. Otherwise
 * the water button is hidden and a cannon is added to the car body just for the monkey button.
 * Clicking the monkey button spawns a random monkey prefab near the car, but only while the cannon
 * has an active target and the spawn delay has passed. A per-frame check fires the monkey on/off
 * events when that target state changes.
 */
using System;
using Assets.Code.Firefighters;
using UnityEngine.Events;
using Assets.Code.Screens.PlayUI;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using TypeSafe;
using UnityEngine;
using Random = System.Random;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine.EventSystems;


namespace Assets.Code.Screens.PlayUI {
  public class FirefighterPlayUI : StandardPlayUI {
    public GameObject[] monkeys;
    public float monkeySpawnDelay = 1;
    public Vector3 mokeySpawnOffset;
    /// <summary>
    /// With the default delay of 1, a first click at time 0 or later passes the throttle, since -1
    /// + 1 = 0.
    /// </summary>
    float lastSpawnTime = -1;
    public UIClickForwarder monkey;
    public UIClickForwarder water;
    public UnityEvent monkeyOn;
    public UnityEvent monkeyOff;

    /// <summary>
    /// Starts true, so a first frame with no target fires monkeyOff, while a first frame with a
    /// target fires nothing.
    /// </summary>
    bool previousActive = true;

    public void init(BaseCar car) {
      var maybeCannon = F.opt(car.GetComponentInChildren<FirefighterCannon>());
      water.gameObject.SetActive(maybeCannon.isSome);
      foreach (var cannon in maybeCannon) {
        cannon.init(car.body, true);
        var waterDownUp = water.gameObject.EnsureComponent<UIDownUpForwarder>();
        waterDownUp.onUp.subscribe(_ => cannon.enableCannon(false));
        waterDownUp.onDown.subscribe(_ => cannon.enableCannon(true));
      }
      var cannonForMonkey = maybeCannon.getOrElse(() => {
        var cannon = car.body.gameObject.EnsureComponent<FirefighterCannon>();
        cannon.init(car.body, false);
        return cannon;
      });
      monkey.onClick.subscribe(_ => {
        if (!cannonForMonkey.activeTarget) return;
        // Throttle example: with delay 1 and last spawn at 5.0, a click at 5.6 is ignored and a
        // click at 6.0 spawns.
        if (Time.time < lastSpawnTime + monkeySpawnDelay) return;
        lastSpawnTime = Time.time;
        var pos = car.body.transform.position + mokeySpawnOffset;
        var monkeyPrefab = monkeys.random().get;
        Instantiate(monkeyPrefab, pos, Quaternion.identity);
      });
      ASync.EveryFrame(this, () => {
        setMonkeyActive(cannonForMonkey.activeTarget);
        return true;
      });
    }

    /// <summary>
    /// Invokes an event only when the value differs from the last one seen.
    /// </summary>
    void setMonkeyActive(bool active) {
      if (active == previousActive) return;
      previousActive = active;
      if (active) monkeyOn.Invoke();
      else monkeyOff.Invoke();
    }
  }
}
