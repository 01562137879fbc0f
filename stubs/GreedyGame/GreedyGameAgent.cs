// Stand-in for the GreedyGame SDK (GreedyGame.Runtime.GreedyGameAgent): the SDK's one agent,
// through which the game would get in-game ad textures. The stand-in has no ad campaign.
namespace GreedyGame.Runtime {
  public class GreedyGameAgent {
    public static GreedyGameAgent Instance { get; } = new GreedyGameAgent();

    GreedyGameAgent() { }

    /// <summary>The texture of a native ad unit; with no campaign there is none (null).</summary>
    public UnityEngine.Texture2D GetNativeUnitTexture(string unitId) => null;
  }
}
