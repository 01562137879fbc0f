// Jobs 20-24: car sound, camera code events, text bubble, level finished, revive.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.MiniScripts.CodeEvents;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Session;
using Object = UnityEngine.Object;

namespace Tests {
  /// <summary>
  /// Each test plays a session from the start of the game and checks the log and the dumps of its
  /// "show" steps.
  /// </summary>
  public class LevelEndTests {
    // The level-finished screen's part of a `show`.
    static string finished(string show) => show.Substring(0, show.IndexOf("missionPopup"));

    [Fact]
    public void textBubbleTypesItsTextFasterAfterATapAndClosesOnTap() {
      // The bubble opens when BubbleTrigger is sent the car body's trigger entry. goButton taps
      // speed up its typing and then close it.
      var output = new Session().playFromStart(lines(toWorld1, win(2), "click next",
        "send BubbleTrigger OnTriggerEnter2D Car(Clone)/body", "wait 0.5s", "show", "click goButton", "wait 0.2s", "show",
        "wait 0.3s", "show", "click goButton", "wait 1s", "show"));
      var shown = Session.shows(output).Select(s => s.Split('\n').FirstOrDefault(l => l.StartsWith("  text "))).ToArray();
      // 0.2 s of braking, then a letter per 0.1 s; after the tap a letter per 0.005 s.
      Assert.Matches("^  text \"Wat(c)?\"$", shown[0]);
      // 0.2 s at 0.005 s a letter has room for 40 letters, more than the rest of the text. So
      // shown[1] is already well over five letters longer than shown[0].
      Assert.Equal("  text \"Watch out, a bridge ahead!\"", shown[2]);
      Assert.True(shown[1].Length > shown[0].Length + 5);
      // After the second tap no line of the dump starts with text, so FirstOrDefault gives null.
      Assert.Null(shown[3]);
    }

    [Fact]
    public void textBubbleWaitsForTheBrakingAndClosesByItselfAfterTheDelay() {
      var output = new Session().playFromStart(lines(toWorld1, win(2), "click next",
        "send BubbleTrigger OnTriggerEnter2D Car(Clone)/body", "wait 0.1s", "show", "wait 3.3s", "show", "wait 3s", "show"));
      var shown = Session.shows(output);
      // At 0.1 s, still braking, the bubble is open with an empty text line.
      Assert.Contains("BubbleTrigger/bubble\n  text\n", shown[0]);
      // By 3.4 s the whole text is typed, and 3 s later the bubble has closed on its own.
      Assert.Contains("text \"Watch out, a bridge ahead!\"", shown[1]);
      Assert.DoesNotContain("bubble", shown[2]);
    }

    [Fact]
    public void levelFinishedCountsTheCoinsTriplesThemByAdAndGoesToTheNextLevel() {
      var output = new Session().playFromStart(lines(toWorld1, COIN, FINISH,
        "show", "wait 3s", "show", "click doubleCoins", "wait 3s", "show", "click next", "show"));
      var shown = Session.shows(output);
      // Right after the finish the coin counter is at 0 and the win buttons are not there yet.
      Assert.Contains("coinsText \"0\"", finished(shown[0]));
      Assert.DoesNotContain("restartOnWin", shown[0]);
      Assert.Contains("levelFinishText \"level  <color=grey>1</color>  finished\"", shown[1]);
      // After 3 s the counter has reached the one coin collected, and the stars and buttons are
      // shown.
      Assert.Contains("coinsText \"1\"", shown[1]);
      foreach (var star in new[] { "star1", "star2", "star3", "restartOnWin", "homeOnWin", "next [button]", "doubleCoins" })
        Assert.Contains(star, finished(shown[1]));
      Assert.Contains("ad shown: RewardedVideo at Level Finished", output);
      // doubleCoins played a rewarded video. Its reward turns 1 coin into 3, both on the screen
      // and in the coins display, and the button goes away.
      Assert.Contains("coinsText \"3\"", shown[2]);
      Assert.Contains("coins \"3\"", shown[2]);
      Assert.DoesNotContain("doubleCoins", shown[2]);
      Assert.Contains("first_race(action=ClearedNext)", output);
      Assert.Contains("race_end_tap(tap=NEXT, race=[world=World 1, level=1, car=Jeep, coins=1])", output);
      Assert.Contains("play [screen]", shown[3]);
    }

