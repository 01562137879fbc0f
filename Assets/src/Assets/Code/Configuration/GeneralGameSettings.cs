/*
 * Immutable settings structs: GeneralGameSettings holds banner refresh, start-screen button flags,
 * the screens that show a banner and per-screen offerwall options, while GeneralGameSettingsKids
 * holds a world unlock duration and a day-unlock flag. Both only store their constructor arguments
 * and format them for logging.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Data;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Configuration {
  public struct GeneralGameSettings {
    public readonly bool alwaysRefreshBanner;
    public readonly bool startScreenMoreGamesEnabled;
    public readonly bool startScreenRateUsEnabled;

    public readonly ImmutableArray<ScreensEnum> showBannerScreens;
    /// <summary>
    /// readonly fixes only the reference; entries in the dictionary can still be added or changed
    /// by holders of it.
    /// </summary>
    public readonly Dictionary<ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens;

    public GeneralGameSettings(
      bool alwaysRefreshBanner, ImmutableArray<ScreensEnum> showBannerScreens,
      Dictionary<ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens, bool startScreenMoreGamesEnabled, bool startScreenRateUsEnabled
    ) {
      this.alwaysRefreshBanner = alwaysRefreshBanner;
      this.showBannerScreens = showBannerScreens;
      this.showOfferwallScreens = showOfferwallScreens;
      this.startScreenMoreGamesEnabled = startScreenMoreGamesEnabled;
      this.startScreenRateUsEnabled = startScreenRateUsEnabled;
    }

    /// <summary>
    /// Collections are rendered with mkStringEnum so their items appear in the log text rather than
    /// only a type name.
    /// </summary>
    public override string ToString() =>
      $"{nameof(GeneralGameSettings)}[" +
      $"{nameof(alwaysRefreshBanner)}: {alwaysRefreshBanner}, " +
      $"{nameof(showBannerScreens)}: {showBannerScreens.mkStringEnum()}, " +
      $"{nameof(showOfferwallScreens)}: {showOfferwallScreens.mkStringEnum()}, " +
      $"{nameof(startScreenMoreGamesEnabled)}: {startScreenMoreGamesEnabled}, " +
      $"{nameof(startScreenRateUsEnabled)}: {startScreenRateUsEnabled}]";
  }

  #region Hungry Dinosaurs settings changes
  /// <summary>
  /// Separate settings set with a world unlock duration and a flag for day-based unlocks.
  /// </summary>
  public struct GeneralGameSettingsKids {
    public readonly float worldUnlockDuration;
    public readonly bool dayUnlocks;
    public GeneralGameSettingsKids(float worldUnlockDuration, bool dayUnlocks) {
      this.worldUnlockDuration = worldUnlockDuration;
      this.dayUnlocks = dayUnlocks;
    }
    public override string ToString() =>
      $"{nameof(GeneralGameSettings)}[" +
      $"{nameof(worldUnlockDuration)}: {worldUnlockDuration}, " +
      $"{nameof(dayUnlocks)}: {dayUnlocks}, ]";
  }
  #endregion
}
