/*
 * Wraps a games services client to submit per-world scores and achievements and to show
 * leaderboards and achievements. Three futures are completed on Android by the client's connected,
 * sign-in-failed and sign-in callbacks, each on the main thread. A saved player preference records
 * a decline: construction connects automatically only when the client is supported and no decline
 * is stored. The show methods count as user actions, so they clear the flag and connect. Client
 * calls go through wrap, which turns the "Not signed in" Java exception into a stored decline and
 * a disconnect, and for user actions reconnects and retries once.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.u3d_gps_bridge;
using JetBrains.Annotations;
using UnityEngine;
using static com.beltelor.LORVARELLib.Logger.Log;

///
/// Goolge/IOS games services client wrapper.
/// 
/// Handles:
///   * Player declining to connect to google play games services more than once.
///
public class GpsAchievements {
  private readonly PrefVal<bool> playerDeclinedGps =
    PrefVal.player.boolean("declined_gps", false);

  private readonly Client client = new Client();

  public readonly Future<Unit> onConnected;
  public readonly Future<Unit> onSignInFailed;
  public readonly Future<Unit> onSignIn;

  /// <summary>
  /// Each lookup uses world number minus one, so world 1 maps to index 0; every array here holds
  /// five ids.
  /// </summary>
  private readonly string[] endlessLeaderboardIds = {
    "LEADERBOARD_ID_WORLD_1",
    "LEADERBOARD_ID_WORLD_2",
    "LEADERBOARD_ID_WORLD_3",
    "LEADERBOARD_ID_WORLD_4",
    "LEADERBOARD_ID_WORLD_5"
  };

  private readonly string[] worldCompleteAchievementIds = {
    "ACHIEVEMENT_ID_WORLD_COMPLETE_1",
    "ACHIEVEMENT_ID_WORLD_COMPLETE_2",
    "ACHIEVEMENT_ID_WORLD_COMPLETE_3",
    "ACHIEVEMENT_ID_WORLD_COMPLETE_4",
    "ACHIEVEMENT_ID_WORLD_COMPLETE_5"
  };

  private readonly string[] puzzleCompletedAchievementIds = {
    "ACHIEVEMENT_ID_PUZZLE_COMPLETE_1",
    "ACHIEVEMENT_ID_PUZZLE_COMPLETE_2",
    "ACHIEVEMENT_ID_PUZZLE_COMPLETE_3",
    "ACHIEVEMENT_ID_PUZZLE_COMPLETE_4",
    "ACHIEVEMENT_ID_PUZZLE_COMPLETE_5"
  };

  public GpsAchievements() {
    // Handlers are attached only on Android; on other platforms nothing in this class completes
    // these futures.
    onConnected = Future.a<Unit>(p => {
      if (Application.platform == RuntimePlatform.Android) client.callbacks.OnConnected += () =>
        ASync.OnMainThread(() => {
          p.tryComplete(F.unit);
          if (d.isDebug()) d.debug($"{nameof(GpsAchievements)} Gps connected");
        });
    });

    onSignInFailed = Future.a<Unit>(p => {
      if (Application.platform == RuntimePlatform.Android) client.callbacks.OnSignInFailed += () =>
        ASync.OnMainThread(() => {
          p.tryComplete(F.unit);
          if (d.isDebug()) d.debug($"{nameof(GpsAchievements)} Gps sign in failed");
        });
    });

    onSignIn = Future.a<Unit>(p => {
      if (Application.platform == RuntimePlatform.Android) client.callbacks.OnSignIn += () =>
        ASync.OnMainThread(() => {
          p.tryComplete(F.unit);
          if (d.isDebug()) d.debug($"{nameof(GpsAchievements)} Gps Sign-In");
        });
    });

    // With an unsupported client the futures still exist, but no connection is attempted.
    if (!client.supported) return;

    if (!playerDeclinedGps.value) userActionConnect();
  }

  /// <summary>
  /// Runs act. On the sign-in exception it marks the player as declined, so later constructions
  /// skip the automatic connect. With repeat it reconnects and runs act a second time outside the
  /// catch, so a further exception propagates. Any other Java exception is rethrown.
  /// </summary>
  private void wrap(System.Action act, bool repeat = false) {
    try {
      act();
    }
    catch (AndroidJavaException e) {
      // If exception due player declining sign in while signing in, log
      // the event and stop auto sign in from here on.
      if (e.Message.Contains("Not signed in when calling API")) {
        playerDeclinedGps.value = true;
        client.disconnect();
        // If used signed in, re-connect, because act is very important.
        if (repeat) {
          client.connect();
          act();
        }
      }
      else throw;
    }
  }

  [PublicAPI]
  public void submitScore(uint worldNr, float score) {
    // get yields an option, so a world outside 1 to 5 submits nothing; worldNr 0 becomes index -1.
    // The score is floored, so 12.9 submits 12.
    foreach (var id in endlessLeaderboardIds.get((int )worldNr - 1)) {
      if (client.connected) wrap(() => client.submitScore(id, Mathf.FloorToInt(score)));
    }
  }

  [PublicAPI]
  public void submitWorldCompletedAchievement(uint worldNr) {
    foreach (var id in worldCompleteAchievementIds.get((int ) worldNr - 1)) {
      if (client.connected) wrap(() => client.unlockAchievement(id));
    }
  }

  [PublicAPI]
  public void submitPuzzleCompletedAchievement(uint worldNr) {
    foreach (var id in puzzleCompletedAchievementIds.get((int ) worldNr - 1)) {
      if (client.connected) wrap(() => client.unlockAchievement(id));
    }
  }

  [PublicAPI]
  public void showLeaderboard(uint worldNr, bool isUserAction) {
    // Only a user action clears the stored decline and connects; otherwise the leaderboard opens
    // only if the client is already connected.
    if (isUserAction) userActionConnect();

    foreach (var id in endlessLeaderboardIds.get((int ) worldNr - 1)) {
      if (client.connected) wrap(() => client.showLeaderboard(id), repeat: true);
    }
  }

  [PublicAPI]
  public void showAchievements() {
    userActionConnect();

    if (client.connected) wrap(() => client.showAchievements(), repeat: true);
  }

  /// <summary>
  /// The decline is cleared before connecting, so the next construction connects again even if this
  /// attempt does not succeed.
  /// </summary>
  private void userActionConnect() {
    playerDeclinedGps.value = false;
    if (!client.connected) client.connect();
  }
}
