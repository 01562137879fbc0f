/*
 * Screen-change intent that carries the world to buy; ToString embeds that world's own text.
 */
using Assets.Code.Models;

namespace Assets.Code.Screens {
  public class BuyWorldIntent : IScreenChangeIntent {
    public readonly WorldModel world;

    public BuyWorldIntent(WorldModel world) {
      this.world = world;
    }

    public override string ToString() => $"{nameof(BuyWorldIntent)}[{world}]";
  }
}
