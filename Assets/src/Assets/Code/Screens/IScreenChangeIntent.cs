namespace Assets.Code.Screens {
  /// <summary>What a screen is opened for; screens read it in enable.</summary>
  public interface IScreenChangeIntent { }
}
