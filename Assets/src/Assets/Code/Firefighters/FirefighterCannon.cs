using System.Collections.Generic;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Firefighters {
  /// <summary>
  /// Water cannon on a firefighter car. Fires (triggers tagged "fire") the body touches are its
  /// targets; spraying at a target for extinguishTime puts it out (deactivates it). A cannon built
  /// without water only tracks targets.
  /// </summary>
  public class FirefighterCannon : MonoBehaviour, IMB_Update {
    [SerializeField] ParticleSystem water;
    [SerializeField] float extinguishTime = 1.5f;

    readonly List<Collider2D> targets = new List<Collider2D>();
    bool hasWater, spraying;
    float sprayedFor;

    public bool activeTarget {
      get {
        targets.RemoveAll(t => !t || !t.gameObject.activeInHierarchy);
        return targets.Count > 0;
      }
    }

    public void init(Rigidbody2D body, bool hasWater) {
      this.hasWater = hasWater;
      var go = body.gameObject;
      go.EnsureComponent<TriggerEnter2D>().triggerEnter
        .filter(c => c.CompareTag("fire"))
        .subscribe(c => { if (!targets.Contains(c)) targets.Add(c); });
      go.EnsureComponent<TriggerExit2D>().triggerExit.subscribe(c => targets.Remove(c));
      enableCannon(false);
    }

    public void enableCannon(bool on) {
      spraying = on && hasWater;
      sprayedFor = 0;
      if (water) {
        var emission = water.emission;
        emission.enabled = spraying;
        if (spraying) water.Play();
      }
    }

    public void Update() {
      if (!spraying || !activeTarget) { sprayedFor = 0; return; }
      sprayedFor += Time.deltaTime;
      if (sprayedFor < extinguishTime) return;
      sprayedFor = 0;
      var target = targets[0];
      targets.RemoveAt(0);
      target.gameObject.SetActive(false);
    }
  }
}
