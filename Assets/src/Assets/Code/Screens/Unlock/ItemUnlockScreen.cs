/*
 * Runs an unlock screen whose buy buttons start hidden, with blank prices, and appear only once a
 * store price arrives. setItemPrice and setAllContentPrice share setPrice, and each keeps its own
 * subscription field, so a repeated call cancels the pending price lookup before starting another.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using tlpiab = com.beltelor.LORVARELGame.tlpiab;

namespace Assets.Code.Screens.Unlock {
  public class ItemUnlockScreen : Screen, IHasBuyWholeGameButton {
    [SerializeField] protected UIClickForwarder _buyOneItem;
    public UIClickForwarder buyOneItem { get { return _buyOneItem; } }
    
    [SerializeField] protected UIClickForwarder _buyAllContent;
    public UIClickForwarder buyAllContent { get { return _buyAllContent; } }
    
    [SerializeField] protected Text oneItemPrice;
    [SerializeField] protected Text allContentPrice;
    
    [SerializeField] GameObject[] noAdsObjectsToEnable;
    [SerializeField] GameObject[] noAdsObjectsToDisable;
    
    protected override void init() {
      base.init();
      _buyOneItem.gameObject.SetActive(false);
      _buyAllContent.gameObject.SetActive(false);
      oneItemPrice.text = allContentPrice.text = "";
    }

    /// <summary>
    /// True while either buy button is active, which after init happens once that button's price
    /// arrives.
    /// </summary>
    public virtual bool hasActiveButtons {
      get { return _buyOneItem.gameObject.activeSelf || _buyAllContent.gameObject.activeSelf; }
    }

    Option<ISubscription> oneItemPriceSubscription = F.none<ISubscription>();
    public void setItemPrice(tlpiab.IAPState purchase) {
      setPrice(purchase, _buyOneItem, oneItemPrice, ref oneItemPriceSubscription);
    }
    
    Option<ISubscription> allContentPriceSubscription = F.none<ISubscription>();
    public void setAllContentPrice(tlpiab.IAPState purchase) {
      setPrice(purchase, _buyAllContent, allContentPrice, ref allContentPriceSubscription);
    }

    public static void setPrice(
      tlpiab.IAPState iapState, Component button, Text text, 
      ref Option<ISubscription> subscriptionOpt
    ) {
      // Cancelling the earlier subscription keeps an older price from overwriting the text after a
      // newer state is set, and passing the field by ref lets the new subscription replace it.
      foreach (var subscription in subscriptionOpt) subscription.unsubscribe();
      subscriptionOpt = F.some(iapState.storePrice.onCompleteCancellable(price => {
        button.gameObject.SetActive(true);
        text.text = price.price;
      }));
    }

    /// <summary>
    /// Shows the objects in noAdsObjectsToEnable and hides those in noAdsObjectsToDisable; an
    /// object in both lists ends up hidden, since the disabling loop runs last.
    /// </summary>
    public void disableNoAds() {
      foreach (var item in noAdsObjectsToEnable) {
        item.SetActive(true);
      }

      foreach (var item in noAdsObjectsToDisable) {
        item.SetActive(false);
      }
    }
  }
}
