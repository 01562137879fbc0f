// Stand-in for the Google Play games sign-in service as the game reaches it through its bridge
// (com.beltelor.u3d_gps_bridge.Client): the service is not rebuilt, so sign-in always fails and
// achievements and leaderboards only log their Java calls.
using System;
using UnityEngine;

namespace com.beltelor.u3d_gps_bridge {
  /// <summary>
  /// Google Play games client over the Java bridge. The bridge never answers here, so connect
  /// reports a failed sign-in itself and the client stays disconnected.
  /// </summary>
  public class Client {
    public class Callbacks : AndroidJavaProxy {
      public event Action OnConnected, OnSignInFailed, OnSignIn;

      public Callbacks() : base("com.beltelor.u3d_gps_bridge.Callbacks") { }

      internal void signInFailed() => OnSignInFailed?.Invoke();
    }

    readonly AndroidJavaClass bridge = new AndroidJavaClass("com.beltelor.u3d_gps_bridge.Bridge");
    public readonly Callbacks callbacks = new Callbacks();

    public bool supported => Application.platform == RuntimePlatform.Android;
    public bool connected { get; private set; }

    public void connect() {
      bridge.CallStatic("connect", callbacks);
      connected = false;
      callbacks.signInFailed();
    }

    public void disconnect() {
      bridge.CallStatic("disconnect");
      connected = false;
    }

    public void submitScore(string leaderboardId, int score) => bridge.CallStatic("submitScore", leaderboardId, score);
    public void unlockAchievement(string achievementId) => bridge.CallStatic("unlockAchievement", achievementId);
    public void showLeaderboard(string leaderboardId) => bridge.CallStatic("showLeaderboard", leaderboardId);
    public void showAchievements() => bridge.CallStatic("showAchievements");
  }
}
