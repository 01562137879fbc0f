namespace Assets.Code.Daily {
  /// <summary>State behind the daily rewards screen.</summary>
  public class DailyRewardsModel { }
}
