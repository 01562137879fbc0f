namespace Assets.Code.Screens.Unlock {
  /// <summary>A screen offering to buy all of the game's content.</summary>
  public interface IHasBuyWholeGameButton { }
}

namespace Assets.Code.Screens {
  /// <summary>A screen where something is bought with coins, so the coins view shows on it.</summary>
  public interface IHasBuyWithCoinsButton { }
}
