using System.Collections.Immutable;
using Assets.Code.Daily;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  /// <summary>Game-wide state: coins (a rewarded ad doubles them when one is available) and boosts.</summary>
  public class FKRsStateModel {
    public readonly GameCoinsModel gameCoins;
    public readonly ImmutableArray<ChhotaBoostModel> boosts;
    public readonly DailyRewardsModel dailyRewardsModel = new DailyRewardsModel();

    public FKRsStateModel(IRxVal<bool> adBoostAvailable, ImmutableArray<ChhotaBoostModel> boosts) {
      gameCoins = new GameCoinsModel(adBoostAvailable);
      this.boosts = boosts;
    }
  }
}
