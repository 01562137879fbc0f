/*
 * Lists the screens and turns a readable name into one of them.
 */
using System;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Screens.enums {
  /// <summary>Screens by their readable names without spaces ("Puzzle Solve" is PuzzleSolve).</summary>
  public enum ScreensEnum {
    Start, WorldSelect, CarSelectForwarder, LevelSelectForwarder, Play, LevelFinishedForwarder,
    Loading, Settings, Revive, PuzzleSolve, Shop, DailyRewards, Lottery, BuyBox, CarUnlock,
    ItemUnlock, NoAds
  }

  public static class ScreensEnumExts {
    /// <summary>
    /// Spaces are removed and case ignored, so "puzzle solve" gives PuzzleSolve; IsDefined rejects
    /// numeric strings such as "99", which TryParse alone accepts.
    /// </summary>
    public static Option<ScreensEnum> parseScreensEnum(this string name) =>
      Enum.TryParse<ScreensEnum>(name.Replace(" ", ""), true, out var e) && Enum.IsDefined(typeof(ScreensEnum), e)
        ? F.some(e) : F.none<ScreensEnum>();
  }
}
