namespace com.beltelor.LORVARELGame.LocalNotifications {
  /// <summary>Notifications the game schedules on the device while it is not running.</summary>
  public interface ILocalNotifications {}

  public static class LocalNotifications {
    /// <summary>
    /// The notifications part (Parts.ut_notifications) is off in this build, so the game gets an
    /// instance that schedules nothing.
    /// </summary>
    public static ILocalNotifications createInstance() => new NoLocalNotifications();
  }

  public class NoLocalNotifications : ILocalNotifications {}
}
