/*
 * On enable, activates one randomly chosen entry of objects and deactivates all the others.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

public class RandomSelectObject : MonoBehaviour, IMB_OnEnable {
  public GameObject[] objects;
  
  public void OnEnable() {
    if (objects == null) return;
    // The integer overload of Range excludes its maximum, so the index lies in 0..Length-1.
    EnableOnlyOne(UnityEngine.Random.Range(0, objects.Length));
  }

  public void EnableOnlyOne(int index) {
    for (var i = 0; i < objects.Length; i++)
      objects[i].SetActive(i == index);
  }
}
