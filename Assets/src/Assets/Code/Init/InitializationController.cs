/*
 * Runs game startup as a Unity coroutine. Each stage is wrapped in start and finish calls on the
 * stage reporter, with a `yield return null` after the start so a frame passes before the stage's
 * work. The code builds the optional GreedyGame manager, the game object (which also sets the
 * static analytics field), optional in-app billing, the models and the dialog factory. When the
 * ads part is on, it replaces the ads argument with a freshly built ads subsystem. Everything is
 * then handed to MainControllerDrasator.init, and that coroutine is yielded as the last step.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.GameType;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Init {
  public static class InitializationController {
    /// <summary>
    /// Nothing runs until the caller steps this enumerator. The adsSystem argument is only a
    /// fallback; it is overwritten inside the ads stage when Parts.tlpgame_ads is set.
    /// </summary>
    public static IEnumerator init(
      StageReporting<InitStageName> stageReporting,
      Main main,
      LORVARELGameLoader.IParseConfigsStageResult<string, string> parseConfigsStage,
      bool isLevelTestMode,
      LORVARELAnalytics analytics, LORVARELAnalyticsSettings analyticsSettings, LazyVal<GreedyGameInstance> ggLazyInstance,
      ITiming timing, ILog log, Option<AgeGateData> ageGateData,
      Either<IDelayedInitSubsystem<LORVARELAds>, Option<IBeltarixApi>> adsSystem
    ) {
      var gameData = main.gameData;

      stageReporting.start(InitStageName.InitLORVARELGame);
      yield return null;

      // The manager exists only when the greedygame part is enabled and the game runs in the
      // editor or on Android; every other platform gets none.
      var ggManager = Parts.greedygame && (Application.isEditor || Application.platform == RuntimePlatform.Android)
        ? F.some(new GreedyGameLORVARELManager(ggLazyInstance.get, main.gameData.greedyGame))
        : F.none<GreedyGameLORVARELManager>();
      // The debug check on the shared logger avoids building the interpolated string when debug is
      // off, even though the message is written to the passed log.
      if (Log.d.isDebug()) log.debug($"{nameof(GreedyGameLORVARELManager)}: {ggManager}");

      // Only the config future is passed on to the game object, so it may still be pending at this
      // point.
      var lorvarelConfig = parseConfigsStage.lorvarelCfgSubsystem;

      // This must run before anything reads AnalyticsOnTrigger.analytics, because initLORVARELGame
      // assigns that static field.
      var tlpgame = initLORVARELGame(lorvarelConfig.future, analytics, analyticsSettings, timing);

      var iaps = gameData.allIAPs().Select(a => a.iap).ToImmutableArray();
      // Billing stays none when the build has no IAP store; when present, it is created without
      // sweet pricing data.
      var iabOpt =
        GeneratedBuildInfo.iapStore
        .map(store => TLPIAB.create(
          analytics, PurchasesInitPart.iabOptions(), iaps, F.none<SweetPricingInitialized>(), store));

      initChartboost();

      stageReporting.finish(InitStageName.InitLORVARELGame);

      stageReporting.start(InitStageName.ModelsInit);
      yield return null;
      // The map only widens the billing option to IAPStateProvider, so models see none when there
      // is no store.
      var modelsInitPart = new ModelsInitPart(
        gameData, iabOpt.map<IAPStateProvider>(a => a),
        tlpgame.analytics, timing
      );

      // The factory is created before the console registration because the console lambdas capture
      // it.
      var dialogFactory = new DialogFactory(main.canvasForeground, main.gameData.gamePrefabs.dialogPrefab);
      registerToDConsole(log, dialogFactory);

      stageReporting.finish(InitStageName.ModelsInit);

      // This stage does no work; it only lets one frame pass between its start and finish.
      stageReporting.start(InitStageName.BatchInit);
      yield return null;
      stageReporting.finish(InitStageName.BatchInit);

      if (Parts.tlpgame_ads) {
        stageReporting.start(InitStageName.LORVARELAdsInit);
        var ads = parseConfigsStage.initLORVARELAds(
          tlpgame, timing,
          Application.isEditor.opt<LORVARELAds>(() => new GameEditorLORVARELAds(dialogFactory)),
          new AdTargetingData(ageGateData.map(a => a.gender), ageGateData.map(a => a.age)),
          log, tlpgame.analytics, false
        );
        if (Log.d.isDebug()) Log.d.debug("Trying to init LORVARELAds at load");
        ((ITryInitSubsystem<LORVARELAds>) ads).tryInit();
        adsSystem = new Either<IDelayedInitSubsystem<LORVARELAds>, Option<IBeltarixApi>>(ads);
        stageReporting.finish(InitStageName.LORVARELAdsInit);
      }

      // An already completed future, so anything waiting on the no-ads flag continues at once.
      var noAdsDisabled = Future.successful(F.unit);
      var mainLogoTextureReplacement = ggManager.map(ggm => ggm.mainLogoF).extract();

      // Yielding the nested enumerator lets Unity run the main controller's stages inside this
      // coroutine. RxRef.a(false) passes a fresh reactive value starting at false.
      yield return MainControllerDrasator.init(
        stageReporting, main.gameData.cast().to<DataForGameTypeDrasator>(), main.screens, iabOpt,
        main.rateUs, main.additionalButtonsPanel, main.background, main.noAds, isLevelTestMode,
        main.offerwallButtonPositions, main.menuTerrain, main.backgroundAudio,
        main.unlockScreens, main.buyWholeGameScreens,
        RxRef.a(false), modelsInitPart, tlpgame.analytics, dialogFactory,
        noAdsDisabled, mainLogoTextureReplacement, ggManager, adsSystem, lorvarelConfig
      );
    }

    static void registerToDConsole(
      ILog log, DialogFactory dialogFactory
    ) {
      // The handler runs on every console show, so the Game entries are registered anew each time.
      DConsole.instance.onShow += dc => {
        var r = dc.registrarFor("Game");
        r.register("Short info dialog", () => dialogFactory.createShortInfo(
          "Works fine!", "Close", ModalDialog.ButtonColor.ORANGE
        ));
        // The steps are declared from last to first so each can refer to the next. Step 1 opens at
        // once, and each Next button opens the following step.
        r.register("Chained dialog", () => {
          void step5(string input) => ModalDialog.run(
            $"Step 5\n\n{input}", new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.GREEN).thiz().t(),
            dialogFactory.pool, ModalDialog.BA_NoOp.instance
          );
          void step4() => ModalInputDialog.runInput(
            "Step 4", "Input things", 
            F.these(
              new ModalInputDialog.ButtonData(
                "Close", ModalDialog.ButtonColor.ORANGE
              ),
              new ModalInputDialog.ButtonData(
                "Next", ModalDialog.ButtonColor.GREEN, input =>
                new ModalDialog.BA_Code(() => {
                  // Step 4's Next button logs the typed text and passes it to step 5, which shows
                  // it under its heading.
                  log.debug($"Dialog input: {input}");
                  step5(input);
                })
              )
            ), dialogFactory.pool, ModalDialog.BA_NoOp.instance
          );
          void step3() => ModalDialog.run(
            "Step 3", F.these(
              new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
              new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step4))
            ), dialogFactory.pool, ModalDialog.BA_NoOp.instance
          );
          void step2() => ModalDialog.run(
            "Step 2", F.these(
              new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
              new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step3))
            ), dialogFactory.pool, ModalDialog.BA_NoOp.instance
          );
          ModalDialog.run(
            "Step 1", F.these(
              new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
              new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step2))
            ), dialogFactory.pool, ModalDialog.BA_NoOp.instance
          );
        });
      };
    }

    /// <summary>
    /// The caller must run this before anything reads AnalyticsOnTrigger.analytics, because this
    /// method is what assigns that field.
    /// </summary>
    static LORVARELGame initLORVARELGame(
      Future<LORVARELConfig> lorvarelConfig, LORVARELAnalytics analytics, LORVARELAnalyticsSettings analyticsSettings, ITiming timing
    ) {
      var ret = new LORVARELGame(false, lorvarelConfig, analytics, analyticsSettings, timing.some());
      AnalyticsOnTrigger.analytics = ret.analytics;
      return ret;
    }

    static void initChartboost() {
    }
  }
}
