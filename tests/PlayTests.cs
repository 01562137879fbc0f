// Jobs 15-19: driving a level, the RC and firefighter play UIs, endless levels and missions,
// rider events, puzzle pieces.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.Endless;
using Assets.Code.Modules.Puzzle;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Session;
using Object = UnityEngine.Object;

namespace Tests {
  public class PlayTests {
    internal const string FINISH2 = FINISH + "(Clone)";

    // World 1's five levels won: world 2 opens (its dialog leads to world select).
    internal static readonly string[] world1Won = lines(toWorld1, win(5), "click Button1");
    static readonly string[] toWorld2 = { "click WorldButton(Clone)#2/button", "click playButton", "click Level1" };

    // What the game printed after the n-th (from 1) time the line was played, up to the next line.
    static string after(string output, string line, int n = 1) {
      var parts = output.Split("> " + line + "\n");
      var rest = parts[n];
      var end = rest.IndexOf("\n> ");
      return end < 0 ? rest : rest.Substring(0, end);
    }

    const string MISSING = "! no active object";

    [Fact]
    public void rcTurboAndFirefighterWaterAndMonkeys() {
      var output = new Session().playFromStart(lines(world1Won, "click WorldButton(Clone)/button", "click playButton",
        "click Level6", "show", "click turbo", FINISH, "wait 1s", "show", "click next",
        "send Car(Clone)/body OnTriggerEnter2D Fire", "click monkey", "click monkey", "move Monkey(Clone)#2 0 0",
        "wait 1s", "click monkey", "move Monkey(Clone)#2 0 0",
        "press water", "wait 1s", "release water", "move Fire 30 0", "press water", "wait 2s", "release water", "move Fire 30 0",
        "wait 1s", "click monkey", "move Monkey(Clone)#3 0 0", FINISH, "wait 1s", "show"));
      var shown = Session.shows(output);
      Assert.Contains("turbo [button] \"Turbo\"", shown[0]);
      Assert.Contains("level  <color=grey>6</color>  finished", shown[1]);
      Assert.DoesNotContain("Coroutine couldn't be started", output);
      // A second monkey only after the 1 s cool-down, and none once the fire is out.
      Assert.StartsWith(MISSING, after(output, "move Monkey(Clone)#2 0 0", 1));
      Assert.DoesNotContain(MISSING, after(output, "move Monkey(Clone)#2 0 0", 2));
      Assert.StartsWith(MISSING, after(output, "move Monkey(Clone)#3 0 0"));
      // The water puts the fire out after 1.5 s of spraying while held.
      Assert.DoesNotContain(MISSING, after(output, "move Fire 30 0", 1));
      Assert.StartsWith(MISSING, after(output, "move Fire 30 0", 2));
      // Next after level 6 opened world 1's level 7, not the level select.
      Assert.Contains("level  <color=grey>7</color>  finished", shown[2]);
    }

    [Fact]
    public void missionsAndTheEndlessLevel() {
      var output = new Session().playFromStart(lines("click start", "show", toWorld1.Skip(1), "show", FINISH, "wait 2s", "show", "click rewardButton",
        "click rewardButton", "wait 5s", "show", "click next", FINISH, "wait 2s", "click next", FLIP, "wait 6s", "click cancelButton", "wait 1s",
        "show", "click restartOnLose", FINISH, "wait 2s", "click rewardButton", "wait 5s", "show", "click next", win(2), "click Button1",
        toWorld2, win(5, FINISH2), "click next", "wait 10", "move Car(Clone)/body 100 -100", "wait 1s", "show"));
      var shown = Session.shows(output);
      // The current mission is world 1's.
      Assert.Contains("title \"World 1\"\n          missionLabel", shown[0]);
      Assert.DoesNotContain("title \"World 2\"\n          missionLabel", shown[0]);
      // Told when the race starts, completed on the finish, its reward tapped (once).
      Assert.Contains("descriptionTextIngame \"Finish level 1\"", shown[1]);
      Assert.Contains("completedGO", shown[2]);
      Assert.Contains("rewardButton [button]", shown[2]);
      Assert.Contains("coins \"50\"", shown[3]);
      // Level 3's mission failed with the level.
      Assert.Contains("descriptionText \"Finish level 3\"", shown[4]);
      Assert.Contains("failedGO", shown[4]);
      // Won on the retry: the second summary's tap pays that mission's reward.
      Assert.Contains("coins \"150\"", shown[5]);
      // The endless level: below the part's death line the car is lost.
      Assert.DoesNotContain("[Exception]", output);
      Assert.Contains("revive [screen]", shown[6]);
    }

