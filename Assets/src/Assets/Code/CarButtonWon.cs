/*
 * A car button set up from a skin model by passing its prefab to setCar.
 */
using Assets.Code.Models;
using UnityEngine.UI;

namespace Assets.Code {
  public class CarButtonWon : CarButton {
    public Image unlockLotteryChest;

    public void setModel(CarsSkinModel model) {
      setCar(model.prefab);
    }
  }
}
