namespace Assets.Code {
  /// <summary>Layer indexes for GameObject.layer, taken from the generated SRLayers.</summary>
  public static class GameObjectLayer {
    public static readonly int UI = SRLayers.UI;
  }
}