    [Fact]
    public void riderEventStepsWaitForTheRiderButtonThenReward() {
      var toLevel4 = lines(toWorld1, win(4).Take(9));
      var output = new Session().playFromStart(lines(toLevel4, "send Car(Clone)/body OnTriggerEnter2D RiderEvent", "wait 7s",
        "show", "click chhotaEventButton", "wait 5s", "show", "click chhotaEventButton", "wait 3s", "show",
        "send Car(Clone)/body OnTriggerEnter2D Coin(Clone)", FINISH, "wait 1s", "show"));
      var shown = Session.shows(output);
      // The forcer's hand points at the button after a while.
      Assert.Contains("animatedHand", shown[0]);
      Assert.Contains("chhotaEventButton [button] \"Rider\"", shown[1]);
      Assert.DoesNotContain("chhotaEventButton", shown[2]);
      Assert.Contains("level  <color=grey>4</color>  finished", shown[3]);
      Assert.Contains("coinsText \"1\"", shown[3]);

      // Not tapped for the second step: the rider goes back after 7 s, with no reward.
      var timedOut = new Session().playFromStart(lines(toLevel4, "send Car(Clone)/body OnTriggerEnter2D RiderEvent", "wait 2",
        "click chhotaEventButton", "wait 15s", "move Coin(Clone) 0 0"));
      Assert.StartsWith(MISSING, after(timedOut, "move Coin(Clone) 0 0"));
    }
  }

  [Collection("engine")]
  public class PlayEngineTests {
    [Fact]
    public void driveALevelToTheFinishAndLoseWithAFlippedCar() {
      // Played in-process to see what the controls do to the car: Go or Space runs the motor, an
      // arrow key tilts the car.
      var seen = new List<(float motorSpeed, float torque)>();
      void see() {
        var body = PlayScreen.carInstance.get.body;
        seen.Add((body.GetComponent<WheelJoint2D>().motor.motorSpeed, body.totalTorque));
        body.totalTorque = 0;
      }
      var output = new Session().playInProcess(() => {
        run(lines(gates, "click start", "click WorldButton(Clone)/button", "click playButton", "click Level2", "show",
          "click Level1", "show"));
        foreach (var input in new[] {
          new[] { "press goButton" }, new[] { "release goButton" }, new[] { "keydown Space" }, new[] { "keyup Space", "keydown RightArrow" }
        }) {
          run(input);
          run("wait 0.2s");
          see();
        }
        run("keyup RightArrow", FINISH, "wait 2s", "show", "click restartOnWin", FLIP, "wait 1s", "show");
      });
      // The motor runs while Go is held, stops when it is released, runs on Space; right tilts back.
      Assert.Equal(new[] { -1500f, 0, -1500, 0 }, seen.Select(x => x.motorSpeed));
      Assert.True(seen[3].torque < 0);
      Assert.Equal(0, seen[2].torque);
      var shown = Session.shows(output);
      Assert.Contains("levelSelect [screen]", shown[0]);
      Assert.Contains("goButton [button] \"Go\"", shown[1]);
      Assert.Contains("level  <color=grey>1</color>  finished", shown[2]);
      // Flipped and not moving (for more than 4 s since it last moved): the car is lost.
      Assert.Contains("revive [screen]", shown[3]);
    }

    // A car: its body (with the wheels' joint) and two wheels.
    static Car car() {
      var c = new GameObject("car").AddComponent<Car>();
      foreach (var part in new[] { "body", "leftWheel", "rightWheel" }) c.set(part, MainScene.child(c, part).AddComponent<Rigidbody2D>());
      c.body.gameObject.AddComponent<WheelJoint2D>();
      c.set("centerOfMass", MainScene.child(c, "centerOfMass").transform);
      c.init();
      return c;
    }

