using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.GamePlugins {
  /// <summary>
  /// Level add-on started by the play screen once the car is placed.
  /// </summary>
  public abstract class BaseGamePlugin : MonoBehaviour {
    public abstract void init(WorldBinding world, PlayScreen playScreen, BaseCar car);
  }
}
