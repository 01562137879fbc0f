/*
 * Lazily creates two process-wide values on first read: the device's Android ID, read once through
 * the Android content resolver and then cached, and a subject that a scene-surviving listener
 * object pushes into when the app is paused or quits.
 */
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  public static class DrasatorAnalytics {
    static string _androidID;

    /// <summary>Settings.Secure.ANDROID_ID on Android, empty elsewhere or when nothing answers.</summary>
    public static string androidID {
      get {
        if (_androidID == null) {
          // Set to empty before any lookup, so non-Android platforms and a null answer both cache
          // empty and never look again.
          _androidID = "";
          if (Application.platform == RuntimePlatform.Android) {
            var resolver = AndroidActivity.current.java?.Call<AndroidJavaObject>("getContentResolver");
            _androidID = Droid.jc("android.provider.Settings$Secure")
              .CallStatic<string>("getString", resolver, "android_id") ?? "";
          }
        }
        return _androidID;
      }
    }

    static Subject<Unit> _onAppAbandoned;

    /// <summary>Fires when the app goes to the background or quits.</summary>
    public static IObservable<Unit> onAppAbandoned {
      get {
        // The listener is created on the first read of onAppAbandoned, so nothing is pushed before
        // someone asks for the stream.
        if (_onAppAbandoned == null) {
          _onAppAbandoned = new Subject<Unit>();
          var go = new GameObject(nameof(DrasatorAnalytics));
          Object.DontDestroyOnLoad(go);
          go.AddComponent<AbandonListener>();
        }
        return _onAppAbandoned;
      }
    }

    class AbandonListener : MonoBehaviour {
      void OnApplicationPause(bool paused) {
        // Only the pause is pushed; resuming passes false and is ignored.
        if (paused) _onAppAbandoned.push(F.unit);
      }

      void OnApplicationQuit() => _onAppAbandoned.push(F.unit);
    }
  }
}