    [Fact]
    public void carMotorSpeedCapSmoothSpeedUpBrakeAndTiltLimit() {
      Time.timeScale = 1;
      var c = car();
      var joint = c.body.GetComponent<WheelJoint2D>();
      c.updatePhysics(true);
      Assert.True(joint.useMotor);
      Assert.Equal(-1500, joint.motor.motorSpeed);
      Assert.Equal(100, c.body.totalForce.x);
      // Above the top speed the motor is off.
      c.body.velocity = new Vector2(25, 0);
      c.updatePhysics(true);
      Assert.False(joint.useMotor);
      // Smooth speed-up: 5 m/s under a 10 m/s threshold gives 0.55 of the power.
      c.set("smoothSpeedup", true).set("smoothSpeedupThreshold", 10f);
      c.body.velocity = new Vector2(5, 0);
      c.body.totalForce = default;
      c.updatePhysics(true);
      Assert.Equal(-825, joint.motor.motorSpeed, 2);
      Assert.Equal(55, c.body.totalForce.x, 2);
      // Brake on release: a still motor at the brake force.
      c.set("brakeWhenReleased", true).set("brakeWheelForce", 80f);
      c.updatePhysics(false);
      Assert.True(joint.useMotor);
      Assert.Equal(0, joint.motor.motorSpeed);
      Assert.Equal(80, joint.motor.maxMotorTorque);

      // Tilt: leaning forward stops at 45 degrees, back at 315; not over the tilt speed.
      float torque(float angle, float tilt, float angularVelocity = 0) {
        c.body.transform.eulerAngles = new Vector3(0, 0, angle);
        c.body.angularVelocity = angularVelocity;
        c.body.totalTorque = 0;
        c.updatePhysics(false, false, tilt);
        return c.body.totalTorque;
      }
      Assert.Equal(250, torque(30, 1));
      Assert.Equal(0, torque(50, 1));
      Assert.Equal(0, torque(30, 1, 200));
      Assert.Equal(-250, torque(330, -1));
      Assert.Equal(0, torque(300, -1));
      c.toggleLimitTilt(false);
      Assert.Equal(250, torque(50, 1));

      // A wheel sprite set up on a slope keeps its place beside the physics wheel.
      c.body.transform.eulerAngles = new Vector3(0, 0, 30);
      c.leftWheel.transform.position = c.body.transform.TransformPoint(new Vector3(-1, -0.5f, 0));
      var sprite = MainScene.child(c.body, "wheelSprite").AddComponent<WheelSprite>();
      sprite.transform.localPosition = new Vector3(-1, -0.4f, 0);
      sprite.init(c.leftWheel, c);
      sprite.onLateUpdate(false);
      Assert.Equal(-1, sprite.transform.localPosition.x, 3);
      Assert.Equal(-0.4f, sprite.transform.localPosition.y, 3);
      destroy(c);
    }

    [Fact]
    public void boostExpiresAndAFlippedCarStuckForFourSecondsIsLost() {
      Time.timeScale = 1;
      var c = car();
      c.speedBoost(1.5f, 1);
      Assert.Equal(30, c.calculatedMaxSpeed);
      c.body.velocity = new Vector2(15, 0);
      Assert.Equal(0.5f, c.getCurrentSpeedRatio());
      Program.wait(1.1f);
      Assert.Equal(20, c.calculatedMaxSpeed);

      c.body.transform.eulerAngles = new Vector3(0, 0, 180);
      void drive(float seconds) {
        for (var t = 0f; t < seconds; t += Program.FRAME) {
          EngineHost.step(Program.FRAME);
          c.updatePhysics(false);
        }
      }
      // Flipped but still moving fast enough: not lost.
      c.body.velocity = new Vector2(5, 0);
      drive(5);
      Assert.False(c.lost);
      c.body.velocity = new Vector2(2, 0);
      drive(3.9f);
      Assert.False(c.lost);
      drive(0.2f);
      Assert.True(c.lost);
      destroy(c);
    }

