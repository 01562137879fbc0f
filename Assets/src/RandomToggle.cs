/*
 * On enable, deactivates its own object when a random value in 0..1 exceeds randomProbability, so
 * the object stays active with that probability.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

[AdvancedInspector(true)]
public class RandomToggle : MonoBehaviour, IMB_OnEnable {
  [Help(HelpType.Info, "Probability to keep object enabled, 0 - always disabled, 1 always enabled")]
  public float randomProbability = 0.5f;
  public void OnEnable() {
    if (UnityEngine.Random.value > randomProbability)
      gameObject.SetActive(false);
  }
}
