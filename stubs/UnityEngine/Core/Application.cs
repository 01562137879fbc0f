// Stand-in for the Unity engine (UnityEngine.Application, RuntimePlatform, NetworkReachability): the
// platform comes from the UNITY_PLATFORM setting (a RuntimePlatform name; Android, the build
// target, by default); never the editor; OpenURL and Quit are logged (Quit also tells the host,
// EngineHost.quitRequested); reachability follows this machine's network. persistentDataPath (and
// the PlayerPrefs file) is the folder the UNITY_PREFS_DIR setting names, by default
// ~/.unity-standin.
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine {
  public enum RuntimePlatform {
    OSXPlayer = 1,
    WindowsPlayer = 2,
    IPhonePlayer = 8,
    Android = 11,
    LinuxPlayer = 13
  }

  public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

  public static class Application {
    internal static bool quitCalled;

    public static RuntimePlatform platform =>
      Enum.TryParse<RuntimePlatform>(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out var p)
        ? p : RuntimePlatform.Android;

    // Made when first asked for, as the engine's is always there.
    public static string persistentDataPath {
      get {
        var dir = Environment.GetEnvironmentVariable("UNITY_PREFS_DIR");
        if (string.IsNullOrEmpty(dir))
          dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin");
        Directory.CreateDirectory(dir);
        return dir;
      }
    }

    public static bool isEditor => false;
    public static bool isPlaying => true;

    public static int targetFrameRate = -1;

    public static NetworkReachability internetReachability =>
      NetworkInterface.GetIsNetworkAvailable()
        ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

    public static void OpenURL(string url) => Debug.Log($"Application.OpenURL: {url}");

    public static void Quit() {
      Debug.Log("Application.Quit");
      quitCalled = true;
    }
  }
}
