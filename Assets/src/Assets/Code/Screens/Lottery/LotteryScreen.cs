namespace Assets.Code.Screens.Lottery {
  /// <summary>The lottery screen; it shows the coins view and no back button.</summary>
  public class LotteryScreen : Screen { }
}