    [Fact]
    public void retryingTheFirstRaceIsReportedAndWinningLevel5AnnouncesTheNewWorld() {
      // restartOnWin on the first race is its retry. Winning level 5 then brings the new-world
      // dialog, and its Button1 leads to world 2's select screen.
      var output = new Session().playFromStart(lines(toWorld1, win(1), "click restartOnWin", win(5),
        "show", "click Button1", "wait 1s", "show"));
      var shown = Session.shows(output);
      // Only the first race's taps are first-race events.
      Assert.Contains("first_race(action=ClearedRetry)", output);
      Assert.DoesNotContain("first_race(action=ClearedNext)", output);
      Assert.Contains("Text \"New world has been unlocked!\"", shown[0]);
      Assert.Contains("worldSelect [screen]", shown[1]);
      Assert.Contains("title \"World 2\"", shown[1]);
    }

    [Fact]
    public void reviveChargesTheRisingPriceThenAsksForCoinsAndCancelLosesTheLevel() {
      // The finish and the reward leave 50 coins. The first flip's revive costs 48 and leaves 2,
      // and the second costs 96, more than 2, so the dialog offers more coins. Cancelling the
      // revive then loses the level, and R brings play back.
      var output = new Session().playFromStart(lines(toWorld1, FINISH, "wait 2s", "click rewardButton", "wait 3s", "click next",
        FLIP, "wait 1s", "show", "click reviveButton", "wait 1s", "show", FLIP, "wait 5s", "show",
        "click reviveButton", "wait 1s", "show", "click Button2", "wait 1s", "click cancelButton", "wait 2s", "show", "key R", "show"));
      var shown = Session.shows(output);
      Assert.Contains("priceText \"48\"", shown[0]);
      Assert.Contains("coins \"50\"", shown[0]);
      Assert.Contains("revive_by_coins(race=[world=World 1, level=2", output);
      Assert.Contains("play [screen]", shown[1]);
      Assert.Contains("coins \"2\"", shown[1]);
      Assert.Contains("priceText \"96\"", shown[2]);
      Assert.Contains("Text \"You don't have enough coins. Do you want to get more?\"", shown[3]);
      Assert.Contains("revive [screen]", shown[3]);
      Assert.Contains("lostGO\n          levelFailedText \"level failed\"", shown[4]);
      Assert.DoesNotContain("star1", shown[4]);
      Assert.Contains("coins \"2\"", shown[4]);
      Assert.Contains("play [screen]", shown[5]);
    }
  }

  [Collection("engine")]
  public class LevelEndEngineTests {
    // Made inactive, filled, initialised, then shown, as the scene's screens are.
    static T screen<T>(Subject<ScreenEvent> events, bool fill) where T : Assets.Code.Screens.Screen {
      var s = B.ui(typeof(T).Name, null, false).AddComponent<T>();
      if (fill) B.fill(s, 1);
      // The screen gets a null world and the events subject, so the test sees every event it
      // sends.
      s.init(RxRef.a<WorldModel>(null), events, null, null, _ => { }, null);
      s.gameObject.SetActive(true);
      return s;
    }

    /// <summary>
    /// Makes a Car whose body and both wheels are separate Rigidbody2D objects, each set into its
    /// field by name.
    /// </summary>
    static Car car() {
      var car = new GameObject("car").AddComponent<Car>();
      foreach (var part in new[] { "body", "leftWheel", "rightWheel" })
        car.set(part, new GameObject(part).AddComponent<Rigidbody2D>());
      return car;
    }

