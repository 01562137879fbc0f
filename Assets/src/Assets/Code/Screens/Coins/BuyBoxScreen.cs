using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELLib.Concurrent;

namespace Assets.Code.Screens.Coins {
  /// <summary>Buying boxes with coins, and the dialogs shown when coins run short.</summary>
  public class BuyBoxScreen : Screen, IHasBuyWithCoinsButton {
    /// <summary>Completes with true when the player wants to get more coins.</summary>
    public static Future<bool> notEnoughCoinsDialog(DialogFactory dialogFactory) =>
      dialogFactory.createQuestion("You don't have enough coins. Do you want to get more?", "Yes", "No");

    public static ModalDialog notEnoughCoinsInfo(DialogFactory dialogFactory) =>
      dialogFactory.createShortInfo("You don't have enough coins!", "Close", ModalDialog.ButtonColor.ORANGE);
  }
}
