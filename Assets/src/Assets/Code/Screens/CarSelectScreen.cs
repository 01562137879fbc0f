/*
 * Drives a car-selection screen with one car per carousel page plus a grid of boost upgrade
 * panels. boostInit builds one panel per boostList entry, binds it to its boost model's unlocked
 * and level streams and the coin model, and stores dialogFactory and gameCoinsModel for the car
 * purchase flow. init calls initPages first, so cars and the carousel pages exist before page
 * changes and the play button index into cars. Picking an unlocked car saves its SKU to a player
 * preference and pushes it on carClick, while a locked one opens a purchase question.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Bindings;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using TypeSafe;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Assets.Code.Screens {
  public class CarSelectScreen : CarSelectScreenBase {
    [SerializeField] GameObject grid;
    [SerializeField] GameObject buyCarButtonView;
    [SerializeField] GameObject playCarButtonView;
    [SerializeField] GameObject raycastBlock;
    [SerializeField] SinusoidMove forcingHand;
    [SerializeField, FormerlySerializedAs("button")] CarButtonLockable buttonPrefab;
    [SerializeField, FormerlySerializedAs("ItemsPerPage")] int itemsPerPage = 4;

    [SerializeField] UIClickForwarder nextButton;
    [SerializeField] UIClickForwarder prevButton;
    [SerializeField] UIClickForwarder playButton;
    [SerializeField] Carousel carousel;
    [SerializeField] List<BoostIconBinding> boostList;
    [SerializeField, FormerlySerializedAs("boostBinding")] BoostBinding boostBindingPrefab;
    [SerializeField] Transform boostsGrid;
    [SerializeField] Text price;
    [SerializeField] Text carNameLocked;
    [SerializeField] Text carNameUnlocked;
    [SerializeField] Image prevButtonSprite;
    [SerializeField] Image nextButtonSprite;

    /// <summary>
    /// Player preference keyed by "lastCarSku|" plus the world binding prefix, so each world
    /// remembers its own last car.
    /// </summary>
    PrefVal<string> lastSku;
    int currentPage;
    List<CarButtonLockable> buttons;
    ImmutableArray<CarsSkinModel> cars;
    GameCoinsModel gameCoinsModel;
    /// <summary>
    /// Set when a paid boost upgrade succeeds and cleared by refreshPage on every page change.
    /// </summary>
    public bool boostUpgraded = false;

    /// <summary>
    /// Every boostType in boostList needs an entry in boostModels, or the dictionary lookup throws.
    /// worldNames supplies unlock hints for the panels after the first one, and forceUpgrade shows
    /// the pointing hand and raycastBlock while it is true.
    /// </summary>
    public void boostInit(
      Dictionary<PlayUI.DrasatorPlayUI.BoostType, ChhotaBoostModel> boostModels,
      DialogFactory dialogFactory,
      GameCoinsModel gameCoinsModel,
      string[] worldNames,
      IRxVal<bool> forceUpgrade
    ) {
      this.dialogFactory = dialogFactory;
      this.gameCoinsModel = gameCoinsModel;

      var count = 0;

      forcingHand.gameObject.SetActive(false);
      // Stays a no-op unless boostList has a BOOST entry, in which case the closure below replaces
      // it.
      var initiateForcing = (Action) (() => { });

      foreach (var boostIconBinding in boostList) {
        var boostModel = boostModels[boostIconBinding.boostType];
        // instantiate
        var boostBindingClone = boostBindingPrefab.clone(parent: boostsGrid);
        var boostInstance = Instantiate(boostIconBinding);
        boostInstance.transform.SetParent(boostBindingClone.iconSpace, false);
        boostBindingClone.gameObject.SetActive(true);

        // The bar holds 15 blocks, and levels past 15 start a second fill pass in the level
        // subscription below.
        boostBindingClone.levels.maxActions = 15;

        boostBindingClone.boostName.text = boostInstance.boostName;

        if (boostIconBinding.boostType == PlayUI.DrasatorPlayUI.BoostType.BOOST) {
          // Reparents the hand onto this panel's hand anchor with zero offset and moves the panel
          // canvas onto the Foreground sorting layer.
          initiateForcing = () => {
            forcingHand.transform.SetParent(boostBindingClone.handPosition);
            forcingHand.customPos = Vector3.zero.some();
            var canvas = boostBindingClone.canvas;
            if (canvas != null) {
              canvas.sortingLayerName = SRSortingLayers.Foreground;
              canvas.sortingOrder = -5;
            }
          };
        }

        boostModel.unlocked.subscribeWhileAlive(
          onDispose: gameObject, act: delegate(bool b) {
          if (b) {
            // enabled
            boostBindingClone.unlockedGO.SetActive(true);
            boostBindingClone.lockedText.gameObject.SetActive(false);
            boostInstance.boostEnabledGradient.gameObject.SetActive(true);
            boostInstance.boostDisabledGradient.gameObject.SetActive(false);

            // reset the boost bar to unfilled
            boostBindingClone.levels.withEachElement(element => element.setState(BlockBarElementWithGradientAndState.State.Unfilled));

            // The two plus icons, the icon and the panel itself feed one click stream. A click
            // does nothing unless canUpgrade holds, and a shortfall raises
            // ScreenEventNeedMoreCoins instead of charging.
            boostBindingClone.plusIconInactive.gameObject.uiClick()
              .join(boostInstance.gameObject.uiClick())
              .join(boostBindingClone.plusIconActive.gameObject.uiClick())
              .join(boostBindingClone.gameObject.uiClick())
              .subscribe(
                delegate {
                if (boostModel.canUpgrade()) {
                  if (gameCoinsModel.coins < boostModel.priceForNextUpgrade()) {
                    eventStream.push(ScreenEventNeedMoreCoins.instance);
                  }
                  else {
                    // The price is read before upgradeLevel, so the charge is for the level being
                    // bought; for example, 500 coins and a price of 200 leave 300.
                    gameCoinsModel.coins -= boostModel.priceForNextUpgrade();
                    boostModel.upgradeLevel();
                    boostUpgraded = true;
                  }
                }
              }
              );
          }
          else {
            // disabled
            boostBindingClone.unlockedGO.SetActive(false);
            boostBindingClone.lockedText.gameObject.SetActive(true);
          }
        });

        // The active plus shows when the next upgrade is affordable and the inactive plus when it
        // is not; at MAX_LEVEL both icons and the price hide.
        boostModel.level.zip(gameCoinsModel.rx)
          .subscribeWhileAlive(
            onDispose: gameObject,
            act: delegate(Tpl<int, int> tpl) {
              var boostLevel = tpl._1;
              var coins = tpl._2;
              var isLevelMaxed = boostLevel >= ChhotaBoostModel.MAX_LEVEL;
              var isCoinsMax = coins >= boostModel.priceForNextUpgrade();
              boostBindingClone.plusIconActive.gameObject.SetActive(isCoinsMax & !isLevelMaxed);
              boostBindingClone.plusIconInactive.gameObject.SetActive(!isCoinsMax & !isLevelMaxed);
              boostBindingClone.priceTextContainer.gameObject.SetActive(!isLevelMaxed);
            }
          );

        boostModel.level.subscribeWhileAlive(
          onDispose: gameObject, act: delegate(int boostLevel) {
          // activeActions is capped at maxActions. With 15 blocks, level 7 fills blocks 0 to 6 and
          // animates block 6. Level 18 marks blocks 0 to 2 FilledSecondTime and the rest Filled,
          // then animates block 2, because 17 wraps to 2 by modPositive.
          boostBindingClone.levels.activeActions = Mathf.Min(boostLevel, boostBindingClone.levels.maxActions);
          boostBindingClone.priceText.text = boostModel.priceForNextUpgrade().ToString();
          boostBindingClone.levels.withEachIndAndElement(delegate(int index, BlockBarElementWithGradientAndState element) {
            var state = boostLevel < boostBindingClone.levels.maxActions
              ? (index < boostLevel ? BlockBarElementWithGradientAndState.State.Filled : BlockBarElementWithGradientAndState.State.Unfilled)
              : (index < (boostLevel - boostBindingClone.levels.maxActions)
                ? BlockBarElementWithGradientAndState.State.FilledSecondTime
                : BlockBarElementWithGradientAndState.State.Filled);
            element.setState(state);
          });
          var animationIndex = (boostLevel - 1).modPositive(boostBindingClone.levels.maxActions);
          boostBindingClone.levels.withIndElement(animationIndex, element => element.animate());
        });

        // Each boost model's boostSelected becomes true only for the model whose type matches the
        // selected boostType.
        boostType.subscribeWhileAlive(onDispose: gameObject,
          act: delegate(PlayUI.DrasatorPlayUI.BoostType type) {
            foreach (ChhotaBoostModel m in boostModels.Values) {
              m.boostSelected.value = (type == m.type);
            }
          });
        // The first panel keeps its prefab text. Later panels name an earlier world: the second
        // gets worldNames[0] and the third worldNames[1], wrapping past the end of worldNames.
        if (count > 0) boostBindingClone.lockedText.text = $"Complete world {worldNames[(count - 1).modPositive(worldNames.Length)]}";
        count++;
      }

      // initiateForcing runs on every emission, including false, but the hand and raycastBlock are
      // shown only while forcing.
      forceUpgrade.subscribeWhileAlive(
        onDispose: gameObject,
        act: delegate(bool force) {
          initiateForcing();
          forcingHand.gameObject.SetActive(force);
          raycastBlock.SetActive(force);
        }
      );
    }


    protected override void init() {
      initPages();
      prevButton.onClick.subscribe(delegate {
        analytics.report(new AE_UIButtonClick("Car prev button"));
        carousel.prevPage();
      });
      nextButton.onClick.subscribe(delegate {
        analytics.report(new AE_UIButtonClick("Car next button"));
        carousel.nextPage();
      });
      carousel.movementComplete.subscribe(_ => { Log.d.debug("Carousel movement complete"); });

      // The page equals the car index because initPages puts one car on each page. The arrows dim
      // to 0.3 alpha at the ends rather than hiding.
      carousel.page.subscribeWhileAlive(gameObject, page => {
        refreshPage(page);
        var isFirstPage = page == 0;
        var isLastPage = page == cars.Length - 1;
        var nextColor = nextButtonSprite.color;
        var prevColor = prevButtonSprite.color;
        Debug.Log($"{isLastPage}");
        nextButtonSprite.color = nextColor.withAlpha(isLastPage ? 0.3f : 1f);
        prevButtonSprite.color = prevColor.withAlpha(isFirstPage ? 0.3f : 1f);
      });

      playButton.onClick.subscribe(_ => { playButtonPushed(cars[carousel.page.value]); });
    }

    /// <summary>
    /// Shows either the play view or the buy view, never both, and clears boostUpgraded so the flag
    /// covers only the page now shown.
    /// </summary>
    void refreshPage(int page) {
      var carIsUnlocked = cars[page]._isUnlocked.value;
      playCarButtonView.SetActive(carIsUnlocked);
      buyCarButtonView.SetActive(!carIsUnlocked);
      price.text = $"{cars[page].price}";
      var car = cars[page];
      controlCarNameField(car.title, car.isUnlocked.value);
      boostUpgraded = false;
    }

    void controlCarNameField(string carName, bool isUnlocked) {
      if (isUnlocked) carNameUnlocked.text = carName;
      else carNameLocked.text = carName;
      toggleCarNameField(isUnlocked);
    }

    void toggleCarNameField(bool isUnlocked) {
      carNameLocked.gameObject.SetActive(!isUnlocked);
      carNameUnlocked.gameObject.SetActive(isUnlocked);
    }

    /// <summary>
    /// Rebuilds the carousel from the world's sorted cars and lands on the remembered car.
    /// itemsPerPage is forced to 1, so indexToPage returns the car index unchanged.
    /// </summary>
    public void initPages() {
      grid.SetActive(true);
      itemsPerPage = 1;
      lastSku = PrefVal.player.str("lastCarSku|" + world.binding.prefix, "", true);

      cars = world.getSortedCarsSkinModels();
      var selectedIndex = skuToIndex(lastSku.value);

      // With nothing saved, each unlocked car found in the current world overwrites selectedIndex,
      // so the last match wins. With no match, the earlier lookup stands.
      if (lastSku.value.Equals("")) {
        foreach (CarsSkinModel car in world.currentWorldCarsSkinModels.find(x => x.isUnlocked.value))
          selectedIndex = skuToIndex(car.prefab.uniqueId);
      }

      currentPage = indexToPage(selectedIndex);
      buttonPrefab.gameObject.SetActive(false);
      var pages = new List<CarouselGameObject>();
      buttons = new List<CarButtonLockable>();
      GameObject pageGrid = null;
      // grid is active at this point, so its clones start active. A new page grid starts at every
      // itemsPerPage-th car, which here means every car.
      for (var i = 0; i < cars.Length; i++) {
        if (i % itemsPerPage == 0) {
          pageGrid = Instantiate(grid);
          pages.Add((CarouselGameObject) pageGrid);
          pageGrid.transform.SetParent(carousel.transform, false);
        }

        var carButton = Instantiate(buttonPrefab);
        carButton.transform.SetParent(pageGrid.transform, false);
        carButton.gameObject.SetActive(true);
        carButton.gameObject.SetActive(true);
        carButton.setModel(cars[i]);
        carButton.toggleShadow(true);
        carButton.playButtonText.text = cars[i].title;

        if (world.carsSkinModels[i].isUnlocked.value && currentPage == -1)
          currentPage = pages.Count;
        buttons.Add(carButton);
      }

      grid.SetActive(false);

      // Old pages are destroyed before the new list goes in, so calling initPages again does not
      // stack duplicate pages.
      foreach (var element in carousel.elements)
        Destroy(element.gameObject);
      carousel.elements.Clear();
      carousel.elements.AddRange(pages);
      currentPage = Mathf.Clamp(currentPage, 0, pages.Count - 1);
      carousel.setPageInstantly(currentPage);

      playButton.gameObject.SetActive(true);
      raycastBlock.SetActive(false);
    }

    /// <summary>
    /// An unknown SKU falls back to index 0, the first sorted car.
    /// </summary>
    int skuToIndex(string sku) {
      for (var i = 0; i < cars.Length; i++) {
        if (cars[i].prefab.uniqueId == sku) return i;
      }

      return 0;
    }

    int indexToPage(int index) {
      return index / itemsPerPage;
    }

    void carSelected(CarsSkinModel car) {
      if (car.isUnlocked.value)
        saveLastCar(car.prefab.uniqueId);
    }

    /// <summary>
    /// An unlocked car goes straight to carClick. Otherwise a yes/no dialog offers the car, and on
    /// yes it is unlocked and charged only if the coins cover its price. refreshPage then swaps the
    /// buy view for the play view.
    /// </summary>
    void playButtonPushed(CarsSkinModel car) {
      carSelected(car);

      if (car._isUnlocked.value) _carClick.push(car);
      else
        dialogFactory.createQuestion(
          $"Do you want to buy this car for {car.price}?",
          "Yes", "No"
        ).onComplete(delegate (bool b) {
          if (b) {
            if (gameCoinsModel.coins >= car.price) {
              car.unlockPermanently();
              gameCoinsModel.coins -= car.price;

              refreshPage(carousel.page.value);
            }
            else {
              eventStream.push(ScreenEventNeedMoreCoins.instance);
            }
          }
        });
    }

    public void saveLastCar(string sku) => lastSku.value = sku;
  }
}
