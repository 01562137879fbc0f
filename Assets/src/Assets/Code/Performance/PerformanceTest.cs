/*
 * Measures real time from each FixedUpdate to the following WaitForFixedUpdate resume, keeps the
 * largest value since the last GUI pass, and draws it as a vertical bar. The object survives scene
 * loads and its coroutine never ends.
 */
using UnityEngine;
using System.Collections;

namespace Assets.Code.Performance {
  class PerformanceTest : MonoBehaviour {
    bool startedRecording = false;
    bool physicsStarted;
    int physicsStep;
    float physicsStart;

    internal void Start() {
      DontDestroyOnLoad(gameObject);
      StartCoroutine(test());
    }

    IEnumerator test() {
      while (true) {
        yield return new WaitForFixedUpdate();
        endPhysics();
      }
    }

    internal void FixedUpdate() {
      beginPhysics();
    }

    void log(string text) { Debug.Log($"{physicsStep} {text}"); }

    void beginPhysics() {
      physicsStep += 1;
      // Records the time since the previous start before the timer restarts.
      if (physicsStarted) { endPhysics(); }
      physicsStarted = true;
      physicsStart = Time.realtimeSinceStartup;
    }

    float lastDiff;
    void endPhysics() {
      if (physicsStarted) {
        var diff = Time.realtimeSinceStartup - physicsStart;
        if (!startedRecording) {
          startedRecording = true;
          lastDiff = diff;
        }
        else { lastDiff = Mathf.Max(lastDiff, diff); }
      }
    }

    public void OnGUI() {
      // After this reset, the next endPhysics overwrites lastDiff instead of taking a maximum.
      // Until beginPhysics runs again, endPhysics records nothing.
      startedRecording = false;
      physicsStarted = false;
      // Converts seconds to pixels at 100 per millisecond: 1.5 ms gives 150, which is fully opaque
      // and halfway from green to red.
      var baseValue = lastDiff * 1000 * 100;
      var color = Color.Lerp(Color.green, Color.red, Mathf.InverseLerp(100, 200, baseValue));
      color.a = Mathf.InverseLerp(50, 150, baseValue);
      GUIDrawRect(new Rect(10, 10, 10, baseValue), color);
    }

    static GUIStyle _staticRectStyle;
    public static void GUIDrawRect(Rect position, Color color) {
      if (_staticRectStyle == null) {
        _staticRectStyle = new GUIStyle();
        _staticRectStyle.normal.background = Texture2D.whiteTexture;
      }
      GUI.color = color;
      GUI.Box(position, GUIContent.none, _staticRectStyle);
      GUI.color = Color.white;
    }
  }
}
