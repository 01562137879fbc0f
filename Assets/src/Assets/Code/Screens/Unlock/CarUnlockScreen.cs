namespace Assets.Code.Screens.Unlock {
  /// <summary>Shows that a car was unlocked; back leaves it.</summary>
  public class CarUnlockScreen : Screen {
    public override bool recordInHistory => false;
  }
}
