/*
 * On each enable, passes a random value between 0 and duringTime to ASync.WithDelayFixedUpdate as
 * the delay before gameObj's active state is flipped.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

[AdvancedInspector(true)]
public class RandomToggleObject : MonoBehaviour, IMB_OnEnable {
  [Help(HelpType.Info, "Random time between 0 and this value")]
  public float duringTime = 1;
  public GameObject gameObj;

  public void OnEnable() {
    ASync.WithDelayFixedUpdate(gameObject, UnityEngine.Random.Range(0f, duringTime), toggle);
  }

  private void toggle() {
    gameObj.SetActive(!gameObj.activeSelf);
  }
}
