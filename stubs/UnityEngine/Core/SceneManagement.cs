// Stand-in for the Unity engine (UnityEngine.SceneManagement: SceneManager, Scene, LoadSceneMode;
// UnityEngine.AsyncOperation): a scene is what the builder the host registered for its name
// (EngineHost.registerScene) makes; loading runs the builder, then Awake/OnEnable for the new
// objects; unloading destroys the scene's root objects. An async load or unload reaches progress
// 0.9 on the next frame and is done on the frame after.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class AsyncOperation : YieldInstruction {
    internal readonly Action run;

    internal AsyncOperation(Action run) { this.run = run; }

    public float progress { get; internal set; }
    public bool isDone { get; internal set; }
  }
}

namespace UnityEngine.SceneManagement {
  public enum LoadSceneMode { Single, Additive }

  sealed class SceneData {
    internal readonly string name;
    internal bool isLoaded = true;

    internal SceneData(string name) { this.name = name; }

    internal List<GameObject> roots =>
      GameObject.all.Where(go => go.transform.parent == null && go.sceneData == this).ToList();
  }

  public struct Scene {
    internal SceneData data;

    public bool isLoaded => data?.isLoaded == true;
  }

  public static class SceneManager {
    static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
    // An untitled scene is loaded and active at start, as in the engine's empty player.
    static SceneData active = new SceneData("");
    static readonly List<SceneData> loaded = new List<SceneData> { active };
    internal static readonly SceneData dontDestroyOnLoad = new SceneData("DontDestroyOnLoad");
    // The scene being built (null for a prefab); new root objects go there, else to the active one.
    static readonly Stack<SceneData> building = new Stack<SceneData>();
    static readonly List<AsyncOperation> operations = new List<AsyncOperation>();

    internal static SceneData sceneForNew => building.Count > 0 ? building.Peek() : active;

    internal static void register(string name, Action build) => builders[name] = build;

    // Builds under target (a scene, or null for a prefab) with no messages until it is whole. The
    // builder stands for data saved from the editor, which has been through OnValidate: so the new
    // behaviours get OnValidate, then Awake/OnEnable go to what became active (the builder's
    // objects outside the target too).
    internal static void build(SceneData target, Action builder) {
      var before = new HashSet<MonoBehaviour>(EngineLoop.behaviours);
      building.Push(target);
      EngineLoop.building++;
      try {
        builder();
      }
      finally {
        EngineLoop.building--;
        building.Pop();
      }
      if (EngineLoop.building > 0) return;
      foreach (var b in EngineLoop.behaviours.Where(b => !before.Contains(b)).ToList())
        EngineLoop.send(b, "OnValidate");
      foreach (var go in GameObject.all.ToList())
        if (go.transform.parent == null) EngineLoop.syncTree(go);
    }

    public static void LoadScene(string sceneName) => load(sceneName, LoadSceneMode.Single);

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) =>
      queue(() => load(sceneName, mode));

    public static AsyncOperation UnloadSceneAsync(Scene scene) => queue(() => unload(scene.data));

    public static Scene GetSceneByName(string name) =>
      new Scene { data = loaded.FirstOrDefault(s => s.name == name) };

    static AsyncOperation queue(Action run) {
      var op = new AsyncOperation(run);
      operations.Add(op);
      return op;
    }

    // Once a frame, before Start: moves every pending operation on.
    internal static void runOperations() {
      foreach (var op in operations.ToList()) {
        if (op.progress < 0.9f) {
          op.progress = 0.9f;
          continue;
        }
        op.run();
        op.progress = 1;
        op.isDone = true;
        operations.Remove(op);
      }
    }

    static void load(string name, LoadSceneMode mode) {
      if (!builders.TryGetValue(name, out var builder)) {
        Debug.LogError($"Scene '{name}' couldn't be loaded because no builder was registered for it.");
        return;
      }
      if (mode == LoadSceneMode.Single)
        foreach (var s in loaded.ToList()) unload(s);
      var scene = new SceneData(name);
      loaded.Add(scene);
      if (mode == LoadSceneMode.Single) active = scene;
      build(scene, builder);
    }

    static void unload(SceneData scene) {
      if (scene == null || !scene.isLoaded) return;
      foreach (var root in scene.roots) EngineLoop.destroyNow(root);
      scene.isLoaded = false;
      loaded.Remove(scene);
      if (active == scene) active = loaded.FirstOrDefault();
    }
  }
}
