// Stand-in for the Unity engine (UnityEngine.Resources): the assets the host registered by path
// (EngineHost.resource); null for a path with nothing registered, as for a missing asset.
using System.Collections.Generic;

namespace UnityEngine {
  public static class Resources {
    internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

    public static T Load<T>(string path) where T : Object =>
      assets.TryGetValue(path, out var asset) ? asset as T : null;
  }
}
