using System;
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code {
  /// <summary>The game's own store products (besides coin packs and the fuel refill).</summary>
  [Serializable]
  public class GameIAPs {
    public NonConsumableIAP noAds;

    public IEnumerable<UnvalidatedIAP> all {
      get { yield return new UnvalidatedIAP($"{nameof(GameIAPs)}.{nameof(noAds)}", noAds); }
    }

    public void OnValidate() {
      if (noAds == null) Log.d.error($"{nameof(GameIAPs)}.{nameof(noAds)} is not set");
    }
  }
}