    [Fact]
    public void riderEventRunsTheCameraChaseAndEngineAudioCodeEvents() {
      // Jobs 20 and 21 as the game joins them: level 1-2's rider event chases the rider with the
      // camera and switches the Jeep's engine audio off, then resets both; the level goes on.
      var seen = new List<(bool engineOn, float cameraZ)>();
      // Records whether the Jeep's engine audio is playing and the camera's z, both read from the
      // play screen.
      void see() {
        var play = PlayScreen.instance.get;
        var engine = PlayScreen.carInstance.get.carSprites.GetComponent<CarAudio>().get<AudioSource>("audio");
        seen.Add((engine.isPlaying, play.get<Transform>("cameraTransform").position.z));
      }
      var output = new Session().playInProcess(() => {
        run(lines(gates, toWorld1, win(1), "click next", "press goButton", "wait 1s"));
        see();
        run("send Car(Clone)/body OnTriggerEnter2D RiderEvent", "wait 1s", "click chhotaEventButton", "wait 3s");
        see();
        run("wait 3s");
        see();
        run("release goButton", FINISH, "wait 1s", "show");
      });
      // Before the jump the engine goes quiet and the camera closes in on the rider; both come back.
      Assert.Equal((true, -30f), seen[0]);
      Assert.False(seen[1].engineOn);
      Assert.InRange(seen[1].cameraZ, -40, -33);
      Assert.Equal((true, -30f), seen[2]);
      Assert.Contains("level  <color=grey>2</color>  finished", shows(output)[0]);
    }

    [Fact]
    public void revivePricesRiseWithEachCoinReviveAndTooFewCoinsAskForMore() {
      var events = new Subject<ScreenEvent>();
      var got = new List<ScreenEvent>();
      events.subscribe(got.Add);
      var revive = screen<ReviveScreen>(events, true);
      var adAvailable = RxRef.a(false);
      // 4884 is the sum of the first seven prices, 48+96+192+408+840+1800+1500. The 100 left is
      // below the next 1500, so the eighth tap asks for more coins.
      var coins = new GameCoinsModel(adAvailable) { coins = 4884 + 100 };
      revive.init(coins);
      var price = revive.get<Text>("priceText");
      var button = revive.get<Component>("reviveButton").gameObject;
      var paid = new List<int>();
      for (var i = 0; i < 8; i++) {
        // Turning the screen off and on again shows the current price before each tap.
        revive.gameObject.SetActive(false);
        revive.gameObject.SetActive(true);
        paid.Add(int.Parse(price.text));
        EngineHost.click(button);
        Program.wait(0.5f);
      }
      Assert.Equal(new[] { 48, 96, 192, 408, 840, 1800, 1500, 1500 }, paid);
      Assert.Equal(100, coins.coins);
      Assert.Equal(4884, revive.spentOnRevives);
      Assert.Equal(7, got.OfType<ScreenEventRevive>().Count(e => e.type == ScreenEventRevive.ReviveType.COINS));
      Assert.IsType<ScreenEventNeedMoreCoins>(got.Last());

      // The ad button shows while an ad is available; only a watched ad revives.
      var ad = revive.get<Component>("watchAdButton").gameObject;
      Assert.False(ad.activeSelf);
      adAvailable.value = true;
      // The first ad reports not watched and the second watched, so only the second revives.
      var watched = new Queue<bool>(new[] { false, true });
      revive.showIncentivized.subscribe(p => p.complete(Future.successful(watched.Dequeue()).some()));
      for (var i = 0; i < 2; i++) {
        EngineHost.click(ad);
        Program.wait(0.5f);
      }
      Assert.Equal(1, revive.revivedForAdCount);
      Assert.Equal(ScreenEventRevive.ReviveType.AD, ((ScreenEventRevive) got.Last()).type);

      EngineHost.click(revive.get<Component>("cancelButton").gameObject);
      Assert.Same(ScreenEventCancelRevive.instance, got.Last());
      // After refresh, the next showing asks 48 again.
      revive.refresh();
      revive.gameObject.SetActive(false);
      revive.gameObject.SetActive(true);
      Assert.Equal("48", price.text);
      coins.coins = 0;
      destroy(revive);
    }

