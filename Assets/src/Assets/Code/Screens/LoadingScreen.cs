namespace Assets.Code.Screens {
  /// <summary>The first active screen, shown while the game starts; never returned to.</summary>
  public class LoadingScreen : Screen {
    public override bool recordInHistory => false;
  }
}
