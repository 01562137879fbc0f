using System;
using System.Collections.Generic;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// Shows the level's stars one after another and counts the won coins up in coinsText, then shows
  /// the buttons. It grants the won coins to the coins model unless grantsCoins is off.
  /// </summary>
  public abstract class LevelFinishedScreen : LevelFinishedScreenBase {
    [SerializeField] protected Text coinsText;
    [SerializeField] protected GameObject[] stars = new GameObject[0];
    [SerializeField] protected float starAnimationDuration = 0.3f;

    /// <summary>Numbers counting towards their targets, advanced every frame.</summary>
    protected readonly List<LinearTweenData> numbers = new List<LinearTweenData>();
    protected float starAnimationsDuration { get; private set; }
    protected virtual bool grantsCoins => true;
    readonly IRxRef<int> countedCoins = RxRef.a(0);

    protected override void init() {
      base.init();
      countedCoins.subscribe(c => { if (coinsText) coinsText.text = c.ToString(); });
    }

    public override void refresh(
      LevelId levelId, LevelCompletedData data,
      Option<AdvancedLevelResult> advancedResult, Option<Tpl<GameCoinsModel, Currency.GameCoinsView>> gameCoinsTpl,
      Option<uint> nextWorldUnlocked, Action<bool, bool> onExit
    ) {
      base.refresh(levelId, data, advancedResult, gameCoinsTpl, nextWorldUnlocked, onExit);
      if (grantsCoins) foreach (var tpl in gameCoinsTpl) tpl._1.coins += data.coins;
      numbers.Clear();
      var starCount = data.won ? Mathf.Clamp(data.stars, 0, stars.Length) : 0;
      starAnimationsDuration = starCount * starAnimationDuration;
      for (var i = 0; i < stars.Length; i++) {
        var star = stars[i];
        star.SetActive(i < starCount);
        if (i >= starCount) continue;
        star.transform.localScale = Vector3.zero;
        star.transform.DOScale(Vector3.one, starAnimationDuration).SetDelay(i * starAnimationDuration)
          .SetEase(Ease.OutQuad).SetUpdate(true);
      }
      countedCoins.value = 0;
      numbers.Add(new LinearTweenData(countedCoins, data.coins, null));
      ASync.WithDelay(starAnimationsDuration, showInterstitialAndButtons, null, TimeScale.UnityUnscaled);
    }

    public void Update() {
      for (var i = numbers.Count - 1; i >= 0; i--)
        if (numbers[i].tick(Time.unscaledDeltaTime)) numbers.RemoveAt(i);
    }

    /// <summary>
    /// Counts value from where it is to target in a straight line over a second, then runs onDone
    /// (when set).
    /// </summary>
    public class LinearTweenData {
      readonly IRxRef<int> value;
      readonly int from, target;
      readonly Action onDone;
      float elapsed;

      public LinearTweenData(IRxRef<int> value, int target, Action onDone) {
        this.value = value;
        this.target = target;
        this.onDone = onDone;
        from = value.value;
      }

      /// <summary>True once the target is reached.</summary>
      public bool tick(float dt) {
        elapsed += dt;
        var done = elapsed >= 1;
        value.value = done ? target : (int) Mathf.Lerp(from, target, elapsed);
        if (done) onDone?.Invoke();
        return done;
      }
    }
  }

  /// <summary>The finished screen for games that grant the won coins elsewhere.</summary>
  public abstract class LevelFinishedScreenNoCoins : LevelFinishedScreen {
    protected override bool grantsCoins => false;
  }
}
