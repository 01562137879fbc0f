/*
 * On enable, sets each entry of objects active or inactive by its own independent random draw.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

public class RandomlySetActiveObjects : MonoBehaviour, IMB_OnEnable {
  [SerializeField, Range(0, 100)] float percentage;
  [SerializeField, NotNull] GameObject[] objects;

  public void OnEnable() {
    foreach (var obj in objects) {
      // The integer draw is 0..99, so a percentage of 30 activates draws 0..29; 0 never activates
      // and 100 always does.
      var rand = UnityEngine.Random.Range(0, 100);
      obj.SetActive(rand < percentage);
    }
  }
}
