/*
 * Adds coin-based world unlocking, an energy-shop shortcut and coin-pack store purchases on top of
 * the base purchase setup. The constructor stores the shop, coin and screen dependencies, and init
 * runs the base setup before installing the world-select buy hook and the energy-button handler.
 * When billing is supported, the base handler runs first. Then this class wires the buy-coins
 * button, fills store prices for the refill-fuel item and each coin pack, and attaches purchase
 * handlers that credit coins, play the shop's acquisition flow and report analytics.
 * disableAdsRefs extends the base flags with one purchased flag per coin pack.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Currency;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Init
{
    public class PurchasesInitPartFKRs : PurchasesInitPart
    {
        #region Initialized in InitApp

        private readonly ScreensBinding screens;
        private readonly ScreensInitPartFKR screenInitPartFkr;
        private readonly GameCoinsModel gameCoins;
        private readonly GameCoinsView gameCoinsView;
        private readonly GameEnergyView gameEnergyView;
        private readonly ImmutableList<VirtualCurrencyIAP> iapCoins;
        private readonly ShopScreen shopScreen;

        #endregion

        /// <summary>
        /// Not set by the constructor. onBillingSupported calls getState and price on it, so it has
        /// to be assigned before that method runs.
        /// </summary>
        public IAP refillFuelIap;
        
        public PurchasesInitPartFKRs(
            ImmutableArray<CarsSkinModel> cModels,
            ImmutableArray<WorldModel> wModels, Future<LORVARELAds> adsF, ScreensBinding screens,
            GameIAPs iaps, 
            Option<ITLPIAB> iabOpt, 
            ScreensInitPartFKR screenInitPartFkr,
            UIClickForwarder noAds, 
            IRxRef<bool> unlockedAll, 
            ImmutableArray<ItemUnlockScreen> unlockScreens, 
            ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, LORVARELAnalytics analytics,
            DialogFactory dialogFactory,
            GameCoinsModel gameCoins, GameCoinsView gameCoinsView, GameEnergyView gameEnergyView, ImmutableList<VirtualCurrencyIAP> iapCoins,
            ShopScreen shopScreen,
            Future<Unit> noAdsDisabled
        ) : base(
            cModels, wModels, adsF, screens, iaps, iabOpt, screenInitPartFkr, noAds, unlockedAll, unlockScreens, 
            buyWholeGameScreens, analytics, dialogFactory, noAdsDisabled
        ) {
            this.screens = screens;
            this.screenInitPartFkr = screenInitPartFkr;
            this.gameCoins = gameCoins;
            this.gameCoinsView = gameCoinsView;
            this.iapCoins = iapCoins;
            this.shopScreen = shopScreen;
            this.gameEnergyView = gameEnergyView;
        }
        public override void init()
        {
            base.init();
            // Returning false declines the offer without showing a dialog. This happens when the
            // world has no positive coin price, or when the balance is short, e.g. price 500 with
            // 300 coins. Otherwise the world is selected, the confirmation dialog opens and true
            // is returned.
            screens.worldSelect.offerToBuy = world => {
                var price = world.binding.coinsPrice;
                if (price <= 0 || gameCoins.coins < price) return false;
                // The selection is made before the dialog, so the world stays selected even if the
                // player then answers No.
                screenInitPartFkr.selectedWorld.value = world;
                buyWorld(world, price);
                return true;
            };
            this.gameEnergyView.onBuyEnergyClicked.subscribe(changeScreen =>
            {
                var active = sc.active.value;
                // The energy tab opens only when the event's flag is true and the shop is not
                // already active, so no second open-shop event is pushed while the shop is
                // showing.
                if (changeScreen && !(active is ShopScreen))
                {
                    sc.eventStream.push(new ScreenEventOpenShop(ScreenEventOpenShop.Tab.Energy));
                }
            });
        }

        
        #region Actual UI Init

        
        /// <summary>
        /// Receives the screen-change intent produced by the shop's coin-acquired flow, pushed
        /// right after navigating back.
        /// </summary>
        private readonly Subject<IScreenChangeIntent> onCoinsPurchased = new Subject<IScreenChangeIntent>();
        /// <summary>
        /// Builds a Yes/No confirmation. Yes deducts the price, unlocks the world permanently,
        /// reports success and moves on to car select. The No action reports failure.
        /// </summary>
        private void buyWorld(WorldModel world, int price) {
            var reportAnalytics =
                new Act<bool>(success => {
                    analytics.report(new AE_WorldUnlockConfirmation(world.name, AE_WorldUnlockConfirmation.Method.Coins, success, price));
                });
            var yes = new ModalDialog.ButtonData(new ModalDialog.ButtonCommonData("Yes", ModalDialog.ButtonColor.GREEN), new ModalDialog.BA_Code(() => {
                gameCoins.coins -= price;
                world.unlockPermanently();
                reportAnalytics(true);
                // Returns to world select first and opens car select from there.
                sc.backTo(screens.worldSelect);
                sc.changeScreen(screens.carSelect);
            }));
            ModalDialog.BA_Code noAction = new ModalDialog.BA_Code(() => {
                reportAnalytics(false);
            });
            var no = new ModalDialog.ButtonData(new ModalDialog.ButtonCommonData("No", ModalDialog.ButtonColor.ORANGE), noAction);
            var actions = new These<ModalDialog.ButtonData, ModalDialog.ButtonData>(yes, no);
            // noAction is passed both as the No button's action and as the last argument, so the
            // failure report is tied to both.
            ModalDialog.run($"Are you sure you want to spend {price} coins to buy this world?", actions, dialogFactory.pool, noAction);
        }
        protected override void onBillingSupported(
            ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels, 
            ImmutableArray<ItemUnlockScreen> unlockScreens, ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, UIClickForwarder noAds, LORVARELAnalytics analytics
        ) {
            base.onBillingSupported(iab, cModels, wModels, unlockScreens, buyWholeGameScreens, noAds, analytics);
            
            gameCoinsView.onBuyCoinsClicked.subscribe(_ => {
                var s = sc.active.value;

                // The home-screen report is sent before the play/shop check, so a tap on the start
                // screen is reported even though navigation continues below.
                if (s is StartScreen)
                {
                    analytics.report(new AE_ChhotaHomeScreen(ChhotaPrefs.instance, AE_ChhotaHomeScreen.Action.TapBuyCoins));
                }

                // From the play or shop screen the tap is ignored, with no tap report and no shop
                // event.
                if (s is PlayScreen || s is ShopScreen) return;
                analytics.report(new AE_TapEnergyCoins(AE_TapEnergyCoins.ButtonType.Coins, sc.active.value.analyticsScreenName));
                sc.eventStream.push(new ScreenEventOpenShop(ScreenEventOpenShop.Tab.Coins));
            });

            // Refill fuel
            var refillFuelState = iab.getState(refillFuelIap);

            var priceText = shopScreen.buyEnergyTab.buyButton.price;
            // Shows a catalog fallback price until the store's price arrives, e.g. 199 cents
            // becomes 1.99, formatted as currency for the current culture.
            priceText.text = (refillFuelIap.price(iab.store).cents / 100.0).ToString("C");
            refillFuelState.storePrice.onComplete(sPrice => priceText.text = sPrice.price);

            // Coins
            for (var i = 0; i < shopScreen.buyCoinsButtons.Count; i++) {
                // Each loop variable is copied into locals so every click handler keeps its own
                // pack. packIndex is later cast to PackSize, so the button at index 0 is reported
                // as the PackSize with value 0.
                var packIndex = i;
                var currentIap = this.iapCoins[i];
                var currentButton = shopScreen.buyCoinsButtons[i];
                var state = iab.getState(iapCoins[i]);
                // Holds the store price once the callback below writes it. A purchase completed
                // before then reports whatever this holds at that moment.
                var price = "";

                currentButton.price.text = (currentIap.price(iab.store).cents / 100.0).ToString("C");
                state.storePrice.onComplete(sPrice => {
                    var p = sPrice.price;
                    currentButton.price.text = p;
                    price = p;
                });

                            
                currentButton.amount.text = currentIap.amount.ToString();

                            
                currentButton.button.onClick.subscribe(_ => 
                    purchaseItem(sc, useParentalGate, analytics, iab, currentIap, screens, dialogFactory).onComplete(success => {
                        
                        var action = success ? AE_StoreIAP.IAPAction.BuySuccess : AE_StoreIAP.IAPAction.BuyFailed;
                        if(success) {
                            // savedCoins is credited at once. viewCoins only catches up when
                            // coinsAcquired's outer future completes, so the shown balance lags
                            // the saved one during that flow.
                            gameCoins.savedCoins += currentIap.totalAmount;

                            analytics.report(new AE_BuyCoinsPack(
                                WorldModel.countLevelsCompleted(wModels), currentIap.totalAmount,
                                (AE_BuyCoinsPack.PackSize)packIndex
                            ));

                            shopScreen.coinsAcquired(currentIap.totalAmount).onComplete(f => {
                                gameCoins.viewCoins = gameCoins.savedCoins;
                                    
                                // The inner future yields the screen-change intent. The shop is
                                // left first, then the intent is pushed to onCoinsPurchased.
                                f.onComplete(intent => {
                                    sc.back();
                                    onCoinsPurchased.push(intent);
                                });

                            });
                        }
                        else {
                            analytics.report(
                                new AE_BuyFailed(WorldModel.countLevelsCompleted(wModels), currentIap.totalAmount)
                            );
                        }
                        // Sent for both outcomes, after the success or failure event above. It
                        // reads the coin balance at the moment the purchase completes.
                        analytics.report(
                            new AE_StoreIAP(
                                gameCoins.coins, 
                                Option<CarsSkinModel>.None, 
                                ChhotaPrefs.instance.isPayingUser, 
                                AE_StoreIAP.IAPType.Coins, action, 
                                F.some(currentIap.totalAmount), 
                                F.some(price), 
                                screenInitPartFkr.highestWorldLevelUnlocked()
                            )
                        );
                    })
                );
            }
        }
        /// <summary>
        /// Appends one flag per coin pack that is true once that pack is purchased. Without
        /// billing, each flag is a cached false.
        /// </summary>
        protected override IEnumerable<IRxVal<bool>> disableAdsRefs() => base.disableAdsRefs().Concat(iapCoins.Select(iap => {
            return lorvarelIabOpt.fold(RxVal.cached(false), (a => a.getState(iap).isPurchasedBool()));
        }));
        #endregion
    }
}
