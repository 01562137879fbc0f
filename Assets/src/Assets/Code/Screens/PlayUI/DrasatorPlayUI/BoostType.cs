/*
 * One boost kind, BOOST, in the DrasatorPlayUI namespace.
 */
namespace Assets.Code.Screens.PlayUI.DrasatorPlayUI {
  public enum BoostType {
    BOOST
  }
}
