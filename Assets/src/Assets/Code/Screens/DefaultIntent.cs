/*
 * Screen-change intent with no data; its private constructor makes instance the only object.
 */
namespace Assets.Code.Screens {
  public class DefaultIntent : IScreenChangeIntent {
    DefaultIntent() { }
    public override string ToString() => "DefaultIntent";
    public static readonly DefaultIntent instance = new DefaultIntent();
  }
}
