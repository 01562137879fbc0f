/*
 * startLevel tears down the previous run, builds the level, car, play UI and optional events, and
 * moves to Playing. While Playing, FixedUpdate drives the car and checks whether it is lost. lose
 * moves to Lost, stops time and asks for the revive screen; continueGame returns to Playing.
 * levelEnded moves to Ended and pushes the result. cleanup destroys the run and returns to Idle,
 * both at the next startLevel and when the screen is disabled for anything but ReviveScreen. The
 * static instance, carInstance and queued callbacks let other code reach the current screen and
 * car, and Time.timeScale is 0 only between pause and resume.
 */
using System.Collections.Generic;
using Assets.Code.Cars;
using Assets.Code.Endless;
using Assets.Code.GamePlugins;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.PlayUI;
using Assets.MiniScripts.CodeEvents;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code.Screens {
  /// <summary>
  /// Plays one level: builds the selected world's level and the selected car, feeds the play UI's
  /// input to the car every fixed step, follows the car with the camera, completes the level on
  /// the finish trigger and asks for the revive screen when the car is lost.
  /// </summary>
  public class PlayScreen : Screen, IMB_FixedUpdate {
    /// <summary>
    /// When controls are off or there is no play UI, a CarInput of (false, false, 0) is sent.
    /// </summary>
    public struct CarInput {
      public readonly bool forward, back;
      public readonly float tilt;

      public CarInput(bool forward, bool back, float tilt) {
        this.forward = forward;
        this.back = back;
        this.tilt = tilt;
      }
    }

    /// <summary>
    /// Idle means no level is built, Lost waits for the revive screen, and Ended is after the
    /// result is pushed.
    /// </summary>
    enum State : byte { Idle, Playing, Lost, Ended }

    [SerializeField] Transform uiParent;
    [SerializeField] PlayUI.PlayUI defaultPlayUI;
    [SerializeField] BaseCar defaultCarPrefab;
    [SerializeField] AudioMixerGroup carAudioGroup;
    [SerializeField] Transform cameraTransform;
    /// <summary>
    /// cameraOffset.z has no effect, because cameraTarget takes z from the zoom. The two speeds are
    /// rates per second, multiplied by the frame time.
    /// </summary>
    [SerializeField] Vector3 cameraOffset = new Vector3(0, 3, 0);
    [SerializeField] float cameraZoom = -30, cameraMoveSpeed = 5, cameraZoomSpeed = 2;
    [SerializeField] ChhotaAnimations gummyBearPrefab;
    [SerializeField] GameObject coinPrefab;
    [SerializeField] UIClickForwarder chhotaEventButton;
    [SerializeField] PuzzlePickUpUI puzzlePickUpUI;
    [SerializeField] float puzzleUIDelay = 0.5f;

    /// <summary>
    /// Set in init and cleared in OnDestroy, but only while it still holds this screen.
    /// </summary>
    public static Option<PlayScreen> instance { get; private set; }
    public static Option<BaseCar> carInstance { get; private set; }

    /// <summary>
    /// Queued until the next startLevel places a car.
    /// </summary>
    static readonly List<Act<PlayScreen>> initializedCallbacks = new List<Act<PlayScreen>>();

    /// <summary>Runs act once the car of the current level is placed, at once if it already is.</summary>
    public static void onPlayScreenInitialized(Act<PlayScreen> act) {
      // An act runs at once only when a screen exists, is not Idle and has a car; in any other
      // case it waits for startLevel.
      foreach (var ps in instance)
        if (ps.state != State.Idle && carInstance.isSome) {
          act(ps);
          return;
        }
      initializedCallbacks.Add(act);
    }

    readonly Subject<LevelCompletedData> _levelCompleted = new Subject<LevelCompletedData>();
    public IObservable<LevelCompletedData> levelCompleted => _levelCompleted;

    public readonly IRxRef<bool> animationsSkippable = RxRef.a(false);
    /// <summary>True while a banner is shown; the play UI moves up by its banner offset.</summary>
    public readonly IRxRef<bool> moveGUIUp = RxRef.a(false);

    /// <summary>
    /// Not serialized, so other code sets them at run time. startLevel resets moveCamera and
    /// missionCompleted.
    /// </summary>
    [System.NonSerialized] public bool moveCamera = true, pauseShake, missionCompleted;
    [System.NonSerialized] public int totalChhotaEventsCount;
    /// <summary>
    /// Each empty value falls back to the matching serialized field. startLevel empties all three.
    /// </summary>
    public Option<float> customCameraMoveSpeed, customCameraZoom, customCameraZoomSpeed;
    public Option<ChhotaEvents> chhotaEvents { get; private set; }
    public Option<PlayUI.PlayUI> playUI { get; private set; }
    public int coinsCollected { get; private set; }
    public float levelTime { get; private set; }

    State state = State.Idle;
    /// <summary>
    /// Revives in the current level; each one lowers the stars of a win.
    /// </summary>
    int revives;
    bool controlsActive = true;
    GameObject levelInstance;
    ChhotaEventForcer forcer;
    ChhotaAnimations gummyBear;
    Level level;
    /// <summary>
    /// The last body position seen while nearly upright; continueGame brings the car back here.
    /// </summary>
    Vector3 lastSafePosition;
    Vector3 offsetFrom, offsetTo, currentOffset;
    float offsetStart, offsetDuration;
    readonly CameraChaseController chase = new CameraChaseController();

    /// <summary>
    /// The offset moves from wherever it is now to the new value over the duration, and LateUpdate
    /// does the interpolation. For example, a duration of 2 set at time 10 gives the halfway offset
    /// at time 11; a duration of 0 or less jumps at once.
    /// </summary>
    public CameraOffsetData customCameraOffset {
      set {
        offsetFrom = currentOffset;
        offsetTo = value.offset;
        offsetStart = Time.time;
        offsetDuration = value.duration;
        if (offsetDuration <= 0) currentOffset = offsetTo;
      }
    }

    protected override void init() {
      base.init();
      instance = this.some();
      if (chhotaEventButton) {
        chhotaEventButton.gameObject.SetActive(false);
        // A forcer on the button slows the game and points at the button until it is tapped.
        forcer = chhotaEventButton.GetComponent<ChhotaEventForcer>();
        chhotaEventButton.onClick.subscribe(_ => {
          if (forcer) forcer.clickEvent();
          foreach (var ce in chhotaEvents) ce.activate();
        });
      }
    }

    public void OnDestroy() {
      // A newer PlayScreen may already be the instance; only this screen's own entry is cleared.
      if (instance.exists(this)) instance = F.none<PlayScreen>();
    }

    public void startLevel(WorldModel world, LevelNumber levelNumber, CarsSkinModel carModel) {
      // Returns at once while Idle, so the first level has nothing to tear down.
      cleanup();
      var binding = world.binding;
      LevelId levelId = levelNumber;
      var levels = binding.levels;
      // A world with one prefab uses it for every level number. Otherwise the level id indexes the
      // array, so it must be below the array length.
      var levelPrefab = levels.Length == 1 ? levels[0] : levels[levelId.value];
      level = Instantiate(levelPrefab);
      levelInstance = level.gameObject;
      var endless = levelInstance.GetComponentInChildren<EndlessLevel>();

      var carSprites = carModel.prefab;
      // The level's own car prefab and start point win; otherwise the default car is placed at the
      // origin.
      var car = Instantiate(level.carPrefab ? level.carPrefab : defaultCarPrefab);
      car.transform.position = level.playerStartPos ? level.playerStartPos.position : Vector3.zero;
      car.addSprites(carSprites, carAudioGroup);
      car.init(realPlayer: true);
      carInstance = car.some();

      // Clears everything the last run may have changed, because the same screen object plays
      // every level.
      coinsCollected = 0;
      revives = 0;
      levelTime = 0;
      missionCompleted = false;
      controlsActive = true;
      currentOffset = offsetTo = Vector3.zero;
      offsetDuration = 0;
      customCameraMoveSpeed = customCameraZoom = customCameraZoomSpeed = F.none<float>();
      moveCamera = true;
      animationsSkippable.value = false;

      // Only a Playing car can finish, so touching the trigger while Lost or Ended does nothing.
      car.finishTrigger.subscribe(_ => { if (state == State.Playing) levelEnded(true); });
      car.carTrigger
        .filter(c => c.gameObject.layer == (int) SRLayers.Coin)
        .subscribe(c => {
          // The coin is hidden on its first touch, so touching it again does not count a second
          // time.
          if (!c.gameObject.activeSelf) return;
          c.gameObject.SetActive(false);
          coinsCollected++;
        });

      car.carTrigger
        .filter(c => c.CompareTag("puzzle"))
        .subscribe(c => pickUpPuzzlePart(c.gameObject, binding, levelId));

      // Standard UIs also get moveGUIUp. Firefighter UIs get the car. RC UIs get it only when the
      // car is a Car.
      var ui = Instantiate(car.customGameUIPrefab ? car.customGameUIPrefab : defaultPlayUI);
      if (uiParent) ui.transform.SetParent(uiParent, false);
      var std = ui as StandardPlayUI;
      if (std) std.init(binding, moveGUIUp);
      else ui.init(binding);
      var ff = ui as FirefighterPlayUI;
      if (ff) ff.init(car);
      var rc = ui as RCPlayUI;
      var rcCar = car as Car;
      if (rc && rcCar) rc.init(rcCar);
      playUI = ui.some();

      // Events exist only when the car's sprites have a rider binding and a gummy bear prefab is
      // set; otherwise chhotaEvents stays empty.
      var riderSprites = car.carSprites ? car.carSprites.GetComponentInChildren<ChhotaCarSpritesBinding>() : null;
      if (riderSprites && gummyBearPrefab) {
        gummyBear = Instantiate(gummyBearPrefab);
        chhotaEvents = new ChhotaEvents(car, gummyBear, this, riderSprites, coinPrefab).some();
      }
      else chhotaEvents = F.none<ChhotaEvents>();

      // Test-mode levels skip the endless setup. Otherwise the level id picks endless mode, the
      // puzzle level or a normal level.
      if (endless && !level.isTestMode) {
        if (levelId.value == EndlessLevel.ENDLESS_LVL.value) endless.startEndless(car);
        else if (levelId.value == EndlessLevel.PUZZLE_LEVEL.value) endless.startPuzzleLevel(car);
        else endless.startLevel(levelId.value, car);
      }
      lastSafePosition = car.transform.position;
      // Puts the camera straight on the target, so it does not glide over from the previous
      // level's position.
      if (cameraTransform) cameraTransform.position = cameraTarget(car);

      // The state and time scale are set before the plugins' init, so the plugins see a running
      // level.
      state = State.Playing;
      Time.timeScale = 1;
      foreach (var plugin in levelInstance.GetComponentsInChildren<BaseGamePlugin>()) plugin.init(binding, this, car);

      // The queue is copied and cleared first. A callback that registers again now finds the state
      // Playing and runs at once, instead of waiting in the queue.
      var callbacks = initializedCallbacks.ToArray();
      initializedCallbacks.Clear();
      foreach (var cb in callbacks) cb(this);
    }

    /// <summary>
    /// A puzzle pickup collects the level's first part not collected yet and shows the
    /// celebration.
    /// </summary>
    void pickUpPuzzlePart(GameObject pickup, WorldBinding binding, LevelId levelId) {
      // The pickup is hidden on its first touch, so touching it again collects nothing.
      if (!pickup.activeSelf) return;
      pickup.SetActive(false);
      var sku = binding.iapData.uniqueId;
      // Collects the first part whose saved state is NotCollected and stops there, so one pickup
      // collects at most one part.
      foreach (var forLevel in binding.puzzlePartsForLevels.get(levelId.value))
      foreach (var part in forLevel.parts.ensureNotNull()) {
        var pref = PuzzleSolveScreen.playerPrefVal(sku, part.x, part.y);
        if (pref.value != PuzzleSolveScreen.PartState.NotCollected) continue;
        pref.value = PuzzleSolveScreen.PartState.Collected;
        binding.lastPuzzleCollectedInLevel = new PlayerMissions.WorldLevelId(0, levelId).some();
        var box = binding.puzzleBox;
        if (puzzlePickUpUI && box) puzzlePickUpUI.partPickedUp(box, box.material, null, puzzleUIDelay, sku);
        return;
      }
    }

    public void setControlsActive(bool active) => controlsActive = active;

    /// <summary>
    /// Runs only while Playing, with a live car. levelTime grows by the fixed step, so it counts
    /// play time only.
    /// </summary>
    public void FixedUpdate() {
      foreach (var car in carInstance) {
        // Returning here also skips refreshEventButton for this step.
        if (!car) return;
        if (state != State.Playing) return;
        levelTime += Time.fixedDeltaTime;
        var input = controlsActive
          ? playUI.fold(new CarInput(false, false, 0), ui => ui.fixedUpdateControls())
          : new CarInput(false, false, 0);
        car.updatePhysics(input.forward, input.back, input.tilt);
        var audio = car.carSprites ? car.carSprites.customAudio : null;
        if (audio) audio.fixedUpdate(input.forward);

        var pos = car.body.transform.position;
        // The car is lost when it reports lost or its body drops below the level's bottomLineZ.
        var belowLine = level && pos.y < level.bottomLineZ;
        if (car.lost || belowLine) lose();
        else {
          // eulerAngles.z lies between 0 and 360, so this keeps positions within 60 degrees of
          // upright. For example, 350 (tilted 10 degrees) counts as safe and 90 does not.
          var angle = car.body.transform.eulerAngles.z;
          if (angle < 60 || angle > 300) lastSafePosition = pos;
        }
      }
      refreshEventButton();
    }

    /// <summary>
    /// The button shows while Playing and an event is waiting that is not running or can advance.
    /// Only a change of visibility is applied, so forceEvent runs once each time the button
    /// appears.
    /// </summary>
    void refreshEventButton() {
      if (!chhotaEventButton) return;
      var show = state == State.Playing && chhotaEvents.exists(ce => {
        var ev = ce.getChhotaEvent();
        return ev.isSome && (!ce.eventRunning || ev.get.canAdvance);
      });
      if (chhotaEventButton.gameObject.activeSelf == show) return;
      chhotaEventButton.gameObject.SetActive(show);
      if (show && forcer) forcer.forceEvent();
    }

    /// <summary>
    /// pause sets the time scale to 0, and the revive screen chooses between continueGame and
    /// ending the level.
    /// </summary>
    void lose() {
      state = State.Lost;
      pause();
      eventStream.push(ScreenEventOpenReviveScreen.instance);
    }

    /// <summary>Revives the lost car upright at the last place it drove safely.</summary>
    public void continueGame() {
      revives++;
      foreach (var car in carInstance) {
        car.lost = false;
        car.body.velocity = Vector2.zero;
        car.body.angularVelocity = 0;
        car.transform.position += lastSafePosition + Vector3.up * 2 - car.body.transform.position;
        car.body.transform.rotation = Quaternion.identity;
        car.refreshLastMoveTime();
      }
      state = State.Playing;
      resume();
    }

    /// <summary>
    /// Stops physics and scaled time by setting the time scale to 0, and pauses the car's own audio
    /// when it has one.
    /// </summary>
    public void pause() {
      Time.timeScale = 0;
      foreach (var car in carInstance)
        if (car && car.carSprites && car.carSprites.customAudio) car.carSprites.customAudio.pause();
    }

    public void resume() {
      Time.timeScale = 1;
      foreach (var car in carInstance)
        if (car && car.carSprites && car.carSprites.customAudio) car.carSprites.customAudio.resume();
    }

    /// <summary>
    /// Ignored when Idle or already Ended, so a result is pushed at most once per level. A win
    /// gives 3 minus revives stars, at least 1: 0 revives give 3, 1 gives 2, and 4 give 1. A loss
    /// gives 0.
    /// </summary>
    public void levelEnded(bool won) {
      if (state == State.Ended || state == State.Idle) return;
      state = State.Ended;
      // The time scale goes back to 1, because a level can end while it is paused.
      Time.timeScale = 1;
      foreach (var car in carInstance) {
        car.body.velocity = Vector2.zero;
        car.body.angularVelocity = 0;
      }
      // Only a win reports the level time to the play UI.
      if (won) foreach (var ui in playUI) ui.completedLevel(levelTime);
      // Every revive on the way costs a star of the three a win gives, down to one.
      _levelCompleted.push(new LevelCompletedData(won, coinsCollected, won ? Mathf.Max(1, 3 - revives) : 0));
    }

    public void setChase(Transform target, float duration, float zoom) => chase.chase(target, duration, zoom);

    /// <summary>
    /// Does nothing without a camera.
    /// </summary>
    public void resetChase(float duration) {
      if (cameraTransform) chase.resetChase(duration, cameraTransform.position);
    }

    public void setRotationOffset(Vector3 rotation, float duration, Ease ease) {
      if (cameraTransform) cameraTransform.DORotate(rotation, duration, RotateMode.FastBeyond360).SetEase(ease);
    }

    /// <summary>
    /// x and y follow the body plus both offsets. z is the zoom plus the offset's z, so with a zoom
    /// of -30 and an offset z of 5 the camera sits at -25.
    /// </summary>
    Vector3 cameraTarget(BaseCar car) {
      var p = car.body.transform.position + cameraOffset + currentOffset;
      return new Vector3(p.x, p.y, customCameraZoom.getOrElse(cameraZoom) + currentOffset.z);
    }

    /// <summary>
    /// The offset interpolation runs even while Idle. Lerp clamps its fraction, so the offset stays
    /// at offsetTo once the duration is over. A chase takes over from normal following, and
    /// moveCamera false freezes the camera. Otherwise each frame moves a share of the gap: a frame
    /// time of 0.02 at speed 5 covers 10%.
    /// </summary>
    public void LateUpdate() {
      if (offsetDuration > 0)
        currentOffset = Vector3.Lerp(offsetFrom, offsetTo, (Time.time - offsetStart) / offsetDuration);
      if (!cameraTransform || state == State.Idle) return;
      foreach (var car in carInstance) {
        if (!car) return;
        var target = cameraTarget(car);
        var cur = cameraTransform.position;
        if (chase.state != CameraChaseController.ChaseState.None) {
          cameraTransform.position = chase.getCameraPos(cur, target);
          return;
        }
        if (!moveCamera) return;
        var dt = Time.deltaTime;
        var xy = Vector3.Lerp(cur, target, Mathf.Clamp01(dt * customCameraMoveSpeed.getOrElse(cameraMoveSpeed)));
        var z = Mathf.Lerp(cur.z, target.z, Mathf.Clamp01(dt * customCameraZoomSpeed.getOrElse(cameraZoomSpeed)));
        cameraTransform.position = new Vector3(xy.x, xy.y, z);
      }
    }

    /// <summary>
    /// False when there is no play UI or it did not take back.
    /// </summary>
    public override bool handleBack() => playUI.exists(ui => ui.handleBack());

    public override bool disable(Screen newScreen) {
      var record = base.disable(newScreen);
      // Going to ReviveScreen keeps the level, car and state, so continueGame can go on from them.
      if (!(newScreen is ReviveScreen)) cleanup();
      return record;
    }

    /// <summary>
    /// Returns at once while Idle, so calling it twice is harmless. Destroyed objects are checked
    /// first because they may already be gone. The time scale goes back to 1, so a run torn down
    /// while paused does not leave time stopped.
    /// </summary>
    void cleanup() {
      if (state == State.Idle) return;
      state = State.Idle;
      Time.timeScale = 1;
      foreach (var car in carInstance) if (car) Destroy(car.gameObject);
      foreach (var ui in playUI) if (ui) Destroy(ui.gameObject);
      if (gummyBear) Destroy(gummyBear.gameObject);
      gummyBear = null;
      if (levelInstance) Destroy(levelInstance);
      carInstance = F.none<BaseCar>();
      playUI = F.none<PlayUI.PlayUI>();
      chhotaEvents = F.none<ChhotaEvents>();
      levelInstance = null;
      level = null;
      totalChhotaEventsCount = 0;
      if (chhotaEventButton) chhotaEventButton.gameObject.SetActive(false);
    }
  }
}
