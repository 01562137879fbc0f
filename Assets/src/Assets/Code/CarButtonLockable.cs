/*
 * A car button that shows a skin model's car and title, and keeps the lock overlay visible exactly
 * while the model's isUnlocked value is false, following changes for as long as the button's
 * GameObject lives.
 */
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code
{
	public class CarButtonLockable : CarButton
	{
        public GameObject lockGO;
        public Text playButtonText;

        public void setModel(CarsSkinModel model)
        {
            setCar(model.prefab);
	        playButtonText.text = model.prefab.title;
            model.isUnlocked.subscribeWhileAlive(gameObject, b =>
            {
                lockGO.SetActive(!b);
            });
            
        }
    }
}
