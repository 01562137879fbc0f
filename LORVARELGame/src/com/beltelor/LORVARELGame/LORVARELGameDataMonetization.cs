using System;
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

// In the framework's root namespace: the loader reaches it through `using com.beltelor.LORVARELGame`.
namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// Starts the data-monetization services baked into the build (AppPartCodeGenerated), and only
  /// when both the player and the player's age allow collecting data. The services are not
  /// rebuilt here, so starting one goes to the log.
  /// </summary>
  public static class LORVARELGameDataMonetization {
    const string TAG = "DataMonetization";

    public static void init(
      bool userAllowsDataCollection, bool dataCollectionAllowed, DateTime dateOfBirth,
      Option<Gender> gender, LORVARELAnalytics analytics,
      Future<Option<AdvertisingIdClientInfo>> androidAdvertisingIdClientInfo
    ) {
      if (!userAllowsDataCollection || !dataCollectionAllowed) {
        if (Log.d.isInfo()) Log.d.info(
          $"[{TAG}] Not started: {nameof(userAllowsDataCollection)}={userAllowsDataCollection}, " +
          $"{nameof(dataCollectionAllowed)}={dataCollectionAllowed}"
        );
        return;
      }

      var services = new List<string>();
      if (AppPartCodeGenerated.OneAudience.isSome) services.Add("OneAudience");
      if (AppPartCodeGenerated.Skydeo.isSome) services.Add("Skydeo");
      if (AppPartCodeGenerated.Twine.isSome) services.Add("Twine");
      if (AppPartCodeGenerated.GenesysMG.isSome) services.Add("GenesysMG");

      // The services get the advertising id with the player's birth date and gender, so they
      // start once the id is known.
      androidAdvertisingIdClientInfo.onComplete(adId => {
        foreach (var service in services) {
          if (Log.d.isInfo()) Log.d.info(
            $"[{TAG}] Starting {service} with the player's birth year {dateOfBirth.Year}, " +
            $"gender {gender} and advertising id {adId}"
          );
        }
      });
    }
  }
}
