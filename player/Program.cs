// The start program: the host's part of the engine. It registers the scene builders, loads the
// Loader scene, runs frames at a fixed step and plays typed lines from standard input (README).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player {
  public static class Program {
    public const float FRAME = 1f / 60;

    // While the Loader scene is loaded, each frame waits out the rest of its 1/60 s, as on a
    // device, so the loading timeouts (counted in game time) leave servers time to answer; after
    // that frames run at full speed.
    public static void frames(int n) {
      for (var i = 0; i < n && !EngineHost.quitRequested; i++) {
        var frameTime = Stopwatch.StartNew();
        EngineHost.step(FRAME);
        var rest = TimeSpan.FromSeconds(FRAME) - frameTime.Elapsed;
        if (SceneManager.GetSceneByName(Scenes.LOADER).isLoaded && rest > TimeSpan.Zero) Thread.Sleep(rest);
      }
    }

    public static void wait(float seconds) => frames(Mathf.CeilToInt(seconds / FRAME));

    // The Loader scene loaded and its first second run.
    public static void start() {
      Scenes.registerAll();
      SceneManager.LoadScene(Scenes.LOADER);
      frames(60);
    }

    public static int Main(string[] args) {
      // The engine's log (and with it analytics, URLs and stand-in calls) goes with the output.
      Console.SetError(Console.Out);
      start();
      string line;
      while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null) {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) continue;
        Console.WriteLine("> " + line);
        try {
          if (!run(line)) break;
        }
        catch (Exception e) {
          Console.WriteLine("! " + e.Message);
        }
      }
      EngineHost.applicationQuit();
      return 0;
    }

    static float num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // One input line; false ends the program.
    public static bool run(string line) {
      var w = line.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
      var arg = line.Substring(w[0].Length).Trim();
      switch (w[0]) {
        case "quit": return false;
        case "show": show(); return true;
        case "wait":
          if (w[1].EndsWith("s")) wait(num(w[1].TrimEnd('s')));
          else frames(int.Parse(w[1]));
          return true;
        case "key": {
          var k = key(w[1]);
          EngineHost.keyDown(k);
          frames(1);
          EngineHost.keyUp(k);
          break;
        }
        case "keydown": EngineHost.keyDown(key(w[1])); break;
        case "keyup": EngineHost.keyUp(key(w[1])); break;
        case "click": EngineHost.click(find(arg)); break;
        case "press": {
          var go = find(arg);
          EngineHost.pointerDown(go, go.transform.position);
          break;
        }
        case "release": {
          var go = find(arg);
          EngineHost.pointerUp(go, go.transform.position);
          EngineHost.pointerClick(go, go.transform.position);
          break;
        }
        case "drag": {
          // drag PATH DX DY: from where the object is, by (DX, DY), in 10 moves.
          var go = find(string.Join(" ", w.Skip(1).Take(w.Length - 3)));
          Vector2 from = go.transform.position, by = new Vector2(num(w[w.Length - 2]), num(w[w.Length - 1]));
          EngineHost.beginDrag(go, from);
          for (var i = 1; i <= 10; i++) {
            EngineHost.drag(go, from + by * (i / 10f));
            frames(1);
          }
          EngineHost.endDrag(go, from + by);
          break;
        }
        case "type": {
          // type PATH TEXT: types into the input field.
          var i = line.IndexOf(' ', line.IndexOf(w[1], w[0].Length));
          find(w[1]).GetComponentInChildren<InputField>().text = i < 0 ? "" : line.Substring(i + 1);
          break;
        }
        case "console":
          // The debug console (opened by a gesture on a device): lists its entries, or runs one.
          var entries = DConsole.instance.show();
          if (arg == "") foreach (var e in entries) Console.WriteLine("  " + e);
          else Console.WriteLine(DConsole.instance.run(arg).getOrElse("! no console entry " + arg));
          break;
        case "move": {
          // move PATH X Y [ANGLE]: puts the object there (and turns it), as physics would.
          var go = find(w[1]);
          go.transform.position = new Vector3(num(w[2]), num(w[3]), go.transform.position.z);
          if (w.Length > 4) go.transform.eulerAngles = new Vector3(0, 0, num(w[4]));
          break;
        }
        case "send": {
          // send PATH MESSAGE [OTHER]: a trigger or collision message; the argument is OTHER's
          // first Collider2D (or OTHER itself when it has none).
          var go = find(w[1]);
          object other = null;
          if (w.Length > 3) {
            var o = find(w[3]);
            other = o.GetComponent<Collider2D>() ?? (object) o;
          }
          EngineHost.send(go, w[2], other);
          break;
        }
        default:
          Console.WriteLine("! unknown command: " + w[0]);
          return true;
      }
      frames(1);
      return true;
    }

    static KeyCode key(string name) => (KeyCode) Enum.Parse(typeof(KeyCode), name, true);

    // Its name, with "#n" when it is the n-th (from 2) of its siblings (or roots) of that name.
    static string seg(GameObject go) {
      var sibs = go.transform.parent == null ? EngineHost.roots : go.transform.parent.Cast<Transform>().Select(t => t.gameObject).ToArray();
      var n = sibs.TakeWhile(g => g != go).Count(g => g.name == go.name);
      return n == 0 ? go.name : go.name + "#" + (n + 1);
    }

    public static string path(GameObject go) =>
      go.transform.parent == null ? seg(go) : path(go.transform.parent.gameObject) + "/" + seg(go);

    static IEnumerable<GameObject> tree(GameObject go) =>
      new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(t => tree(t.gameObject)));

    static bool handles(GameObject g) => g.GetComponent<IEventSystemHandler>() != null;

    // The active object with that path from its root, else the first whose path ends with it (one
    // that takes pointer events first).
    public static GameObject find(string p) {
      var all = EngineHost.roots.SelectMany(tree).Where(g => g.activeInHierarchy).Select(g => (g, path: path(g))).ToList();
      var ends = all.Where(o => o.path.EndsWith("/" + p)).Select(o => o.g).ToList();
      return all.FirstOrDefault(o => o.path == p).g ?? ends.FirstOrDefault(handles) ?? ends.FirstOrDefault()
        ?? throw new ArgumentException("no active object at " + p);
    }

    // The active UI objects (on a canvas) of every scene, as an indented tree:
    // texts with their text, buttons, sliders with their value, screens marked.
    public static void show() {
      foreach (var root in EngineHost.roots.Where(r => r.activeSelf)) showTree(root, 0, false);
    }

    static void showTree(GameObject go, int depth, bool ui) {
      if (!go.activeSelf) return;
      var top = !ui;
      ui |= go.transform is RectTransform || go.GetComponent<Canvas>() != null;
      if (ui) {
        // A canvas inside the world (a level's text bubble) is shown with its whole path.
        var s = new string(' ', depth * 2) + (top ? path(go) : seg(go));
        var cs = go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go).ToList();
        if (cs.Any(c => c is Assets.Code.Screens.Screen)) s += " [screen]";
        if (cs.Any(c => c is IPointerClickHandler || c is IPointerDownHandler || c is IBeginDragHandler)) s += " [button]";
        foreach (var t in cs.OfType<Text>().Where(t => t.enabled && t.text != "")) s += $" \"{t.text.Replace("\n", "\\n")}\"";
        foreach (var sl in cs.OfType<Slider>()) s += $" ={sl.value:0.00}";
        Console.WriteLine(s);
      }
      foreach (Transform c in go.transform) showTree(c.gameObject, ui ? depth + 1 : depth, ui);
    }
  }
}
