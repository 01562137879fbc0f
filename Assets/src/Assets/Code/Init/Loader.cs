/*
 * Runs the loading screen that starts the game. Start geocodes the device with a short timeout,
 * builds the analytics stack and starts the game. It then shows a consent gate and an age gate,
 * both remembered in player prefs, when the ads part is enabled; otherwise it goes straight to
 * init. The initialize coroutine starts the config fetch, loads the main scene additively, waits
 * for and parses configs, and hands off to InitializationController before unloading the loader
 * scene. The progress bar moves from sceneLoadStart to sceneLoadEnd during the scene load, then in
 * equal steps from sceneLoadEnd to 1, counted by the shared currentStep field.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Diagnostics;
using Code.Init;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Screens;
using Assets.Code.Utils;
using AdvancedInspector;
using GreedyGame.Runtime;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Android;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.LORVARELGame.Services;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AudioPlayer = Assets.Code.Utils.AudioPlayer;

namespace Assets.Code.Init {
  public class Loader : MonoBehaviour, IMB_Start, IMB_OnValidate, IMB_Awake {
    /// <summary>
    /// Scene-load progress thresholds. loadMain reports each one once as a percentage analytics
    /// event, rounded, so 0.25 becomes "Progress 25%".
    /// </summary>
    static readonly ImmutableArray<float> eventsOnProgress = ImmutableArray.Create(0.25f, 0.5f, 0.75f, 1);

    [SerializeField] RuntimeSceneRef mainScene;
    [SerializeField, NotNull] AgeGate ageGate;
    [SerializeField, NotNull] ConsentGate consentGate;
    [SerializeField, NotNull] AudioListener loaderAudioListener;
    [SerializeField] Slider slider;
    [SerializeField] Text status;
    [SerializeField] Texts texts;
    /// <summary>
    /// Slider fractions for the main scene load. OnValidate keeps sceneLoadStart no greater than
    /// sceneLoadEnd, so sceneLoadRange is never negative.
    /// </summary>
    [SerializeField, RangeValue(0, 1)] float sceneLoadStart = 0.2f;
    [SerializeField, RangeValue(0, 1)] float sceneLoadEnd = 0.7f;
    [SerializeField] float waitForBackgroundFetchForCaching =
      LORVARELGameLoader.DEFAULT_WAIT_FOR_BACKGROUND_FETCH_FOR_CACHING.seconds;
    /// <summary>
    /// Used as the timeout for both geocoding calls: the one in Start and the coroutineWait in
    /// initialize.
    /// </summary>
    [SerializeField] float waitForLocalGeocodingTimeout = 0.5f;
    /// <summary>
    /// configFetchMaxTime chooses between this value and waitForConfigsCachedS, depending on
    /// whether a cached config exists.
    /// </summary>
    [SerializeField] float waitForConfigsNotCachedS = LORVARELGameLoader.DEFAULT_WAIT_FOR_CONFIGS_NOT_CACHED.seconds;
    [SerializeField] float waitForConfigsCachedS = LORVARELGameLoader.DEFAULT_WAIT_FOR_CONFIGS_CACHED.seconds;

    /// <summary>
    /// Static and started once in initialize. registerTime reads the total elapsed time from it, so
    /// the totals it reports are measured from the start of the stage timings.
    /// </summary>
    static readonly Stopwatch total = new Stopwatch();
    static readonly bool initAsTestMode = false;
    
    static LORVARELAnalyticsSettings analyticsSettings => LORVARELAnalyticsSettings.instance;

    /// <summary>
    /// Inspector entry that maps an init stage to its status text. stageNameToText uses the first
    /// entry that matches the stage.
    /// </summary>
    [Serializable]
    struct InitStageText {
      public InitStageName stage;
      public string text;
    }

    [Serializable]
    struct Texts {
      public InitStageText[] stageTexts;
      public string startInitialization;
      public string loadingMainScene;
      public string loaded;
    }

    static void progressEvent(int percentage, Duration stageDuration, LORVARELAnalytics analytics) =>
      registerTime($"Progress {percentage}%", stageDuration, analytics, null);

    /// <summary>
    /// Always reports a timing event to analytics, but builds and logs the text only when info
    /// logging is on. A null stageStr falls back to the stage duration in milliseconds, which is
    /// how progressEvent calls look in the log.
    /// </summary>
    static void registerTime(
      string name, Duration stageDuration, LORVARELAnalytics analytics, string stageStr
    ) {
      var totalDur = new Duration((int) total.ElapsedMilliseconds);
      if (Log.d.isInfo()) {
        stageStr = stageStr ?? $"stage={stageDuration.millis}ms";
        Log.d.info($"[Loader stopwatch] {name}: total={totalDur.millis}ms {stageStr}");
      }
      analytics.report(new AE_Loader_StageTiming(name, stageDuration, totalDur));
    }

    /// <summary>
    /// Hides both gates and the slider so that nothing shows before the Start flow decides which of
    /// them to enable.
    /// </summary>
    public void Awake() {
      consentGate.gameObject.SetActive(false);
      ageGate.gameObject.SetActive(false);
      slider.gameObject.SetActive(false);
    }

    /// <summary>
    /// A geocode that times out or fails yields no result, so afterGeocoding still runs, with none.
    /// </summary>
    public void Start() {
      slider.value = 0;

      LORVARELGeocoder.instance.geocode()
        .timeout(Duration.fromSeconds(waitForLocalGeocodingTimeout), TimeContext.realTime)
        .onComplete(e => afterGeocoding(e.rightValue.flatten()));
    }

    void afterGeocoding(Option<GeocodeResult> deviceGeocoding) {
      var experimentNameF = Future<Option<string>>.async(out _);
      var screenDataF = Future.successful<Fn<CurrentScreenInfo>>(
        () => new CurrentScreenInfo(LORVARELSettings.currentScreen, F.none<string>()));
      // screenDataF reads the current screen, which is the loader until the first screen shows;
      // events carry no sub-screen.
      Fn<CurrentScreenInfo> getCurrentScreenData = () => screenDataF.value.fold(
        new CurrentScreenInfo(nameof(Loader), F.none<string>()),
        fn => fn()
      );

      // With testing shortcuts enabled, a development analytics stack is built. It forwards to the
      // crunchy backend only when the build has a custom URL for it.
      LORVARELAnalytics analytics;
      if (TestingShortcuts.enabled) {
        analytics = new LORVARELAnalyticsStackDevel(
          GeneratedBuildInfo.customCrunchyUrl.map(_ => LORVARELGameAnalytics.crunchy(
            deviceGeocoding, experimentNameF, getCurrentScreenData
          )),
          Log.d
        );
      } else {
        analytics = LORVARELGameAnalytics.stack(
          deviceGeocoding, experimentNameF, analyticsSettings, Log.@default, getCurrentScreenData
        );
      }
      
      var permissionExplanationsOpt = AndroidPermissionAskerExplanations
        .loadFromResource()
        .getOrLog("Can't load android permission asker explanations");

      // Once the game has started, the consent gate runs only when the ads part is included.
      // Without it, init runs with no age data, so data monetization is not initialized. onFinish
      // is null here, so the invoke at the end of initialize does nothing.
      com.beltelor.LORVARELGame.LORVARELGame.gameStart(analytics, permissionExplanationsOpt)
        .onComplete(_ => {
          Action onFinish = null;
          if (Parts.tlpgame_ads)
            startConsentGate(analytics, onFinish);
          else
            startInit(analytics, F.none<AgeGateData>(), onFinish);
        });
    }

    /// <summary>
    /// The consent flag is stored only after continue is clicked, so later launches skip the
    /// dialog. Both branches destroy the gate and move on to the age gate without the privacy
    /// policy.
    /// </summary>
    public void startConsentGate(LORVARELAnalytics analytics, Action onFinish) {
      var consentPrefVal = PrefVal.player.boolean("agreeded_on_consent", false);
      if (!consentPrefVal.value) {
        if (Log.d.isDebug()) Log.d.debug($"[{nameof(Loader)}] Starting consent dialog");
        new ConsentGate.Init(consentGate)
          .continueClicked.subscribeForOneEvent(_ => {
            consentPrefVal.value = true;
            Destroy(consentGate.gameObject);
            startAgeGate(analytics, onFinish, false);
          });
      } else {
        Destroy(consentGate.gameObject);
        startAgeGate(analytics, onFinish, false);
      }
    }

    /// <summary>
    /// Date of birth and gender are stored as separate optional prefs. The gate is skipped only
    /// when both are present, because zip is empty if either one is missing.
    /// </summary>
    public void startAgeGate(LORVARELAnalytics analytics, Action onFinish, bool showPrivacyPolicy) {
      var dateOfBirth = PrefVal.player.custom(
        "date_of_birth", F.none<DateTime>(), SerializedRW.opt(SerializedRW.dateTime)
      );
      var gender = PrefVal.player.custom(
        "gender", F.none<Gender>(), SerializedRW.opt(Gender_.serializedRW)
      );
      // if data is already present, then just continue with the app initialization as usual.

      foreach (var data in dateOfBirth.value.zip(gender.value)) {
        data.ua((date, g) => {
          Destroy(ageGate.gameObject);
          startInit(analytics, new AgeGateData(date, g).some(), onFinish);
        });
        return;
      }
      if (Log.d.isDebug())
        Log.d.debug($"[{nameof(Loader)}] Starting age gate dialog " +
                    $"{(showPrivacyPolicy ? "with" : "without")} privacy policy");
      // The gate is prefilled with any saved date of birth. Both values are saved before init
      // starts, so the next launch skips the gate.
      new AgeGate.Init(ageGate, dateOfBirth.value, showPrivacyPolicy)
        .dateAndGenderSelected.onComplete(tpl => tpl.ua((date, g) => {
          Destroy(ageGate.gameObject);
          dateOfBirth.value = date.some();
          gender.value = g.some();
          startInit(analytics, new AgeGateData(date, g).some(), onFinish);
        }));
    }

    /// <summary>
    /// Data monetization is initialized only when age data exists, using the player's age to decide
    /// whether data collection is allowed.
    /// </summary>
    public void startInit(LORVARELAnalytics analytics, Option<AgeGateData> ageGateData, Action onFinish) {
      loaderAudioListener.gameObject.SetActive(false);
      if (Log.d.isDebug()) Log.d.debug($"[{nameof(Loader)}] Starting init");
      slider.gameObject.SetActive(true);
      foreach (var data in ageGateData) {
        LORVARELGameDataMonetization.init(
          Settings.userAllowsDataCollection.value,
          Settings.dataCollectionAllowed(data.age.some()).value,
          data.dateOfBirth,
          data.gender.some(),
          analytics,
          LORVARELGameAnalytics.androidAdvertisingIdClientInfo
        );
        if (Log.d.isDebug()) Log.d.debug("Player age: " + data.age);
      }
      ASync.StartCoroutine(initialize(analytics, initAsTestMode, ageGateData, onFinish));
    }

    float sceneLoadRange => sceneLoadEnd - sceneLoadStart;
    float restLoadRange => 1f - sceneLoadEnd;

    /// <summary>
    /// Maps raw scene-load progress into the bar. With the defaults 0.2 and 0.7, a progress of 0.5
    /// gives 0.2 + 0.5 * 0.5 = 0.45.
    /// </summary>
    void sceneLoadProgress(float p) { slider.value = sceneLoadStart + p * sceneLoadRange; }

    /// <summary>
    /// One slot per InitStageName value; the bar reaches 1 once every stage has reported and the
    /// final loadProgress call runs once more.
    /// </summary>
    static readonly int REST_TOTAL_STEPS = Enum.GetValues(typeof(InitStageName)).Length;
    /// <summary>
    /// Incremented after every loadProgress call. The first call, at the start of
    /// StartFetchConfigs, sees 0 and resets the bar; after that the scene load moves it on.
    /// </summary>
    uint currentStep;
    void loadProgress(Option<string> statusText) {
      var step = currentStep;
      // A stage with no configured text leaves the previous status text in place.
      foreach (var text in statusText) {
        status.text = text;
      }
      // Steps start at 1 after the scene load, and each step fills restLoadRange / REST_TOTAL_STEPS
      // past sceneLoadEnd, so the final step N fills the bar. Example: with sceneLoadEnd 0.7 and 8
      // stages, step 3 gives 0.7 + 3/8 * 0.3 = 0.8125. Step 0 resets the bar to zero.
      slider.value = step == 0
        ? 0
        : sceneLoadEnd + (float) step / REST_TOTAL_STEPS * restLoadRange;
      if (Log.d.isDebug()) Log.d.debug($"[Loader loadProgress] step={step} slider={slider.value} {statusText}");
      currentStep++;
    }

    /// <summary>
    /// Passed to waitForImmediateCfgEnumerator as a function, so that the wait limit can depend on
    /// whether a cached config exists.
    /// </summary>
    Duration configFetchMaxTime(bool hasCached) =>
      Duration.fromSeconds(hasCached ? waitForConfigsCachedS : waitForConfigsNotCachedS);
    
    /// <summary>
    /// The retention and bootup events are reported from the previous session's stored data before
    /// that data is replaced with this bootup's time.
    /// </summary>
    static void onBootup(LORVARELAnalytics analytics, Option<AgeGateData> ageGateData) {
      var lastSessionDataPV = PrefVal.player.custom(
        "last-session-data",
        F.none<LastSessionData>(),
        SerializedRW.opt(LastSessionData.serializedRW)
      );
      var firstBootUpTime = PrefVal.player.dateTime("first-bootup-date", DateTime.Now);
      // The debug console entries are registered each time the console is shown. They read the
      // pref values at that moment.
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor(nameof(Loader));

        registrar.register("lastSessionDataPV", () => lastSessionDataPV);
        registrar.register("firstBootUpTime", () => firstBootUpTime);
        registrar.register("CIBuildInfo", () =>
          "CI_BUILD_REF = non-ci\n" +
          "CI_BUILD_REF_NAME = non-ci\n" +
          "CI_BUILD_ID = non-ci\n" +
          "CI_PIPELINE_ID = non-ci\n" +
          "CI_BUILD_NAME = non-ci\n" +
          "BUILD_DATE = non-ci\n"
        );
      };
      
      analytics.report(new AE_Retention(
        firstBootUpTime.value, lastSessionDataPV.value.map(d => d.lastBootup)
      ));
      analytics.report(new AE_Bootup(
        lastSessionDataPV.value,
        ageGateData.map(a => a.age), ageGateData.map(a => a.gender)
      ));
      var lastSessionData = RxRef.a(
        lastSessionDataPV.value.getOrElse(() => LastSessionData.now).withLastBootup(DateTime.Now)
      );
      // Every change to lastSessionData is written back to the player pref.
      lastSessionData.subscribe(lsd => {
        if (Log.d.isDebug())
          Log.d.debug($"Setting last session data to: {lsd}");
        lastSessionDataPV.value = lsd.some();
      });
      // Every 30s set last data session back to now.
      ASync.EveryXSeconds(30, () => {
        lastSessionData.value = lastSessionData.value.withLastActivity(DateTime.Now);
        return true;
      });
    }
    
    /// <summary>
    /// Drives the whole init sequence. Each yield return null gives up a frame so that status and
    /// slider changes are drawn before the next step runs.
    /// </summary>
    IEnumerator initialize(
      LORVARELAnalytics analytics, bool isLevelTestMode, Option<AgeGateData> ageGateData, Action onFinish
    ) {
      Log.d.info("android id = " + DrasatorAnalytics.androidID);

      status.text = texts.startInitialization;
      slider.gameObject.SetActive(true);
      yield return null;

      // Defaults to "no API" so later code gets a value even when the beltarix part is off.
      Either<IDelayedInitSubsystem<LORVARELAds>, Option<IBeltarixApi>> adsSystem = F.none<IBeltarixApi>();
      // Polls the beltarix init future once per frame until it completes, then replaces the "no
      // API" default with its result.
      if (Parts.beltarix) {
        var beltarixF = BeltarixApi.init(ChhotaPrefs.instance.isFirstSession);
        while (!beltarixF.isCompleted) {
          yield return null;
        }

        adsSystem = beltarixF.value
          .flatten();
        
      }

      ChhotaPrefs.init();

      #region Start geocoding ASAP.
      
      // coroutineWait returns on completion or on timeout. If the geocode has not finished,
      // flatten gives none and init continues without geocoding.
      var deviceGeocodingF = LORVARELGeocoder.instance.geocode();
      yield return deviceGeocodingF.coroutineWait(Duration.fromSeconds(waitForLocalGeocodingTimeout));
      var deviceGeocoding = deviceGeocodingF.value.flatten();
      
      #endregion

      onBootup(analytics, ageGateData);

      var cPrefs = ChhotaPrefs.instance;
      // On abandon, the current screen is reported, plus a first-race abandon event when the
      // current screen is the play screen.
      DrasatorAnalytics.onAppAbandoned.subscribe(_ => {
        if (Log.d.isInfo()) Log.d.info("App abandoned, reporting to analytics.");
        analytics.report(new AE_DrasatorAbandonGame(cPrefs, LORVARELSettings.currentScreen));
        foreach (var screen in ScreensInitPart.currentScreenOpt) {
          if (screen is PlayScreen)
            analytics.report(new AE_FirstRace(AE_FirstRace.Action.AppAbandoned));
        }
      });
      analytics.report(new AE_DrasatorLaunch(Application.internetReachability, cPrefs));
      // We don't count preload screen as screen-view
      analytics.report(new AE_ScreenView("Preload screen"));

      total.Start();
      var log = Log.d;
      // Each closed scope is reported through registerTime with its duration already formatted, so
      // the stage text there is never null.
      var timing = new Timing(data => registerTime(
        data.scope, data.duration, analytics, $"stage={data.durationStr}"
      ));
      timing.openScope("root");
      // Starting a stage moves the bar and status text and opens a timing scope named after the
      // stage; finishing it closes that scope. All stage scopes nest inside "root", which is
      // closed after the GC stage.
      var stageReporting = new StageReporting<InitStageName>(
        s => {
          loadProgress(stageNameToText(s));
          timing.openScope(s.ToString());
        },
        s => timing.closeScope()
      );
      // Start point that the config wait measures against configFetchMaxTime.
      var startTime = Duration.fromSeconds(Time.realtimeSinceStartup);

      stageReporting.start(InitStageName.StartFetchConfigs);
      yield return null;

      var urls = LORVARELSettings.configurationUrls;
      // Starts the config fetch before the main scene load, so the download overlaps the scene
      // load.
      var startFetchConfigsStage = LORVARELGameLoader.startFetchConfigs(
        Duration.fromSeconds(waitForBackgroundFetchForCaching),
        deviceGeocoding,
        new Age(20).some(),
        new ImmediateConfigsData<ImmediateConfigData>(F.none<ImmediateConfigData>(), F.none<ImmediateConfigData>()),
        urls.lorvarelGame.some(), urls.xpromo, analytics, log
      );

      stageReporting.finish(InitStageName.StartFetchConfigs);
      // Load main scene async
      yield return loadMain(analytics);
      var main = FindObjectOfType<Main>();
      // If gameData is missing, the coroutine ends here: the loader scene stays loaded and
      // onFinish is never invoked.
      if (main.gameData == null) {
        Log.d.error("Main#gameData is null!");
        yield break;
      }
      var noAdsSku = main.gameData.gameIAPs.noAds;
      yield return mainLoaded(main, stageReporting);

      #region Wait for configs

      stageReporting.start(InitStageName.WaitingForConfigs);
      yield return null;
 
      // Waits for the immediate config for up to the time chosen by configFetchMaxTime, measured
      // from startTime.
      yield return startFetchConfigsStage.waitForImmediateCfgEnumerator(
        startTime, configFetchMaxTime, analytics, log
      );

      stageReporting.finish(InitStageName.WaitingForConfigs);
      #endregion

      #region Game configs

      stageReporting.start(InitStageName.ParsingGameConfig);
      yield return null;

      var parsedConfigs = startFetchConfigsStage.parseConfigs(
        Config.constantParser("game common cfg"), "default game common cfg",
        Config.constantParser("game cfg"), "default game cfg",
        GeneratedBuildInfo.bundleIdentifier, analytics, log, FallbackAdsCfg.empty,
        timing
      );
      // LORVARELConfig is initialized during load only when the pref is 0.
      if (ChhotaPrefs.initLORVARELConfigAtNthLevelLoad == 0) {
        if (Log.d.isDebug())
          log.debug("Trying to init LORVARELConfig at load.");
        parsedConfigs.lorvarelCfgSubsystem.tryInit();
      }
      
      stageReporting.finish(InitStageName.ParsingGameConfig);

      #endregion

      // The instance is created only if something forces the lazy value during initialization.
      var ggLazyInstance = F.lazy(() => new GreedyGameInstance(
        new RealGreedyGameAgent(GreedyGameAgent.Instance)
      ));
      // Receives stageReporting, so the stages it runs also advance the progress bar.
      yield return InitializationController.init(
        stageReporting, main, parsedConfigs, isLevelTestMode, analytics, analyticsSettings,
        ggLazyInstance, timing, log, ageGateData, adsSystem
      );

      stageReporting.start(InitStageName.GC);
      yield return null;
      GC.Collect();
      stageReporting.finish(InitStageName.GC);
      // Extra step after the last stage. If every stage was started once, this is step
      // REST_TOTAL_STEPS and it fills the bar to 1.
      loadProgress(texts.loaded.some());
      yield return null; // Let text redraw

      timing.closeScope();

      // Unloading the loader scene removes this loader with it, so onFinish is invoked only after
      // the unload completes.
      var loaderScene = SceneManager.GetSceneByName(SRScenes.Loader.name);
      yield return SceneManager.UnloadSceneAsync(loaderScene);
      onFinish?.Invoke();
    }

    /// <summary>
    /// The inner loop lets one frame report several thresholds at once. For example, a jump from
    /// 0.1 to 0.6 reports both 25% and 50%. 100% is always reported once the scene is done.
    /// </summary>
    IEnumerator loadMain(LORVARELAnalytics analytics) {
      status.text = texts.loadingMainScene;
      yield return null;
      var startTime = Time.realtimeSinceStartup;
      Fn<Duration> elapsed = () => Duration.fromSeconds(Time.realtimeSinceStartup - startTime);
      progressEvent(0, elapsed(), analytics);
      var sceneLoading = SceneManager.LoadSceneAsync(mainScene.sceneName, LoadSceneMode.Additive);
      var progressEventIdx = 0;
      while (!sceneLoading.isDone) {
        while (
          progressEventIdx < eventsOnProgress.Length &&
          sceneLoading.progress >= eventsOnProgress[progressEventIdx]
        ) {
          progressEvent(Mathf.RoundToInt(eventsOnProgress[progressEventIdx] * 100), elapsed(), analytics);
          progressEventIdx++;
        }
        sceneLoadProgress(sceneLoading.progress);
        yield return null;
      }
      progressEvent(100, elapsed(), analytics);
    }

    /// <summary>
    /// Runs as the MiscInit stage. It sets the frame rate and hands the main scene's splash, smoke
    /// and audio objects to their systems.
    /// </summary>
    static IEnumerator mainLoaded(Main main, StageReporting<InitStageName> stageReporting) {
      stageReporting.start(InitStageName.MiscInit);
      yield return null;

      Application.targetFrameRate = 60;
      WaterSplash.init(main.splashGo, main.smokeGo);
      AudioPlayer.init(new AudioPlayer(main.audioBinding));
      initGiftiz();

      stageReporting.finish(InitStageName.MiscInit);
    }

    /// <summary>
    /// Returns the text of the first entry whose stage matches, or none when no entry matches.
    /// </summary>
    Option<string> stageNameToText(InitStageName name) =>
      texts.stageTexts.collectFirst(t => (t.stage == name).opt(t.text));

    static void initGiftiz() {
    }

    /// <summary>
    /// Clamps sceneLoadStart down to sceneLoadEnd. For example, start 0.8 and end 0.7 become 0.7
    /// and 0.7, which gives an empty scene-load range.
    /// </summary>
    public void OnValidate() {
      sceneLoadStart = Math.Min(sceneLoadStart, sceneLoadEnd);
      sceneLoadEnd = Math.Max(sceneLoadStart, sceneLoadEnd);
    }
  }
}
