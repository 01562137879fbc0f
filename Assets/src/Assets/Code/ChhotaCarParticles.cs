using UnityEngine;

namespace Assets.Code {
  /// <summary>Rider effects a car skin brings along; the car places a copy on its sprites.</summary>
  public class ChhotaCarParticles : MonoBehaviour { }
}
