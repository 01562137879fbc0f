// Jobs 30-34: debug console, Google Play games achievements, Voot TV, parental gate buttons and
// the small level components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.GamePlugins;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using Player;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
  /// <summary>
  /// Each fact plays sessions of the game through Session and checks the printed output: the log
  /// lines, and the screen dumps that Session.shows splits out, one per "show" step.
  /// </summary>
  public class ExtrasJobTests {
    [Fact]
    public void debugConsoleShowsInfoAndChainsFiveDialogs() {
      // Every console entry run here prints into the output. "Game/Nothing" is not an entry, so it
      // gives an error line and opens nothing. In the chained dialog, three Button2 taps reach
      // step 4, which has an input with its placeholder; typing and then Button2 gives step 5, and
      // Button1 closes it.
      var o = new Session().playFromStart(
        "console", "console Loader/CIBuildInfo", "console Game/Nothing",
        "console Game/Short info dialog", "show", "click Dialog/Button1",
        "console Game/Chained dialog", "click Button2", "click Button2", "click Button2", "show",
        "type Dialog hello there", "click Button2", "show", "click Button1", "show");
      // The console lists each entry on its own line, indented by two spaces and ended by a
      // newline, so a name found only inside other text does not match.
      foreach (var e in new[] { "Loader/lastSessionDataPV", "Loader/firstBootUpTime", "Loader/CIBuildInfo", "Game/Short info dialog", "Game/Chained dialog" })
        Assert.Contains("  " + e + "\n", o);
      Assert.Contains("CI_BUILD_REF = non-ci", o);
      Assert.Contains("! no console entry Game/Nothing", o);
      var shown = Session.shows(o);
      // shown[0] is the short info dialog, and shown[1] the chained dialog at step 4. shown[2] is
      // step 5, with the typed text after a blank line, and shown[3] comes after Button1 and has
      // no dialog left.
      Assert.Contains("Text \"Works fine!\"", shown[0]);
      Assert.Contains("Text \"Step 4\"", shown[1]);
      Assert.Contains("Placeholder \"Input things\"", shown[1]);
      Assert.Contains("Text \"Step 5\\n\\nhello there\"", shown[2]);
      Assert.DoesNotContain("Dialog", shown[3]);
    }

    [Fact]
    public void achievementsTapConnectsAndSignInFails() {
      var s = new Session();
      var o = s.playFromStart("click AchievementsButton(Clone)", "click AchievementsButton(Clone)");
      // Once at start (not declined), once per tap; never signed in, so achievements never open.
      Assert.Equal(3, Session.count(o, "u3d_gps_bridge.Bridge.connect("));
      Assert.DoesNotContain("Bridge.showAchievements", o);
      // Off Android the client is unsupported: no connect at start.
      s.env["UNITY_PLATFORM"] = "IPhonePlayer";
      // The platform set above applies to this next play of the same session. Six seconds let its
      // start run with no tap, where a connect would otherwise come.
      Assert.DoesNotContain("Bridge.connect(", s.play("wait 6s"));
    }

    [Fact]
    public void vootTvIconFromTheSecondSessionOpensTheAndroidView() {
      var s = new Session();
      // In the first session there is no Voot TV icon and no voot_tv event at all.
      var first = s.playFromStart("show");
      Assert.DoesNotContain("vootTv", Session.shows(first)[0]);
      Assert.DoesNotContain("voot_tv", first);
      // The same session played again shows the icon and reports it visible. Its tap reports Tap
      // and starts the Android view through the Java bridge.
      var second = s.play("wait 6s", "show", "click vootTv");
      Assert.Contains("vootTv [button] \"Voot TV\"", Session.shows(second)[0]);
      Assert.Contains("voot_tv(action=IconVisible)", second);
      Assert.Contains("voot_tv(action=Tap)", second);
      Assert.Contains("com.beltelor.chhotabheem.VootView.start(null, IVootListener", second);
      // On iPhone the icon still shows and is reported, but a tap reports nothing.
      s.env["UNITY_PLATFORM"] = "IPhonePlayer";
      var third = s.play("wait 6s", "click vootTv");
      Assert.Contains("voot_tv(action=IconVisible)", third);
      Assert.DoesNotContain("voot_tv(action=Tap)", third);
    }

    [Fact]
    public void parentalGateAsksForNumbersBeforeAnIPhonePurchase() {
      var s = new Session();
      // The platform is set before the first play, so the whole session runs as an iPhone build.
      s.env["UNITY_PLATFORM"] = "IPhonePlayer";
      var o = s.playFromStart("click ShopButton(Clone)", "click pack1", "show", "click cancel", "show",
        "click pack1", "key Escape", "show");
      var shown = Session.shows(o);
      // The gate's part of the first dump begins at its name. The four labels are its number
      // buttons, and the question names three numbers as lowercase words.
      var gate = shown[0].Substring(shown[0].IndexOf("parentalGate"));
      Assert.Equal(4, Session.count(gate, "label \""));
      Assert.Matches("question \"Ask a grown-up to tap [a-z]+, [a-z]+, [a-z]+\"", gate);
      // Cancel reports a failed purchase at the starting 0 levels and 500 coins, and no purchase
      // reaches the store.
      Assert.Contains("buy_failed(levels_completed=0, coins=500)", o);
      Assert.DoesNotContain("tlpiab_purchase", o);
      Assert.DoesNotContain("parentalGate", shown[1]);
      // Escape ends the gate as its cancel does, and the shop stays.
      Assert.Equal(2, Session.count(o, "buy_failed(levels_completed=0, coins=500) ["));
      Assert.DoesNotContain("parentalGate", shown[2]);
      // After Escape the gate is gone, while the shop's coin tab is still on screen.
      Assert.Contains("coinsTab", shown[2]);
    }
  }

  /// <summary>
  /// Counts Awake calls over every instance. The count is static, so a test reads it before and
  /// after and compares the difference, not an absolute number.
  /// </summary>
  public class DirtMade : MonoBehaviour {
    public static int made;
    public void Awake() => made++;
  }

  // Game classes run in-process on the engine stand-in.
  [Collection("engine")]
  public class ExtrasInProcessTests {
    // An inactive object: its components get Awake/OnEnable when it is turned on.
    static GameObject off(string name = "o") {
      var go = new GameObject(name);
      go.SetActive(false);
      return go;
    }

    /// <summary>
    /// Makes a named child of parent and adds T to it. Under an inactive parent the component gets
    /// no Awake until the parent is turned on.
    /// </summary>
    static T under<T>(GameObject parent, string name) where T : Component {
      var c = new GameObject(name);
      c.transform.SetParent(parent.transform);
      return c.AddComponent<T>();
    }

    /// <summary>
    /// Looks the type up by full name in the game's assembly and adds it through B.add, for
    /// components the tests cannot name directly.
    /// </summary>
    static Component add(GameObject go, string typeName) => B.add(go, typeof(Level).Assembly.GetType(typeName));

    /// <summary>
    /// Makes n children named c0, c1, and so on under parent, each with only its Transform, and
    /// returns their game objects.
    /// </summary>
    static GameObject[] children(GameObject parent, int n) =>
      Enumerable.Range(0, n).Select(i => under<Transform>(parent, "c" + i).gameObject).ToArray();

    [Fact]
    public void aDeclineSkipsTheAutoConnectAndNothingIsSentBeforeSignIn() {
      var err = Console.Error;
      using var prefs = new Session().usePrefs();
      var log = new StringWriter();
      Console.SetError(log);
      string take() { var t = log.ToString(); log.GetStringBuilder().Clear(); return t; }
      try {
        // The decline is set before GpsAchievements is made, so its start sees it. One frame lets
        // that start run.
        PrefVal.player.boolean("declined_gps").value = true;
        var later = new GpsAchievements();
        Program.frames(1);
        // Declined before: no connect at start, and nothing is sent while not signed in.
        later.submitScore(1, 12.9f); later.submitWorldCompletedAchievement(1); later.submitPuzzleCompletedAchievement(2); later.showLeaderboard(1, false);
        var t = take();
        Assert.DoesNotContain("Bridge.connect(", t);
        foreach (var call in new[] { "submitScore", "unlockAchievement", "showLeaderboard" }) Assert.DoesNotContain(call, t);
        // No sign-in has been tried yet, so the failure future is still open.
        Assert.False(later.onSignInFailed.isCompleted);
        later.showAchievements();
        Program.frames(1);
        Assert.Contains("Bridge.connect(", take());
        Assert.True(later.onSignInFailed.isCompleted);
        Assert.False(PrefVal.player.boolean("declined_gps").value);

      }
      finally {
        Console.SetError(err);
      }
    }

    static readonly string[] words = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };

    [Fact]
    public void parentalGatePassesOnlyTheAskedNumbersInOrder() {
      // With a fixed seed, the asked numbers and the button labels are the same on every run.
      UnityEngine.Random.InitState(11);
      var go = off("gate");
      var gate = go.AddComponent<ParentalGate>();
      var question = under<Text>(go, "question");
      // Four buttons are made, each given its own Text, which is set into its label field.
      var buttons = Enumerable.Range(0, 4).Select(i => {
        var b = under<ParentalButton>(go, "n" + i);
        return b.set("label", b.gameObject.AddComponent<Text>());
      }).ToArray();
      var cancel = under<UIClickForwarder>(go, "cancel");
      gate.set("question", question).set("buttons", buttons).set("cancel", cancel);
      // button(n) finds the button labelled with the digit n. asked() takes the number words after
      // the last "tap " and turns each back into its digit by its place in words: "tap two, five,
      // one" gives 2, 5, 1.
      GameObject button(int n) => buttons.First(b => b.GetComponent<Text>().text == n.ToString()).gameObject;
      int[] asked() => question.text.Substring(question.text.LastIndexOf("tap ") + 4).Split(", ").Select(w => Array.IndexOf(words, w)).ToArray();

      // ask turns the gate on and returns a future of the answer, which stays open until the
      // answer is given.
      var passed = gate.ask();
      Assert.True(go.activeSelf);
      var code = asked();
      Assert.Equal(3, code.Distinct().Count());
      Assert.Equal(4, buttons.Select(b => b.GetComponent<Text>().text).Distinct().Count());
      // The first two right taps leave the future open. Only the third completes it with true and
      // hides the gate.
      foreach (var n in code.Take(2)) EngineHost.click(button(n));
      Assert.False(passed.isCompleted);
      EngineHost.click(button(code[2]));
      Assert.True(passed.value.get);
      Assert.False(go.activeSelf);

      // A tap out of order fails at once; so does cancel.
      var wrong = gate.ask();
      // Tapping the second asked number first ends the try at once, with false.
      EngineHost.click(button(asked()[1]));
      Assert.False(wrong.value.get);
      Assert.False(go.activeSelf);
      var cancelled = gate.ask();
      EngineHost.click(cancel.gameObject);
      Assert.False(cancelled.value.get);
    }

    [Fact]
    public void randomComponentsKeepToTheirRanges() {
      // Thirty rounds run under a fixed seed. Each RandomSize gives a uniform scale between 2 and
      // 4, and each RandomSelectObject leaves exactly one of its three children on.
      UnityEngine.Random.InitState(7);
      var picked = new HashSet<int>();
      for (var i = 0; i < 30; i++) {
        var go = off();
        var rs = go.AddComponent<RandomSize>();
        rs.StartSize = 2; rs.EndSize = 4;
        go.SetActive(true);
        var s = go.transform.localScale;
        Assert.InRange(s.x, 2f, 4f);
        Assert.True(s.x == s.y && s.y == s.z);

        var sel = off();
        var objs = children(sel, 3);
        sel.AddComponent<RandomSelectObject>().objects = objs;
        sel.SetActive(true);
        Assert.Single(objs, o => o.activeSelf);
        picked.Add(Array.FindIndex(objs, o => o.activeSelf));
      }
      // Over the 30 rounds, each of the three children is picked at least once.
      Assert.Equal(3, picked.Count);
      var three = children(off(), 3);
      var rso = three[0].transform.parent.gameObject.AddComponent<RandomSelectObject>();
      rso.objects = three;
      // Index 5 is past the three objects, so none of them is left on.
      rso.EnableOnlyOne(5);
      Assert.All(three, o => Assert.False(o.activeSelf));

      // When the object is enabled, probability 0 turns it off and probability 1 keeps it on.
      foreach (var (p, kept) in new[] { (0f, false), (1f, true) }) {
        var t = off();
        t.AddComponent<RandomToggle>().randomProbability = p;
        t.SetActive(true);
        Assert.Equal(kept, t.activeSelf);
      }

      // Of 40 children, 0 percent leaves none on and 100 leaves all 40 on. 50 percent gives a
      // count in the wide band 8 to 32.
      foreach (var (pct, lo, hi) in new[] { (0f, 0, 0), (100f, 40, 40), (50f, 8, 32) }) {
        var r = off();
        var objs = children(r, 40);
        r.AddComponent<RandomlySetActiveObjects>().set("percentage", pct).set("objects", objs);
        r.SetActive(true);
        Assert.InRange(objs.Count(o => o.activeSelf), lo, hi);
      }

      // SpineRandomAnimation: one of the listed animations; an empty list leaves the current one.
      var sp = off();
      var anim = sp.AddComponent<SkeletonAnimation>();
      var sra = add(sp, "Assets.MiniScripts.SpineRandomAnimation");
      // AnimationName is a private nested type, so the array is built by reflection, with one
      // element per name.
      var nameType = sra.GetType().GetNestedType("AnimationName", BindingFlags.NonPublic);
      sra.set("spineAnimation", anim).set("animationNames", B.array(nameType, new[] { "idle0", "idle1" }.Select(n => B.make(nameType, ("name", n)))));
      sp.SetActive(true);
      Assert.Contains(anim.AnimationName, new[] { "idle0", "idle1" });
      sp.SetActive(false);
      // An empty array of that type is set, so the next enable leaves the animation that was set
      // before it.
      sra.set("animationNames", Array.CreateInstance(nameType, 0));
      anim.AnimationName = "walk";
      sp.SetActive(true);
      Assert.Equal("walk", anim.AnimationName);
    }

    [Fact]
    public void togglesFlipAndRestore() {
      UnityEngine.Random.InitState(3);
      var go = off();
      var ta = go.AddComponent<ToggleAnimation>();
      var sr = go.AddComponent<SpriteRenderer>();
      var ts = go.AddComponent<ToggleSpriteRenderer>();
      go.SetActive(true);
      Assert.Equal(Vector3.zero, go.transform.eulerAngles);
      Assert.False(sr.flipX);
      ta.ToggleX();
      // One ToggleX turns the object 180 degrees about y. A second ToggleX undoes that, and
      // ToggleY then leaves only 180 about z.
      Assert.Equal(180f, go.transform.eulerAngles.y, 2);
      ta.ToggleX();
      ta.ToggleY();
      Assert.True((go.transform.eulerAngles - new Vector3(0, 0, 180)).magnitude < 0.01f);
      // ToggleSpriteRenderer flips the sprite's flags instead of rotating, and each call flips its
      // axis back and forth.
      ts.ToggleX(); ts.ToggleY();
      Assert.True(sr.flipX && sr.flipY);
      ts.ToggleX();
      Assert.False(sr.flipX);

      // Random flips: about half of the enables flip.
      var flips = 0;
      for (var i = 0; i < 40; i++) {
        var f = off();
        var s = f.AddComponent<SpriteRenderer>();
        f.AddComponent<ToggleSpriteRenderer>().randomFlip = ToggleSpriteRenderer.RandomFlip.True;
        f.SetActive(true);
        if (s.flipX) flips++;
      }
      // Over 40 enables with random flip, counts near half pass, while never or always flipping
      // fails.
      Assert.InRange(flips, 8, 32);

      // RandomToggleObject: one toggle of its target within duringTime.
      var holder = off();
      var target = new GameObject("target");
      var rto = holder.AddComponent<RandomToggleObject>();
      rto.duringTime = 0.5f; rto.gameObj = target;
      holder.SetActive(true);
      // 45 frames run past the half second of duringTime. The target, on at first, is now off.
      Program.frames(45);
      Assert.False(target.activeSelf);
      // Sixty frames more and it is still off, because it toggles once and not again.
      Program.frames(60);
      Assert.False(target.activeSelf);

    }

    [Fact]
    public void coloursFollowTheirSources() {
      // Lightening: invisible, then a flash up to full alpha and back down to zero.
      var l = off();
      var ls = l.AddComponent<SpriteRenderer>();
      ls.color = new Color(1, 1, 0, 1);
      var lt = l.AddComponent<Lightening>();
      lt.lighteningStartTime = 100; lt.lighteningEndTime = 50;
      l.SetActive(true);
      // These are the times as set here. One frame after the enable, the sprite's alpha is zero.
      Program.frames(1);
      Assert.Equal(0f, ls.color.a);
      // DoLightening starts the flash, and five frames in the alpha is at one half.
      lt.DoLightening();
      Program.frames(5);
      Assert.Equal(0.5f, ls.color.a, 3);
      var max = 0f;
      // Over the next 40 frames the alpha reaches full and falls again, and 20 more frames bring
      // it to zero or below.
      for (var i = 0; i < 40; i++) { Program.frames(1); max = Mathf.Max(max, ls.color.a); }
      Assert.True(max >= 1);
      Assert.True(ls.color.a < max);
      Program.frames(20);
      Assert.True(ls.color.a <= 0);
      // Only the alpha moves: red, green and blue stay at the sprite's yellow.
      Assert.Equal(new Color(1, 1, 0, ls.color.a), ls.color);

      // SpriteAToOtherSprites: others keep their colour and take the alpha.
      var a = off();
      var src = a.AddComponent<SpriteRenderer>();
      var other = new GameObject("other").AddComponent<SpriteRenderer>();
      other.color = new Color(0, 0, 1, 1);
      a.AddComponent<SpriteAToOtherSprites>().sprites = new[] { other };
      a.SetActive(true);
      // The source's colour changes after the enable. The next frame copies its alpha, 0.25, into
      // other, which stays blue.
      src.color = new Color(1, 0, 0, 0.25f);
      Program.frames(1);
      Assert.Equal(new Color(0, 0, 1, 0.25f), other.color);

      // SpineSpriteColor: only the alpha, or the whole colour.
      foreach (var onlyAlpha in new[] { true, false }) {
        var s = off();
        var skel = s.AddComponent<SkeletonRenderer>();
        skel.skeleton.SetColor(new Color(0, 1, 0, 1));
        var ssc = s.AddComponent<SpineSpriteColor>();
        ssc.set("spriteToGetColorFrom", src).set("onlyAlpha", onlyAlpha);
        s.SetActive(true);
        Program.frames(1);
        // With onlyAlpha, the skeleton keeps its green and takes the 0.25 alpha. Without it, the
        // skeleton takes the source's whole colour.
        Assert.Equal(onlyAlpha ? new Color(0, 1, 0, 0.25f) : src.color, skel.skeleton.GetColor());
      }

      // TweenFerColor: from the material's colour to the target and back over duration each way.
      var tw = off();
      var mr = tw.AddComponent<MeshRenderer>();
      // An uninitialised Material is given its starting colour directly, with no constructor run.
      var mat = (Material) System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Material));
      mat.color = new Color(0, 0, 0, 1);
      mr.material = mat;
      var tf = add(tw, "Assets.MiniScripts.Util.TweenFerColor");
      tf.set("targetColor", Color.white).set("duration", 1f).set("loop", false);
      tw.SetActive(true);
      // With a duration of 1 s, 30 frames take red halfway from 0 to 1, so 30 frames make half a
      // second. 60 frames reach full red, and 65 more bring the colour back to the start, where it
      // stays with loop off.
      Program.frames(30);
      Assert.Equal(0.5f, mr.material.color.r, 1);
      Program.frames(30);
      Assert.Equal(1f, mr.material.color.r, 1);
      Program.frames(65);
      Assert.Equal(new Color(0, 0, 0, 1), mr.material.color);
    }

    [Fact]
    public void pathAndDirtComponents() {
      // MovePathAnimation: along the path at its speed, looping to the first point.
      var m = off();
      var pts = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0) }.Select(p => {
        var g = new GameObject("pt"); g.transform.position = p; return g.transform;
      }).ToArray();
      var mpa = m.AddComponent<MovePathAnimation>();
      mpa.Path = pts; mpa.speed = 6;
      m.SetActive(true);
      // At speed 6 each frame moves 0.1 along x, so five frames reach 0.5 and ten reach the second
      // point at 1.
      Program.frames(5);
      Assert.Equal(0.5f, m.transform.position.x, 3);
      Program.frames(5);
      Assert.Equal(1f, m.transform.position.x, 3);
      // Past the last point it heads back to the first, so one more frame gives 0.9.
      Program.frames(1);
      Assert.Equal(0.9f, m.transform.position.x, 3);

      // ScreenDirt: a mud splash spawns dirt, at most once a second; water without mud none.
      var dirt = EngineHost.prefab(() => { var g = new GameObject("Dirt"); g.AddComponent<DirtMade>(); return g; });
      var car = new GameObject("car").AddComponent<BaseCar>();
      var wheel = new GameObject("wheel");
      wheel.transform.SetParent(car.transform);
      wheel.AddComponent<WaterFloatSimple>();
      var sd = new GameObject("plugin").AddComponent<ScreenDirt>();
      sd.dirtPrefabs = new[] { dirt };
      // Only the car is passed to init. Its wheel carries WaterFloatSimple and receives the
      // trigger messages below.
      sd.init(null, null, car);
      Collider2D water(string tag) {
        var w = new GameObject("water") { layer = (int) SRLayers.Water, tag = tag };
        return w.AddComponent<Collider2D>();
      }
      var before = DirtMade.made;
      // Water without the mud tag spawns nothing. The first mud contact spawns one dirt, and the
      // second, right after it, falls within the one-second limit and spawns none.
      EngineHost.send(wheel, "OnTriggerEnter2D", water("Untagged"));
      Assert.Equal(before, DirtMade.made);
      EngineHost.send(wheel, "OnTriggerEnter2D", water("mud"));
      EngineHost.send(wheel, "OnTriggerEnter2D", water("mud"));
      Assert.Equal(before + 1, DirtMade.made);
      // Seventy frames pass more than a second, so the next mud contact spawns dirt again.
      Program.frames(70);
      EngineHost.send(wheel, "OnTriggerEnter2D", water("mud"));
      Assert.Equal(before + 2, DirtMade.made);
    }
  }
}
