using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Coins {
  /// <summary>Coins flying from a parent to a target, one after another.</summary>
  public static class CoinTransferAnimation {
    /// <summary>
    /// Takes amount coins from the pool at parent and moves each to target() (read when it starts
    /// flying); the last lands when duration is over. Landed coins return to the pool.
    /// </summary>
    public static void spawnNewCoins(
      int amount, Duration duration, Transform parent, GameObjectPool<GameObject> pool, Fn<Vector3> target
    ) {
      var total = duration.seconds;
      var flight = total / 2;
      var step = amount > 1 ? (total - flight) / (amount - 1) : 0;
      for (var i = 0; i < amount; i++) {
        var coin = pool.borrow();
        coin.transform.SetParent(parent, false);
        coin.transform.position = parent.position;
        coin.SetActive(true);
        var delay = i * step;
        DOTween.Sequence()
          .AppendInterval(delay)
          .AppendCallback(() => coin.transform.DOMove(target(), flight).SetEase(Ease.InSine).SetUpdate(true)
            .OnComplete(() => pool.release(coin)))
          .SetUpdate(true);
      }
    }
  }
}
