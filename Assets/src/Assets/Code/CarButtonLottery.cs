using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code
{
	public class CarButtonLottery : CarButton
	{
        public GameObject priceTextGO;
        public GameObject carNameGO;
        public Text priceText;
		
		private CarsSkinModel model;
		private ISubscription unlockedSubscription = Subscription.empty;

        public void setModel(CarsSkinModel model, int price)
        {
	        this.model = model;
	        
            setCar(model.prefab);
            // Overrides the scale of 30 that setCar applies.
            setCarScale(25);
            priceText.text = price.ToString();
            carName.text = model.prefab.title;
            
            // Applies the current unlock state at once; the subscription then follows later
            // changes, until the next model or the button's end. Unlocked cars show their name,
            // locked ones their price.
            showNameOrPrice(this.model.isUnlocked.value);
            unlockedSubscription.unsubscribe();
            unlockedSubscription = this.model.isUnlocked.subscribeWhileAlive(gameObject, showNameOrPrice);
        }

		private void showNameOrPrice(bool showName)
		{
			priceTextGO.gameObject.SetActive(!showName);
			carNameGO.gameObject.SetActive(showName);
		}
	}
}