    [Fact]
    public void rcTurboRunsForItsDurationAndWaitsForTheCooldownGauge() {
      Time.timeScale = 1;
      var c = car();
      var ui = B.fill(B.ui("RCPlayUI", null).AddComponent<RCPlayUI>(), 2);
      ui.set("turboParameters", new RCPlayUI.CarSpeedParameters(c).set("wheelSpeed", 3000f))
        .set("turboDuration", 2f).set("turboCooldown", 4f);
      ui.init(c);
      var turbo = ui.get<Component>("turbo").gameObject;
      var gauge = ui.get<Image>("turboImage");
      EngineHost.click(turbo);
      Assert.Equal(3000, c.wheelSpeed);
      Program.wait(1);
      Assert.Equal(0.25f, gauge.fillAmount, 1);
      Program.wait(1.1f);
      Assert.Equal(1500, c.wheelSpeed);
      // Still cooling down: a tap does nothing.
      EngineHost.click(turbo);
      Assert.Equal(1500, c.wheelSpeed);
      Program.wait(2);
      Assert.Equal(1, gauge.fillAmount);
      EngineHost.click(turbo);
      Assert.Equal(3000, c.wheelSpeed);
      destroy(c, ui);
    }

    [Fact]
    public void endlessLevelSpawnsPartsAheadWhileNormalLevelsShowTheirOwn() {
      Time.timeScale = 1;
      var prefab = EngineHost.prefab(() => {
        var l = new GameObject("Level").AddComponent<Level>();
        var e = l.gameObject.AddComponent<EndlessLevel>();
        var parts = Enumerable.Range(0, 2).Select(i => {
          var p = MainScene.child(l, "Part" + (i + 1), 30 * i).AddComponent<EndlessPartBinding>();
          foreach (var (f, x) in new[] { ("startPos", 0), ("playerStartPos", 2), ("playerFinishPos", 28), ("endPos", 30) })
            p.set(f, MainScene.child(p, f, x).transform);
          return p;
        }).ToArray();
        var puzzle = MainScene.child(l, "PuzzlePart").AddComponent<EndlessPartBinding>();
        var bg = EngineHost.prefab(() => new GameObject("Background").AddComponent<EndlessLevelBackgroundTerrains>()
          .set("backgroundTerrains", new Ferr2DT_PathTerrain[0]).gameObject);
        e.set("level", l).set("parts", parts).set("partsWithEvents", new EndlessPartBinding[0])
          .set("levels", new[] { new EndlessLevel.LevelFromParts { parts = new[] { parts[1], parts[0] } } })
          .set("puzzleLevel", new EndlessLevel.LevelFromParts { parts = new[] { puzzle } })
          .set("finishPrefab", EngineHost.prefab(() => new GameObject("Finish")))
          .set("backgroundTerrainsPrefab", bg.GetComponent<EndlessLevelBackgroundTerrains>());
        return l.gameObject;
      });
      var c = car();
      var level = Object.Instantiate(prefab).GetComponent<Level>();
      // What the level spawned stays in it (and goes with it).
      IEnumerable<EndlessPartBinding> spawned() => level.GetComponentsInChildren<EndlessPartBinding>().Where(p => p.name.EndsWith("(Clone)"));

      // The puzzle level's part is hidden with the others until its level starts.
      Assert.False(level.GetComponentsInChildren<EndlessPartBinding>(true).Single(p => p.name == "PuzzlePart").gameObject.activeSelf);
      var endless = level.GetComponent<EndlessLevel>();
      endless.startEndless(c);
      Assert.Equal(EndlessLevel.GameMode.Endless, endless.gameMode);
      Assert.Equal(2, c.transform.position.x);
      Program.wait(0.5f);
      // Parts follow each other end to start, up to 200 m ahead of the car.
      var ps = spawned().OrderBy(p => p.startPos.position.x).ToList();
      Assert.Equal(7, ps.Count);
      for (var i = 1; i < ps.Count; i++) Assert.Equal(ps[i - 1].endPos.position.x, ps[i].startPos.position.x, 3);
      Assert.Equal(210, ps.Last().endPos.position.x, 3);
      // Further on, more parts ahead and the old ones behind gone; the death line follows the part.
      c.body.transform.position = new Vector3(155, 0, 0);
      Program.wait(0.5f);
      ps = spawned().OrderBy(p => p.startPos.position.x).ToList();
      Assert.True(ps.Last().endPos.position.x >= 355);
      Assert.True(ps.First().startPos.position.x >= 90);
      Assert.Equal(-30, level.bottomLineZ);
      Object.Destroy(level.gameObject);
      Program.wait(0.1f);

      // A normal level: its parts only, the car on the first, the finish at the end of the last.
      level = Object.Instantiate(prefab).GetComponent<Level>();
      endless = level.GetComponent<EndlessLevel>();
      endless.startLevel(0, c);
      Program.wait(0.1f);
      Assert.Equal(EndlessLevel.GameMode.Normal, endless.gameMode);
      Assert.Empty(spawned());
      Assert.Equal(32, c.transform.position.x);
      Assert.Equal(28, level.transform.Cast<Transform>().Single(t => t.name == "Finish(Clone)").position.x);
      destroy(c, level);
      Assert.DoesNotContain(EngineHost.roots, r => r.name.EndsWith("(Clone)"));
    }