    [Fact]
    public void engineAudioPitchAndVolumeFollowSpeedPauseAndTheSoundSetting() {
      var c = car();
      var audio = new GameObject("audio").AddComponent<CarAudio>();
      audio.volume = 0.5f;
      audio.init(c, null);
      var source = audio.GetComponent<AudioSource>();
      Assert.True(source.isPlaying && source.loop);
      float pitchAt(Vector2 velocity, bool forward) {
        c.body.velocity = velocity;
        audio.fixedUpdate(forward);
        audio.Update();
        return source.pitch;
      }
      // (12,16) is a speed of 20. Driving forward gives a higher pitch than not, and speed 100
      // gives 3.
      Assert.Equal(1.8f, pitchAt(new Vector2(12, 16), true), 4);
      Assert.Equal(0.8f, pitchAt(new Vector2(12, 16), false), 4);
      Assert.Equal(3f, pitchAt(new Vector2(100, 0), true), 4);
      Assert.Equal(0.5f, source.volume, 4);
      // Pause silences the source on the next Update. Resume, with the sound setting on, brings
      // back the 0.5 volume.
      audio.pause();
      audio.Update();
      Assert.Equal(0f, source.volume);
      audio.resume();
      // Settings.soundsEnabled is a static field of the game, read here through reflection.
      var sounds = (IRxRef<bool>) typeof(CarAudio).Assembly.GetType("Assets.Code.Settings").GetField("soundsEnabled").GetValue(null);
      sounds.value = false;
      audio.Update();
      Assert.Equal(0f, source.volume);
      sounds.value = true;
      audio.Update();
      Assert.Equal(0.5f, source.volume, 4);
      // Only on touch: with both wheels in the air the engine fades out over the frames.
      audio.onlyOnTouch = true;
      Program.wait(1);
      Assert.InRange(source.volume, 0.1f, 0.25f);
      audio.onlyOnTouch = false;
      // stopAudio and playAudio stop and restart the looping source.
      audio.stopAudio();
      Assert.False(source.isPlaying);
      audio.playAudio();
      Assert.True(source.isPlaying);

      // The sick variant swaps clips on the steps the car gets sick and heals.
      var sick = new GameObject("sick").AddComponent<CarAudioWithSick>();
      sick.audioClip = new AudioClip();
      sick.sickAudio = new AudioClip();
      sick.sickVolume = 0.3f;
      sick.init(c, null);
      var sickSource = sick.GetComponent<AudioSource>();
      // With materialChanged set, the next fixed update swaps in the sick clip at volume 0.3 and
      // pitch 1. Clearing it swaps the clip back.
      c.materialChanged = true;
      sick.fixedUpdate(true);
      sick.Update();
      Assert.Same(sick.sickAudio, sickSource.clip);
      Assert.Equal(0.3f, sickSource.volume, 4);
      Assert.Equal(1f, sickSource.pitch);
      c.materialChanged = false;
      sick.fixedUpdate(true);
      Assert.Same(sick.audioClip, sickSource.clip);
      // The objects made here are destroyed so they do not stay in the engine for later tests.
      destroy(audio, sick, c, c.body, c.leftWheel, c.rightWheel);
    }

