using System;
using System.Collections.Generic;
using Assets.Code.Models;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Coins {
  /// <summary>
  /// The shop: tab 0 sells coin packs, tab 1 refills energy. A bought pack shows the coins-acquired
  /// panel until it is collected.
  /// </summary>
  public class ShopScreen : Screen, IHasBuyWithCoinsButton {
    [Serializable]
    public class ShopButton {
      public UIClickForwarder button;
      public Text price, amount;
    }

    [Serializable]
    public class EnergyTab {
      public ShopButton buyButton = new ShopButton();
      public Text fuel;
    }

    [SerializeField] UIClickForwarder[] tabButtons = new UIClickForwarder[0];
    [SerializeField] GameObject[] tabs = new GameObject[0];
    public EnergyTab buyEnergyTab = new EnergyTab();
    public List<ShopButton> buyCoinsButtons = new List<ShopButton>();
    [SerializeField] GameObject coinsAcquiredPanel;
    [SerializeField] Text coinsAcquiredAmount;
    [SerializeField] UIClickForwarder collect;
    [SerializeField] GameObject[] noAdsObjectsToDisable = new GameObject[0];

    readonly Subject<Unit> _buyEnergy = new Subject<Unit>();
    /// <summary>The energy refill was asked for while the tank is not full.</summary>
    public IObservable<Unit> buyEnergy => _buyEnergy;

    public ShopScreen init(AdvancedGameModel fuelGameModel, DialogFactory dialogFactory) {
      this.dialogFactory = dialogFactory;
      for (var i = 0; i < tabButtons.Length; i++) {
        var tab = i;
        tabButtons[i].onClick.subscribe(_ => switchTabs(tab));
      }
      if (buyEnergyTab.fuel)
        fuelGameModel.currentFuel.subscribe(f => buyEnergyTab.fuel.text = $"{f}/{fuelGameModel.maxFuel}");
      buyEnergyTab.buyButton.button.onClick.subscribe(_ => {
        if (fuelGameModel.currentFuel.value < fuelGameModel.maxFuel) _buyEnergy.push(F.unit);
        else dialogFactory.createShortInfo("Your energy is already full!", "Close", ModalDialog.ButtonColor.ORANGE);
      });
      coinsAcquiredPanel.SetActive(false);
      switchTabs(0);
      return this;
    }

    /// <summary>Shows the tab with the index and hides the others.</summary>
    public void switchTabs(int tab) {
      for (var i = 0; i < tabs.Length; i++) tabs[i].SetActive(i == tab);
    }

    /// <summary>
    /// Shows the bought amount. The outer future completes as the panel shows, the inner one when
    /// the player collects the coins.
    /// </summary>
    public Future<Future<IScreenChangeIntent>> coinsAcquired(int amount) {
      coinsAcquiredAmount.text = amount.ToString();
      coinsAcquiredPanel.SetActive(true);
      var collected = Future<IScreenChangeIntent>.async(out var p);
      collect.onClick.subscribeForOneEvent(_ => {
        coinsAcquiredPanel.SetActive(false);
        p.complete(DefaultIntent.instance);
      });
      return Future.successful(collected);
    }

    public void disableNoAds() {
      foreach (var go in noAdsObjectsToDisable) go.SetActive(false);
    }
  }
}
