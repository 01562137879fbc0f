/*
 * Revive dialog with two paths: pay coins at a rising price, or watch a rewarded ad. Each button
 * first plays the jello tween, and the animating flag ignores further clicks until the tween ends.
 * Coin revives deduct from the shared coin model and bump the counter that sets the next price. Ad
 * requests go out through showIncentivized as promises for a subscriber to complete. refresh
 * zeroes the counters, and OnEnable redraws the price and resets button state.
 */
using System;
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using DG.Tweening;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

public class ReviveScreen : Assets.Code.Screens.Screen, IMB_OnEnable {
  [SerializeField] private UIClickForwarder reviveButton;
  [SerializeField] private UIClickForwarder cancelButton;
  [SerializeField] private UIClickForwarder watchAdButton;
  [SerializeField] private Text priceText;

  /// <summary>
  /// Price of each successive coin revive; from the seventh on, get finds no entry and revivePrice
  /// is 1500.
  /// </summary>
  private static readonly int[] revivePrices = {48, 96, 192, 408, 840, 1800};
  private int revivePrice => revivePrices.get(revivedForCoinsCount).getOrElse(1500);
  private bool animating;

  private readonly Subject<Act<bool>> _notEnoughCoins = new Subject<Act<bool>>();
  public IObservable<Act<bool>> notEnoughCoins => _notEnoughCoins;

  public int revivedForCoinsCount { get; private set; }
  public int revivedForAdCount { get; private set; }
  public int spentOnRevives { get; private set; }

  private readonly Subject<Promise<Option<Future<bool>>>> _showIncentivized = new Subject<Promise<Option<Future<bool>>>>();

  /// Returns future indicating if button was clicked or not. Invokes callback and invokes future with
  /// future ad playback value.
  public IObservable<Promise<Option<Future<bool>>>> showIncentivized => _showIncentivized;

  /// <summary>
  /// Pushes a fresh promise to subscribers; the returned future completes only when a subscriber
  /// completes it, with Some holding the ad playback result.
  /// </summary>
  private Future<Option<Future<bool>>> showIncentivizedAd() => Future.a<Option<Future<bool>>>(p => _showIncentivized.push(p));

  public void init(GameCoinsModel gameCoinsModel) {
    // Setup
    priceText.text = revivePrice.ToString();
    cancelButton.onClick.subscribe(_ => {
      if (animating) return;
      eventStream.push(ScreenEventCancelRevive.instance);
    });
    reviveButton.gameObject.SetActive(true);
    reviveButton.onClick.subscribe(_ => {
      if (animating) return;
      animating = true;

      jelloButtonTween(reviveButton.transform).OnComplete(() => {
        animating = false;
        // Not enough coins, show purchase dialog
        if (gameCoinsModel.coins < revivePrice) eventStream.push(ScreenEventNeedMoreCoins.instance);
        // Enough coins, revive
        else {
          eventStream.push(new ScreenEventRevive(ScreenEventRevive.ReviveType.COINS));
          // Both uses read revivePrice before the counter increments, so the deducted and recorded
          // amounts match; for the first revive both are 48.
          gameCoinsModel.coins -= revivePrice;
          spentOnRevives += revivePrice;
          revivedForCoinsCount++;
        }
      });
    });

    // Watch ad on click
    gameCoinsModel.incentivizedAdAvailable.subscribe(available => watchAdButton.gameObject.SetActive(available));
    watchAdButton.onClick.subscribe(_ => {
      if (animating) return;
      animating = true;
      jelloButtonTween(watchAdButton.transform).OnComplete(() => {
        animating = false;
        // animating is already cleared here, so the buttons accept clicks again while the ad
        // request is pending.
        showIncentivizedAd().onComplete(result => {
          // Ad is going to play
          if (result.isSome) {
            // Only a successful playback counts and revives; None or a failed playback leaves the
            // screen as it is.
            result.get.onComplete(success => {
              // Handle
              if (success) {
                revivedForAdCount++;
                eventStream.push(new ScreenEventRevive(ScreenEventRevive.ReviveType.AD));
              }
            });
          }
        });
      });
    });
  }

  /// <summary>
  /// Two 0.2 s steps, 0.4 s in total, after which the button is back at full scale, on unscaled
  /// time, so it still plays when Time.timeScale is 0.
  /// </summary>
  public static Sequence jelloButtonTween(Transform t) {
    return DOTween.Sequence()
      .Append(t.DOScale(new Vector3(1.2f, 0.8f, 1), 0.2f))
      .Append(t.DOScale(new Vector3(0.8f, 1.2f, 1), 0.2f))
      .AppendCallback(() => t.localScale = Vector3.one)
      .SetUpdate(true);
  }

  public void refresh() {
    revivedForCoinsCount = 0;
    revivedForAdCount = 0;
    spentOnRevives = 0;
  }

  public override bool handleBack() {
    // Back acts like cancel but does not check animating.
    eventStream.push(ScreenEventCancelRevive.instance);
    return true;
  }

  public void OnEnable() {
    priceText.text = revivePrice.ToString();
    // Resets scale in case the screen was disabled mid-tween, and clears animating so clicks are
    // not ignored after re-enabling.
    reviveButton.transform.localScale = watchAdButton.transform.localScale = Vector3.one;
    animating = false;
  }
}