    [Fact]
    public void cameraOffsetFollowsTheCarsWayBetweenTwoPointsAndRotationTweens() {
      var play = screen<PlayScreen>(new Subject<ScreenEvent>(), false);
      var c = car();
      // carInstance is set through reflection so the zoom finds the car there, and it is set back
      // to none at the end.
      typeof(PlayScreen).GetProperty(nameof(PlayScreen.carInstance)).SetValue(null, F.some<BaseCar>(c));
      var type = typeof(PlayScreen).Assembly.GetType("Assets.MiniScripts.CodeEvents.MoveCameraOffsetOverDistance");
      var zoom = (MonoBehaviour) B.add(new GameObject("zoom"), type);
      Transform point(float x, float y) {
        var t = new GameObject("point").transform;
        t.position = new Vector3(x, y, 0);
        return t;
      }
      // The offset runs from (0,1,-10) to (0,3,-30) as the car moves from point (0,0) to point
      // (20,10).
      zoom.set("start", new Vector3(0, 1, -10)).set("end", new Vector3(0, 3, -30)).set("cameraResetDuration", 2f)
        .set("startPoint", point(0, 0)).set("endPoint", point(20, 10));
      Program.wait(0.05f);
      Vector3 offsetAt(float x, float y, bool lookY = false) {
        c.body.transform.position = new Vector3(x, y, 0);
        type.GetMethod(lookY ? "startZoomY" : "startZoom").Invoke(zoom, null);
        Program.wait(0.05f);
        return play.get<Vector3>("offsetTo");
      }
      // At x -5, before the start, the offset is held at the start. x 5 is a quarter of 20, giving
      // (0,1.5,-15), and with startZoomY, y 5 is half of 10, giving (0,2,-20). Past the end, the
      // offset read back is zero.
      Assert.Equal(new Vector3(0, 1, -10), offsetAt(-5, 0));
      Assert.Equal(new Vector3(0, 1.5f, -15), offsetAt(5, 0));
      Assert.Equal(new Vector3(0, 2, -20), offsetAt(0, 5, true));
      Assert.Equal(Vector3.zero, offsetAt(25, 0));
      Assert.Equal(2f, play.get<float>("offsetDuration"));

      var camera = new GameObject("camera").transform;
      play.set("cameraTransform", camera);
      var rotate = (MonoBehaviour) B.add(new GameObject("rotate"), type.Assembly.GetType("Assets.MiniScripts.CodeEvents.CameraRotationOffsetOverTime"));
      rotate.set("rotation", new Vector3(0, 0, 30)).set("duration", 0.5f);
      ((Assets.modules.code_events.Events.CodeEvent) rotate).onEvent();
      Program.wait(0.25f);
      Assert.InRange(camera.eulerAngles.z, 10, 20);
      Program.wait(0.5f);
      Assert.Equal(30, camera.eulerAngles.z, 3);
      typeof(PlayScreen).GetProperty(nameof(PlayScreen.carInstance)).SetValue(null, F.none<BaseCar>());
      destroy(zoom, rotate, play, c, c.body, camera);
    }

    [Fact]
    public void cameraChaseMovesToTheTargetAndReturnsOverTheResetTime() {
      var chase = new CameraChaseController();
      // Resetting with nothing being chased leaves the state None.
      chase.resetChase(1, Vector3.zero);
      Assert.Equal(CameraChaseController.ChaseState.None, chase.state);
      var target = new GameObject("target").transform;
      target.position = new Vector3(10, 4, 0);
      // Chasing (10,4,0) with camera z -40: after 60 frames the camera x is at 10 and its z at
      // -40.
      chase.chase(target, 0.1f, -40);
      var pos = Vector3.zero;
      for (var i = 0; i < 60; i++) {
        EngineHost.step(Program.FRAME);
        pos = chase.getCameraPos(pos, Vector3.zero);
      }
      Assert.Equal(10, pos.x, 1);
      Assert.Equal(-40, pos.z, 1);
      // The return from (10,0,-40) takes 1 s. At 0.5 s x is about halfway back to 0 and the state
      // is Returning; after 1.1 s the camera is at the base position and the state is None.
      chase.resetChase(1, new Vector3(10, 0, -40));
      Program.wait(0.5f);
      var half = chase.getCameraPos(pos, new Vector3(0, 0, -30));
      Assert.InRange(half.x, 4, 6);
      Assert.Equal(CameraChaseController.ChaseState.Returning, chase.state);
      Program.wait(0.6f);
      Assert.Equal(new Vector3(0, 0, -30), chase.getCameraPos(pos, new Vector3(0, 0, -30)));
      Assert.Equal(CameraChaseController.ChaseState.None, chase.state);
      destroy(target);
    }
  }
}
