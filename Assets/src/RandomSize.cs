/*
 * On Awake, scales the object uniformly by a random factor between StartSize and EndSize, so its
 * proportions stay unchanged.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

[AdvancedInspector(true)]
public class RandomSize : MonoBehaviour, IMB_Awake {
  public float StartSize = 1;
  public float EndSize = 3;

  public void Awake() {
    var size = UnityEngine.Random.Range(StartSize, EndSize);
    transform.localScale = new Vector3(size, size, size);
  }
}
