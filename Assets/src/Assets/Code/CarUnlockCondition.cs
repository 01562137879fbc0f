/*
 * Component that stores a single integer star count and has no behaviour.
 */
using UnityEngine;

namespace Assets.Code {
  public class CarUnlockCondition : MonoBehaviour {
    public int starCount;
  }
}
