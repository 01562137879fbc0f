using System;
using System.Collections.Immutable;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.Screens.Coins;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code {
  /// <summary>Prefabs and coin packs of the coins-and-fuel economy.</summary>
  [Serializable]
  public class CurrencyModule {
    public GameEnergyView GameEnergyView;
    public GameCoinsView gameCoinsView;
    public ShopScreen shopScreen;
    public DailyRewards dailyRewards;
    [SerializeField] VirtualCurrencyIAP[] _buyCoins;
    /// <summary>Coin packs in shop button order.</summary>
    public ImmutableList<VirtualCurrencyIAP> buyCoins => _buyCoins.ensureNotNull().ToImmutableList();
  }
}
