// Stand-in for the Unity engine's host side (no engine counterpart): the one entry the start
// program (player/) and tests use to run the stand-in: register scene builders, build prefabs,
// register Resources assets, step frames, feed keys and pointer events, and send trigger and
// collision messages.
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public static class EngineHost {
    // The builder makes the scene's objects when SceneManager loads that name.
    public static void registerScene(string name, Action build) => SceneManager.register(name, build);

    // A prefab: objects in no scene, which get no messages and are only there to be instantiated.
    public static GameObject prefab(Func<GameObject> build) {
      GameObject root = null;
      SceneManager.build(null, () => root = build());
      return root;
    }

    // What Resources.Load gives for that path.
    public static void resource(string path, Object asset) => Resources.assets[path] = asset;

    // Runs one frame of that many (unscaled) seconds.
    public static void step(float deltaSeconds) => EngineLoop.step(deltaSeconds);

    public static void keyDown(KeyCode key) => Input.keyDown(key);
    public static void keyUp(KeyCode key) => Input.keyUp(key);

    // The root objects of every loaded scene (DontDestroyOnLoad too), in creation order.
    public static GameObject[] roots =>
      GameObject.all.Where(go => go.transform.parent == null && go.inLoadedScene).ToArray();

    // Set once the game called Application.Quit.
    public static bool quitRequested => Application.quitCalled;

    // The application closes (the game quit, or the player left it): OnApplicationQuit to every
    // active and enabled MonoBehaviour, as the engine sends it before quitting.
    public static void applicationQuit() {
      foreach (var b in EngineLoop.behaviours.ToList())
        if (b.enabledNow && !b.destroyed) EngineLoop.send(b, "OnApplicationQuit");
    }

    // Calls the message (OnTriggerEnter2D, OnCollisionEnter2D, ...) with the argument on every
    // MonoBehaviour of the target, enabled or not, when the target is active, as the engine does.
    public static void send(GameObject target, string message, object argument) {
      if (!target.activeInHierarchy) return;
      foreach (var b in target.components.OfType<MonoBehaviour>().ToList()) EngineLoop.send(b, message, argument);
    }

    static PointerEventData pointer(Vector2 position) => new PointerEventData { position = position };

    public static void pointerDown(GameObject target, Vector2 position) {
      Input.mouseDown();
      var data = pointer(position);
      execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
    }

    public static void pointerUp(GameObject target, Vector2 position) {
      var data = pointer(position);
      execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
    }

    public static void pointerClick(GameObject target, Vector2 position) {
      var data = pointer(position);
      execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
    }

    // A tap on the target where it is: down, up, then click, as the engine sends them.
    public static void click(GameObject target) {
      Vector2 at = target.transform.position;
      pointerDown(target, at);
      pointerUp(target, at);
      pointerClick(target, at);
    }

    public static void beginDrag(GameObject target, Vector2 position) {
      var data = pointer(position);
      execute<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
    }

    public static void drag(GameObject target, Vector2 position) {
      var data = pointer(position);
      execute<IDragHandler>(target, h => h.OnDrag(data));
    }

    public static void endDrag(GameObject target, Vector2 position) {
      var data = pointer(position);
      execute<IEndDragHandler>(target, h => h.OnEndDrag(data));
    }

    // As the engine's input module: the nearest object from the target up its parents that has an
    // active and enabled handler gets the event, on each such handler. Nothing happens to an
    // inactive target. An exception in a handler is logged.
    static void execute<T>(GameObject target, Action<T> call) {
      if (!target.activeInHierarchy) return;
      for (var t = target.transform; t != null; t = t.parent) {
        var handlers = t.gameObject.components.OfType<T>()
          .Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
        if (handlers.Count == 0) continue;
        foreach (var h in handlers) {
          try {
            call(h);
          }
          catch (Exception e) {
            Debug.LogException(e);
          }
        }
        return;
      }
    }
  }
}
