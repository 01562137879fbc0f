/*
 * Drives an end-of-level results screen. The base class shows either the win or the loss panel,
 * hides its button bar on refresh, and later pops the buttons in with chained scale tweens,
 * turning clicks and the R key into screen events and analytics reports. Subclasses decide when to
 * call showButtons or showInterstitialAndButtons, and which event Home sends. The derived screen
 * adds level texts, a world-unlock dialog and a delayed double-coins button that requests a
 * rewarded ad through showIncentivized. refresh must run before a double-coins click or disable,
 * since both use the callbacks it stores.
 */
using System;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.animations;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Screens.Forwarded {
  public abstract class LevelFinishedScreenBase : ForwardedScreen {
    #region Button bar

    /// <summary>
    /// FormerlySerializedAs lets Unity load references that scenes and prefabs saved under the old
    /// field names.
    /// </summary>
    [SerializeField, FormerlySerializedAs("restart")] protected UIClickForwarder restartOnWin;
    [SerializeField, FormerlySerializedAs("restart2")] protected UIClickForwarder restartOnLose;
    [SerializeField, FormerlySerializedAs("home")] protected UIClickForwarder homeOnWin;
    [SerializeField, FormerlySerializedAs("home2")] protected UIClickForwarder homeOnLose;
    [SerializeField] protected UIClickForwarder next;
    /// <summary>
    /// Optional pulse components; they are wrapped in Option so that an unassigned reference simply
    /// skips every enable and disable step.
    /// </summary>
    [SerializeField, Group("Optional")] SinusoidScale _playButtonSinScale;
    [SerializeField, Group("Optional")] SinusoidScale _restart2ButtonSinScale;

    Option<SinusoidScale> playButtonSinScale => F.opt(_playButtonSinScale);
    Option<SinusoidScale> restart2ButtonSinScale => F.opt(_restart2ButtonSinScale);

    #endregion

    [SerializeField] GameObject wonGO;
    [SerializeField] GameObject lostGO;
    protected Subject<Unit> _showInterstitial = new Subject<Unit>();
    public IObservable<Unit> showInterstitial { get { return _showInterstitial; } }
    /// <summary>
    /// Each push carries a promise for the listener to complete: None means no ad could be shown,
    /// Some holds a future whose bool this file treats as ad success.
    /// </summary>
    protected Subject<Promise<Option<Future<bool>>>> _showIncentivized = new Subject<Promise<Option<Future<bool>>>>();
    public IObservable<Promise<Option<Future<bool>>>> showIncentivized { get { return _showIncentivized; } }
    /// <summary>
    /// Each button tween lasts 0.25s, so the three-step win chain takes 0.75s, which the derived
    /// screen's delay relies on.
    /// </summary>
    protected float buttonAnimInDuration = 0.25f;

    protected abstract ScreenEvent onHomeClicked { get; }

    protected override void init() {
      base.init();

      // Analytics report retry and home only from the win variant, while navigation events fire
      // for both variants. Retry is reported before the restart it leads to.
      restartOnWin.onClick.subscribe(_ => AE_FirstRaceExts.report(analytics, AE_FirstRace.Action.ClearedRetry, true));
      // Restart the level easily from outside of the screen
      var restartHelper = 
        this.restartOnWin.onClick
        .joinDiscard(this.restartOnLose.onClick)
        .joinDiscard(Observable.everyFrame.filter(_ => Input.GetKeyDown(KeyCode.R)));
      
      // The merged stream fires for either restart button, or on any frame where R goes down while
      // subscribed. Each firing pushes one restart event.
      restartHelper.subscribe(_ => eventStream
        .push(ScreenEventRestartClicked.instance)
      );
      
      next.onClick.subscribe(_ => {
        AE_FirstRaceExts.report(analytics, AE_FirstRace.Action.ClearedNext, true);
        eventStream.push(ScreenEventNextLevelClicked.instance);
      });

      // Either home button pushes the subclass-chosen event, while the win variant also reports
      // analytics.
      homeOnWin.onClick
        .join(homeOnLose.onClick)
        .subscribe(_ => eventStream.push(onHomeClicked));

      homeOnWin.onClick.subscribe(_ => AE_FirstRaceExts.report(analytics, AE_FirstRace.Action.ClearedHome, true));
    }

    /// <summary>
    /// Resets per-showing state: only the panel matching data.won stays visible, and the buttons
    /// are hidden until a subclass shows them.
    /// </summary>
    public virtual void refresh(
      LevelId levelId, LevelCompletedData data,
      Option<AdvancedLevelResult> advancedResult, Option<Tpl<GameCoinsModel, Currency.GameCoinsView>> gameCoinsTpl,
      Option<uint> nextWorldUnlocked,
      Action<bool, bool> onExit
    ) {
      wonGO.SetActive(data.won);
      lostGO.SetActive(!data.won);
      setButtonsActive(false);
    }

    protected void showInterstitialAndButtons() {
      showInterstitialAd();
      showButtons();
    }

    protected void showInterstitialAd() =>
      _showInterstitial.push(F.unit);

    protected void showButtons() {
      // Unity's overloaded equality is true once the object is destroyed, so a late call after
      // destruction does nothing.
      if (this == null)
        return;

      setButtonsActive(true);
    }

    /// <summary>
    /// The future completes only when a subscriber completes the pushed promise; with no subscriber
    /// it never completes.
    /// </summary>
    protected Future<Option<Future<bool>>> showIncentivizedAd() =>
      Future.a<Option<Future<bool>>>(p => _showIncentivized.push(p));

    /// <summary>
    /// Hiding also stops the pulse components. Showing first resets every button's scale to zero so
    /// the tweens grow them from nothing.
    /// </summary>
    void setButtonsActive(bool active) {
      homeOnWin.gameObject.SetActive(active);
      homeOnLose.gameObject.SetActive(active);
      restartOnWin.gameObject.SetActive(active);
      restartOnLose.gameObject.SetActive(active);
      next.gameObject.SetActive(active);

      // Button pulse animations are disabled, and will be enabled when tweens finish
      foreach (var playBtn in playButtonSinScale) playBtn.enabled = false;
      foreach (var restart2 in restart2ButtonSinScale) restart2.enabled = false;

      if (!active)
        return;

      homeOnWin.transform.localScale = Vector3.zero;
      homeOnLose.transform.localScale = Vector3.zero;
      restartOnWin.transform.localScale = Vector3.zero;
      restartOnLose.transform.localScale = Vector3.zero;
      next.transform.localScale = Vector3.zero;

      // Win chain: home, then restart, then next, each starting when the previous finishes; the
      // play pulse starts only after next is fully grown. The loss chain below runs at the same
      // time, and both run whichever panel is visible.
      homeOnWin.transform.DOScale(Vector3.one, buttonAnimInDuration).SetEase(Ease.InOutElastic).OnComplete(() => {
        restartOnWin.transform.DOScale(Vector3.one, buttonAnimInDuration).SetEase(Ease.InOutElastic).OnComplete(() => {
          next.transform.DOScale(Vector3.one, buttonAnimInDuration).OnComplete(() => {
            foreach (var playBtn in playButtonSinScale) playBtn.enabled = true;
          }).Play();
        }).Play();
      }).Play();

      homeOnLose.transform.DOScale(Vector3.one, buttonAnimInDuration).SetEase(Ease.InOutElastic).OnComplete(() => {
        restartOnLose.transform.DOScale(Vector3.one, buttonAnimInDuration).SetEase(Ease.InOutElastic).OnComplete(() => {
          foreach (var restart2 in restart2ButtonSinScale) restart2.enabled = true;
        }).Play();
      }).Play();
    }
  }

  public class LevelFinishedScreenDrasator : LevelFinishedScreenNoCoins {
    [SerializeField, NotNull] UnityEngine.UI.Text levelFinishText;
    [SerializeField, NotNull] UnityEngine.UI.Text levelFailedText;
    [SerializeField, NotNull] protected Bindings.DoubleAdsBinding doubleAd;
    [SerializeField, NotNull] GameObject doubleAdContainer;

    readonly Subject<AE_RaceEndTap.ButtonTap> _buttonTapped = new Subject<AE_RaceEndTap.ButtonTap>();
    public IObservable<AE_RaceEndTap.ButtonTap> buttonTapped { get { return _buttonTapped; } }
    protected override ScreenEvent onHomeClicked { get { return ScreenEventHomeClicked.instance; } }

    /// <summary>
    /// Each change of this value is written to the coins text, so tweening it animates the
    /// displayed count.
    /// </summary>
    RxRef<int> shownCoins;
    private GameCoinsModel gameCoinsModel;
    private Action addCoins;
    private const int WATCH_AD_COIN_MULTIPLIER = 3;
    private Action<bool, bool> onExit;

    bool incentivizedButtonShown = false;
    bool incentivizedButtonClicked = false;

    protected override void init() {
      base.init();

      shownCoins = new RxRef<int>(0);
      shownCoins.subscribe((val) => {
        coinsText.text = val.ToString();
      });

      restartOnLose.onClick
        .join(restartOnWin.onClick)
        .subscribe(_ => _buttonTapped.push(AE_RaceEndTap.ButtonTap.RESTART));

      homeOnLose.onClick.join(homeOnWin.onClick)
        .subscribe(_ => _buttonTapped.push(AE_RaceEndTap.ButtonTap.HOME));

      next.onClick.subscribe(_ => _buttonTapped.push(AE_RaceEndTap.ButtonTap.NEXT));

      // Double ad button

      bool clickActive = false;
      // clickActive ignores further taps while the jello tween plays. The button hides only when
      // the tween ends, and coins are added only if an ad was shown and reported success.
      doubleAd.doubleCoins.onClick.subscribe(_ => {
        if (clickActive) return;
        clickActive = true;
        ReviveScreen.jelloButtonTween(doubleAd.transform).OnComplete(() => {
          clickActive = false;
          doubleAd.gameObject.SetActive(false);
          showIncentivizedAd().onComplete((result) => {
            if (result.isSome) {
              result.get.onComplete((success) => {
                if (success) {
                  addCoins();
                }
              });
            }
          });
        });
      });
    }

    public override void refresh(
      LevelId levelId, LevelCompletedData data,
      Option<AdvancedLevelResult> advancedResult, Option<Tpl<GameCoinsModel, Currency.GameCoinsView>> gameCoinsTpl,
      Option<uint> nextWorldUnlocked,
      Action<bool, bool> onExit
    ) {
      base.refresh(levelId, data, advancedResult, gameCoinsTpl, nextWorldUnlocked, onExit);

      // Per-showing flags, reported through onExit when the screen is disabled.
      incentivizedButtonShown = false;
      incentivizedButtonClicked = false;
      this.onExit = onExit;

      levelFinishText.text = $"level  <color=grey>{((LevelNumber) levelId).value}</color>  finished";
      // Applies only to a won level that comes right before the endless level. Each value in
      // nextWorldUnlocked opens a dialog whose Close button pushes the unlock event for that
      // world.
      if (levelId.value == Endless.EndlessLevel.ENDLESS_LVL.value - 1 && data.won) {
        levelFailedText.text = "level finished";
        foreach (uint unlocked in nextWorldUnlocked) {
          dialogFactory.createShortInfo("New world has been unlocked!", "Close", Screens.Dialog.ModalDialog.ButtonColor.ORANGE,
            200f, new Screens.Dialog.ModalDialog.BA_Code(
            () => {
              eventStream.push(new ScreenEventWorldUnlocked(unlocked));
            }));
        }
      }
      else {
        levelFailedText.text = "level failed";
      }

      // The button always starts hidden and appears after a delay. Its container shows only when
      // coin data is present and an ad was available at refresh time.
      doubleAd.gameObject.SetActive(false);

      doubleAdContainer.SetActive(
        gameCoinsTpl.map(t => t._1.incentivizedAdAvailable.value).getOrElse(false)
      );

      foreach (var tpl in gameCoinsTpl) {
        gameCoinsModel = tpl._1;
        addCoins = () => {
          incentivizedButtonClicked = true;
          shownCoins.value = data.coins;
          // With data.coins = 10, the model gains 20 more and the display restarts at 10, then
          // tweens to 30.
          gameCoinsModel.coins += data.coins * 2; // We already gave coins. This grants coins x3, so we give 2 more x coins
          numbers.Add(new LevelFinishedScreen.LinearTweenData(shownCoins, data.coins * WATCH_AD_COIN_MULTIPLIER, null));
        };

        if (tpl._1.incentivizedAdAvailable.value) {
          incentivizedButtonShown = true;
          // The delay is starAnimationsDuration plus 0.75s, matching the end of the win button
          // chain. !!doubleAd uses Unity's bool conversion to skip a destroyed binding.
          ASync.WithDelay(starAnimationsDuration + buttonAnimInDuration * 3, () => {
            if (!!doubleAd) {
              doubleAd.gameObject.SetActive(true);
              doubleAd.doubleAdAnimation.DORestart();
            }
          }, null);
        }
      }
    }

    public override void disable() {
      base.disable();
      // Tells the caller whether the double-coins button was offered and whether the reward was
      // granted.
      onExit(incentivizedButtonShown, incentivizedButtonClicked);
    }

    protected override void OnDisable() {
      // Stops any running tween on the double-ad button and restores its scale, so an interrupted
      // jello tween does not leave it distorted on the next showing.
      DOTween.Kill(doubleAd.transform);
      doubleAd.transform.localScale = Vector3.one;
    }
  }
}
