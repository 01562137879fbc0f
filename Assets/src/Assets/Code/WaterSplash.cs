using UnityEngine;

namespace Assets.Code {
  /// <summary>Splash and smoke effects of the main scene, spawned where a car hits water.</summary>
  public static class WaterSplash {
    static GameObject splashPrefab, smokePrefab;

    public static void init(GameObject splash, GameObject smoke) {
      splashPrefab = splash;
      smokePrefab = smoke;
    }

    /// <summary>Spawns a splash (and the smoke, when given) at the position; each is destroyed after 2s.</summary>
    public static void spawn(Vector3 position, bool withSmoke = false) {
      spawnCopy(splashPrefab, position);
      if (withSmoke) spawnCopy(smokePrefab, position);
    }

    static void spawnCopy(GameObject prefab, Vector3 position) {
      if (!prefab) return;
      Object.Destroy(Object.Instantiate(prefab, position, Quaternion.identity), 2f);
    }
  }
}
