using System;

namespace Assets.Code.Models {
  /// <summary>A world a car is offered in; an entry with no world offers it in every world.</summary>
  [Serializable]
  public struct WorldCarType {
    public WorldBinding world;

    public bool isFor(WorldBinding binding) => !world || world == binding;
  }
}
