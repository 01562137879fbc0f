using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code {
  /// <summary>
  /// Each setting is a saved player pref exposed as a reactive ref, so changes persist and notify
  /// subscribers.
  /// </summary>
  internal static class Settings {
    public static readonly IRxRef<bool> soundsEnabled = PrefVal.player.boolean("sounds-enabled", true).toRxRef();
    public static readonly IRxRef<bool> musicEnabled = PrefVal.player.boolean("music-enabled", true).toRxRef();
    public static readonly IRxRef<bool> localNotificationsEnabled = PrefVal.player.boolean("local-notifications-enabled", true).toRxRef();
    public static readonly IRxRef<bool> accelerometerControls =
      PrefVal.player.boolean("accelerometer-controls").toRxRef();

    /// <summary>
    /// This is the user's own choice, defaulting to on. dataCollectionAllowed also requires LORVARELGame
    /// ads and an age of 13 or more when the age is known.
    /// </summary>
    public static readonly IRxRef<bool> userAllowsDataCollection =
      PrefVal.player.boolean("data-collection", true).toRxRef();

    // Always false if are not using LORVARELGame ads
    public static DataCollectionAllowed dataCollectionAllowed(Option<com.beltelor.LORVARELLib.Data.Age> ageOpt) =>
      new DataCollectionAllowed(
        Parts.tlpgame_ads &&
        ageOpt.fold(true, age => (uint) age >= 13u));
  }
}
