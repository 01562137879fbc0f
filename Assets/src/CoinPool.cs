/*
 * Holds one coin object pool built from the serialized prefab, created on first access to pool or
 * when init forces it.
 */
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

public class CoinPool : MonoBehaviour {
  [SerializeField] private GameObject coinPrefab;

  private readonly LazyVal<GameObjectPool<GameObject>> _pool;
  public GameObjectPool<GameObject> pool => _pool.get;

  private CoinPool() {
    // Deferred so coinPrefab is read after Unity deserializes it.
    _pool = F.lazy(() => 
      new GameObjectPool<GameObject>($"{nameof(CoinPool)} Coins", coinPrefab)
    );
  }

  [UsedImplicitly]
  public void init() => _pool.get.forSideEffects();
}
