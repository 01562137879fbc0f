using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using GreedyGame.Runtime;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  /// <summary>GreedyGame ids of this game: the native unit that replaces the main logo.</summary>
  [Serializable]
  public class GreedyGameValues {
    public string mainLogoUnitId;
  }

  /// <summary>The SDK's agent behind the game's calls.</summary>
  public class RealGreedyGameAgent {
    readonly GreedyGameAgent agent;

    public RealGreedyGameAgent(GreedyGameAgent agent) { this.agent = agent; }

    public Option<Texture2D> nativeUnitTexture(string unitId) => F.opt(agent.GetNativeUnitTexture(unitId));
  }

  public class GreedyGameInstance {
    readonly RealGreedyGameAgent agent;

    public GreedyGameInstance(RealGreedyGameAgent agent) { this.agent = agent; }

    /// <summary>Completes with the unit's campaign texture; never when the campaign has none.</summary>
    public Future<Texture2D> texture(string unitId) =>
      agent.nativeUnitTexture(unitId).fold(Future.unfulfilled<Texture2D>(), Future.successful);
  }

  public class GreedyGameLORVARELManager {
    public readonly Future<Texture2D> mainLogoF;

    public GreedyGameLORVARELManager(GreedyGameInstance instance, GreedyGameValues values) {
      mainLogoF = values == null || string.IsNullOrEmpty(values.mainLogoUnitId)
        ? Future.unfulfilled<Texture2D>()
        : instance.texture(values.mainLogoUnitId);
    }

    public override string ToString() => $"{nameof(GreedyGameLORVARELManager)}[logo: {mainLogoF}]";
  }
}