    [Fact]
    public void everyPuzzlePieceFoundSlowsTheGameFliesToThePanelAndEveryPartIsSlotted() {
      // Played in-process to see the game's time scale while a pick-up is celebrated.
      const string PIECE = "send Car(Clone)/body OnTriggerEnter2D PuzzlePiece";
      var timeScales = new List<float>();
      var output = new Session().playInProcess(() => {
        run(lines(gates, PlayTests.world1Won, "click WorldButton(Clone)#2/button", "click playButton",
          "show", "click Level7", "click Level1", PlayTests.FINISH2, "wait 1s", "click next", PlayTests.FINISH2, "wait 1s", "click next",
          PIECE, "wait 4s", PlayTests.FINISH2, "wait 1s", "click next", PIECE, "wait 4s", PlayTests.FINISH2, "wait 1s", "click next",
          PIECE, "wait 1.8s", "show"));
        timeScales.Add(Time.timeScale);
        run("wait 3s");
        timeScales.Add(Time.timeScale);
        run(PlayTests.FINISH2, "wait 1s", "click homeOnWin", "click start", "click WorldButton(Clone)#2/button", "click playButton",
          "show", "wait 2s", "show", "click Level7", "show", "drag Part0_0 -10 100", "show", "drag Part0_0 -90 -100",
          "drag Part1_0 -120 0", "drag Part2_0 -140 0", "show");
      });
      var shown = Session.shows(output);
      // No piece yet: levels 3-5 show a part to find, and the puzzle stays closed.
      Assert.Contains("puzzlePart", MenuTests.under(shown[0], "Level3"));
      Assert.DoesNotContain("puzzlePart", MenuTests.under(shown[0], "Level2"));
      Assert.Contains("lockImage", MenuTests.under(shown[0], "Level7"));
      Assert.DoesNotContain("screen_view(screen=Puzzle Solve)", output.Split("> click Level1")[0]);
      // The third piece: celebrated with the game slowed to a tenth, then normal time again.
      Assert.Contains("allParts \"/3\"", shown[1]);
      Assert.Equal(new[] { 0.1f, 1f }, timeScales);
      // Back on the panel the last piece flies to the counter; the puzzle opens.
      Assert.DoesNotContain("puzzlePart", MenuTests.under(shown[2], "Level5"));
      Assert.DoesNotContain("lockImage", MenuTests.under(shown[2], "Level7"));
      Assert.Contains("currentPlacedPuzzleParts \"2\"", shown[2]);
      Assert.Contains("puzzleImage", shown[2]);
      Assert.Contains("currentPlacedPuzzleParts \"3\"\n        maxPuzzlePartCount \"3\"", shown[3]);
      Assert.DoesNotContain("puzzleImage", shown[3]);
      Assert.Contains("handTransform", shown[4]);
      Assert.Contains("slottedCount \"0/3\"", shown[4]);
      // Dropped off its slot it stays loose (the tutorial hand is gone); on their slots all snap in.
      Assert.DoesNotContain("handTransform", shown[5]);
      Assert.Contains("slottedCount \"0/3\"", shown[5]);
      Assert.Contains("slottedCount \"3/3\"", shown[6]);
    }
  }
}
